namespace EvdeFen.Sql
{
	public abstract partial class Dialect
	{
		/// <summary>The alias after a table name (" AS alias", nothing when the table has none); Db2 writes it without AS.</summary>
		public virtual string BuildTableAlias(SqlTable table)
		{
			return table.HasAlias() ? " AS " + GetRebuildOptions().QuoteIdentifier(table.GetAlias()) : "";
		}

		/// <summary>The row limit as the dialect writes it after SELECT (TOP n START AT m); null leaves LIMIT/OFFSET at the end.</summary>
		public virtual string BuildLimitOffset(SqlExpression limit, SqlExpression offset)
		{
			return null;
		}

		/// <summary>A nested query as the dialect writes it (with its own rebuild options).</summary>
		public virtual string BuildSubQuery(SqlQueryStatement queryStatement)
		{
			SqlBuilder builder = SqlBuilder.CreateBuilder(this);
			builder.SetStatement(queryStatement);
			return builder.Build();
		}
	}
}

namespace SqlFunctions
{
	public static partial class DialectUtilities
	{
		/// <summary>" name TYPE(size,scale) [COLLATE c] [NOT NULL] [PRIMARY KEY]" for ADD COLUMN, the name quoted by the options.</summary>
		public static string BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition column, EvdeFen.Sql.RebuildOptions options)
		{
			return " " + options.QuoteIdentifier(column.GetColumnName()) + " " + AppendDataType(column.DataType, column.ColumnSize, column.Scale)
				+ (string.IsNullOrEmpty(column.COLLATE) ? "" : " COLLATE " + column.COLLATE)
				+ (column.IsNullable ? "" : " NOT NULL") + (column.IsKey ? " PRIMARY KEY" : "");
		}
	}
}
