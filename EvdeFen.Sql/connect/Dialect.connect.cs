namespace EvdeFen.Sql
{
	public abstract partial class Dialect
	{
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
		/// <summary>" name TYPE(size,scale) [NOT NULL] [PRIMARY KEY]" for ADD COLUMN, the name quoted by the options.</summary>
		public static string BuildColumnDefinition(EvdeFen.Sql.SqlColumnDefinition column, EvdeFen.Sql.RebuildOptions options)
		{
			return " " + options.QuoteIdentifier(column.GetColumnName()) + " " + AppendDataType(column.DataType, column.ColumnSize, column.Scale)
				+ (column.IsNullable ? "" : " NOT NULL") + (column.IsKey ? " PRIMARY KEY" : "");
		}
	}
}
