/*
 * Holds a fixed SQL body and a WhereBuilder. Sql returns the body alone when the where part is
 * empty, otherwise the body, a space and the where text. Params exposes the WhereBuilder's
 * parameters.
 */
using System.Collections.Generic;

namespace Valsabex.Sql
{
  public class SelectBuilder
  {
    public bool LoadWithSchema;
    public WhereBuilder Where = new WhereBuilder();

    public SelectBuilder(string pSql)
    {
      m_Body = pSql;
    }

    public SelectBuilder(string pSql, bool pLoadWithSchema, WhereBuilder pWhere)
    {
      m_Body = pSql;
      LoadWithSchema = pLoadWithSchema;
      // Replaces the default WhereBuilder created by the field initializer.
      Where = pWhere;
    }

    private readonly string m_Body = "";

    /// <summary>
    /// Returns Sql, also through an object reference.
    /// </summary>
    public override string ToString()
    {
      return Sql;
    }

    public bool Empty => m_Body.Length == 0;

      public bool IsEmpty => m_Body.Length == 0;

      public Dictionary<string, object> Params => Where.Params;

      public string Sql
    {
      get
      {
        if (Where.Empty)
          return m_Body;
        return m_Body + " " + Where.ToString(true);
      }
    }
  }
}
