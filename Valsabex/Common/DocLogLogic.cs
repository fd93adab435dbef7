/*
 * Collects log rows for the document behind a BaseLogic. Each Add turns an SMessage into a new row
 * of the first table in Ds, stamped with system fields, the owner's GuId, the message type and
 * key.
 */
using System.Data;

namespace Valsabex.Common
{
    public class DocLogLogic
    {
        #region Fields

        private readonly BaseLogic m_DocLogic;

        #endregion


        #region Properties

        /// <summary>
        /// Created with no tables. A table with DocId, Status, SysState, Description and SysNote
        /// columns must be added before Add, which always writes to Tables[0].
        /// </summary>
        public DataSet Ds { get; } = new DataSet("DocLogDS");

        #endregion


        #region Constructor(s)

        public DocLogLogic(BaseLogic pDocLogic)
        {
            m_DocLogic = pDocLogic;
        }

        #endregion


        #region Methods

        public void Add(SMessage pMsg, string pSysNote)
        {
            DataRow rowNew = Ds.Tables[0].NewRow();
            Data.SetPrimaryKeyValue(rowNew);
            Data.SetSystemFields(rowNew, m_DocLogic.SIC.CurrentUser.CustomerGuid, m_DocLogic.SIC.CurrentUser.UserGuid);
            // GuId reads the owner's root row, so the owner needs SetRootRow before anything is
            // logged.
            rowNew["DocId"] = m_DocLogic.GuId;
            rowNew["Status"] = Msg.ConvertToString(pMsg.Type);
            rowNew["SysState"] = Text.Left(pMsg.Key, 32);
            if (pMsg.Description.Length > 0)
            {
                rowNew["Description"] = Text.Left(pMsg.Description, 2048);
            }

            if (pSysNote.Length > 0)
            {
                rowNew["SysNote"] = pSysNote;
            }

            // The row joins the table only after every field is set, so a failing assignment
            // leaves no partial row.
            Ds.Tables[0].Rows.Add(rowNew);
        }

        public void Add(SMessage pMsg)
        {
            Add(pMsg, "");
        }

        #endregion
    }
}
