/*
 * Builds the text of a COPY ... FROM STDIN statement from a table, an optional column list and an
 * options string. The text is built once, at construction, and ToString returns that cached text.
 */
using ODataProvider;
namespace EvdeFen.Sql
{
    public class SqlCopyFromStatement : SqlStatement
    {
        private string path;

        private string options;

        private string sqlText;

        private SqlCollection<SqlColumn> columns;

        public SqlCopyFromStatement(SqlTable table, SqlCollection<SqlColumn> columns, string path, string options, Dialect dialectProcessor)
            : base(dialectProcessor)
        {
            this.table = table;
            this.columns = columns;
            this.path = path;
            this.options = options;
            // The text is computed here from the fields just assigned, so ToString keeps returning
            // this snapshot of the statement.
            sqlText = GetSqlText();
        }

        public override void Accept(ISqlQueryVisitor visitor)
        {
        }

        public override object Clone()
        {
            return new SqlCopyFromStatement(table, columns, path, options, dialectProcessor);
        }

        public string GetPath()
        {
            return path;
        }

        private string GetSqlText()
        {
            SqlStringBuilder builder = new SqlStringBuilder();
            builder.Append("COPY ").Append(table.GetFullName('"'));
            // A column list is written only when there are columns and the first one is not a
            // wildcard. For example, columns a and b give COPY <table>(a, b) FROM STDIN WITH
            // <options>.
            if (columns != null && columns.Size() > 0 && !(columns.Get(0) is SqlWildcardColumn))
            {
                builder.Append("(");
                for (int i = 0; i < columns.Size(); i++)
                {
                    SqlColumn sqlColumn = columns.Get(i);
                    builder.Append(sqlColumn.GetColumnName());
                    if (i != columns.Size() - 1)
                    {
                        builder.Append(", ");
                    }
                }
                builder.Append(")");
            }
            // The options string is appended verbatim after WITH, with no checking or quoting.
            builder.Append(" FROM STDIN WITH " + options);
            return builder.ToString();
        }

        public override SqlCollection<SqlColumn> GetColumns()
        {
            return columns;
        }

        public override string ToString()
        {
            return sqlText;
        }
    }
}
