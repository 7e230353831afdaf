/*
 * Builds the text of a COPY ... FROM STDIN WITH statement once, in the constructor, and returns
 * that cached text from ToString. There are no setters, so the text always matches the fields it
 * was built from.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace EvdeFen.Sql
{
  public class SqlCopyFromStatement : SqlStatement
  {

    private string path;
    private string options;
    private string sqlText;
    private SqlCollection<SqlColumn> columns;
    internal static int[] ColumnCodes;

    public SqlCopyFromStatement(SqlTable table, SqlCollection<SqlColumn> columns, string path, string options, Dialect dialectProcessor) : base(dialectProcessor)
    {
      this.table = table;
      this.columns = columns;
      this.path = path;
      this.options = options;
      this.sqlText = GetSqlText();
    }

    public override void Accept(ISqlQueryVisitor visitor) { }

    /// <summary>
    /// Rebuilds from the same field values, so the clone gets the same column collection and
    /// regenerates identical text.
    /// </summary>
    public override Object Clone()
    {
      return new SqlCopyFromStatement(this.table, this.columns, this.path, this.options, this.dialectProcessor);
    }

    public string GetPath()
    {
      return this.path;
    }

    private string GetSqlText()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("COPY ").Append(this.table.GetFullName('"'));
      // A column list is written only when columns are present and the first one is not a
      // wildcard. For example, columns a and b produce (a, b) right after the table name, while a
      // leading wildcard drops the list entirely.
      if (this.columns != null && this.columns.Size() > 0 && !(this.columns.Get(0) is SqlWildcardColumn))
      {
        sb.Append("(");
        for (int i = 0; i < this.columns.Size(); i++)
        {
          SqlColumn column = this.columns.Get(i);
          sb.Append(column.GetColumnName());
          if (i != this.columns.Size() - 1)
          {
            sb.Append(", ");
          }
        }
        sb.Append(")");
      }
      sb.Append(" FROM STDIN WITH ").Append(this.options);
      return sb.ToString();
    }

    public override SqlCollection<SqlColumn> GetColumns()
    {
      return this.columns;
    }

    public override String ToString()
    {
      return this.sqlText;
    }

  }

}
