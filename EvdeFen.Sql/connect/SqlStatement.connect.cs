using System;

namespace EvdeFen.Sql
{
	public partial class SqlStatement
	{
		/// <summary>The table of the statement that a column's qualifier names: the one of that alias, else of that
		/// name, among the FROM table and the tables it joins; without a qualifier, the FROM table; null when none fits.</summary>
		public SqlTable GetResolvedTable(string qualifier)
		{
			if (string.IsNullOrEmpty(qualifier))
			{
				return table;
			}
			SqlCollection<SqlTable> tables = SqlUtilities.GetSourceTables(this);
			foreach (SqlTable t in tables)
			{
				if (string.Equals(t.GetAlias(), qualifier, StringComparison.OrdinalIgnoreCase))
				{
					return t;
				}
			}
			foreach (SqlTable t in tables)
			{
				if (string.Equals(t.GetName(), qualifier, StringComparison.OrdinalIgnoreCase))
				{
					return t;
				}
			}
			return null;
		}
	}
}

namespace EvdeFen.Sql
{
	public partial class SqlOrderSpec
	{
		/// <summary>The name that an outer query sees for the sorted term: a column's alias, else its name; another
		/// expression as the builder writes it.</summary>
		public string GetResolvedColumnName()
		{
			SqlColumn column = expr as SqlColumn;
			if (column != null)
			{
				return column.HasAlias() ? column.GetAlias() : column.GetColumnName();
			}
			return SqlBuilder.CreateBuilder().Build(expr);
		}
	}
}
