using System.Text;
using EvdeFen.Sql;

namespace OAuthClient
{
	// 087's CustomSqlDialect (TeradataProvider's statements): double-quoted names, NOT NULL keys, IDENTITY, PRIMARY KEY(...) and RENAME a TO b.
	internal class XZm : Dialect
	{
		private static readonly RebuildOptions DefaultRebuildOptions = new RebuildOptions("\"{0}\"", "@{0}", false, true, false, false, false);

		public override string BuildColumnDefinition(SqlColumnDefinition column)
		{
			StringBuilder sql = new StringBuilder(QuoteIdentifier(column.ColumnName));
			sql.Append(" ").Append(SqlFunctions.DialectUtilities.AppendDataType(column.DataType, column.ColumnSize, column.Scale));
			if (!column.IsNullable || column.IsKey) sql.Append(" NOT NULL");
			if (column.IsUnique) sql.Append(" UNIQUE");
			if (!StringUtil2.Tk(column.AutoIncrement)) sql.Append(" IDENTITY");
			if (!StringUtil2.Tk(column.DefaultValue)) sql.Append(" DEFAULT ").Append(column.DefaultValue);
			return sql.ToString();
		}

		public override string BuildTableConstraint(SqlCollection<SqlColumnDefinition> columns)
		{
			StringBuilder sql = new StringBuilder();
			foreach (SqlColumnDefinition column in columns)
			{
				if (column.IsKey) sql.Append(sql.Length > 0 ? ", " : "").Append(QuoteIdentifier(column.ColumnName));
			}
			return sql.Length > 0 ? "PRIMARY KEY(" + sql + ")" : base.BuildTableConstraint(columns);
		}

		public override string BuildAlterAction(AlterAction alterAction)
		{
			AlterTableAction tableAction = alterAction as AlterTableAction;
			if (tableAction != null && SqlAlterOptions.RENAME_COLUMN == tableAction.GetAlterOption())
			{
				ReNameColumnAction rename = (ReNameColumnAction)alterAction;
				return " RENAME " + QuoteIdentifier(rename.GetSrcColumn().GetColumnName()) + " TO " + QuoteIdentifier(rename.GetNameToColumn().GetColumnName());
			}
			return null;
		}

		// Doubles the first character of the close quote (double quotes when a quote is null; none when one is empty).
		public override string EncodeIdentifier(string identifier, string openQuote, string closeQuote)
		{
			if (StringUtil2.Tk(identifier) || openQuote != null && openQuote.Length == 0 || closeQuote != null && closeQuote.Length == 0) return identifier;
			char close = openQuote == null || closeQuote == null ? '"' : closeQuote[0];
			return identifier.Replace(close.ToString(), new string(close, 2));
		}

		public override RebuildOptions GetRebuildOptions() => DefaultRebuildOptions;

		private string QuoteIdentifier(string name) => DefaultRebuildOptions.QuoteIdentifierWithDot(EncodeIdentifier(name, "\"", "\""));
	}
}
