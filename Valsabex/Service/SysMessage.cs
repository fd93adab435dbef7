using System;
using System.Collections.Generic;
using System.Linq;
using Valsabex.Common;
using System.Data;

namespace Valsabex.Service
{
    /// <summary>
    /// Messages are rows of a DataTable named SysMessage inside the DataSet passed in. m_dt comes
    /// from SysBase.
    /// </summary>
    public class SysMessage : SysBase
    {
       private const string cTableName = "SysMessage";

       public SysMessage(DataSet pDs)
       {
          // With a null DataSet a private one is created, so the caller cannot reach the table
          // through any DataSet.
          if (pDs == null)
             pDs = new DataSet();
          // An existing table is reused and shared with other instances on the same DataSet. Its
          // columns are expected to match those built below.
          if (pDs.Tables.Contains(cTableName))
             m_dt = pDs.Tables[cTableName];
          else
          {
             CreateTable(cTableName);
             pDs.Tables.Add(m_dt);
          }
       }

       public void Add(string pKey, MsgType pType, string pSysDescription)
       { Add(pKey, pType, pSysDescription, ""); }

       public void Add(string pKey, MsgType pType, string pSysDescription, string pUserDescription)
       {
          DataRow row = m_dt.NewRow();
          row["Name"] = pKey;
          row["Type"] = TypeToString(pType);
          row["SysDescription"] = pSysDescription;
          row["UserDescription"] = pUserDescription;
          m_dt.Rows.Add(row);
          // AcceptChanges after each insert leaves every row Unchanged, so the table never reports
          // pending changes.
          m_dt.AcceptChanges();
       }

       public int ErrorCount
       {
          // Exceptions count as errors, just as WarningWithAgree counts as a warning below.
          get { return CountType(MsgType.Error) + CountType(MsgType.Exception); }
       }

       public int CountType(MsgType pType)
       {
          // The filter is built as text. A type string containing an apostrophe would break the
          // expression.
          return m_dt.Select(string.Format("Type='{0}'", TypeToString(pType))).Length;
       }

       public void Delete(MsgType pType)
       {
          Common.Data.DeleteRows(m_dt, string.Format("Type='{0}'", TypeToString(pType)));
          // Makes the row deletions final, in line with the AcceptChanges calls after each Add.
          m_dt.AcceptChanges();
       }

       public List<string> GetUserDescriptionList()
       {
          List<string> lista = new List<string>();
          // Every type is included, in insertion order.
          foreach (DataRow row in m_dt.Rows)
             lista.Add(row["UserDescription"].ToString());
          return lista;
       }

       public List<string> GetUserDescriptionList(MsgType pType)
       {
          List<string> lista = new List<string>();
          foreach (DataRow row in m_dt.Select(string.Format("Type='{0}'", TypeToString(pType))))
             lista.Add(row["UserDescription"].ToString());
          return lista;
       }

       public int WarningCount
       {
          get { return CountType(MsgType.Warning) + CountType(MsgType.WarningWithAgree); }
       }

       public bool IsInfo
       {
          get { return CountType(MsgType.Info) > 0; }
       }

       private void CreateTable(string pTableName)
       {
          m_dt = new DataTable(pTableName);

          m_dt.Columns.Add("Name", System.Type.GetType("System.String"));
          m_dt.Columns.Add("Type", System.Type.GetType("System.String"));
          m_dt.Columns.Add("SysDescription", System.Type.GetType("System.String"));
          m_dt.Columns.Add("UserDescription", System.Type.GetType("System.String"));
          m_dt.AcceptChanges();
       }

       private string TypeToString(MsgType pType)
       {
          return Msg.ConvertToString(pType);
       }
    }
}
