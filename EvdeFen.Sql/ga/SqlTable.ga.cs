using System.Text;

namespace EvdeFen.Sql
{
	public static class SqlTableQuotedNames
	{
		/// <summary>The table's catalog, schema and name, each between the opening and closing quote ('[' and ']').</summary>
		public static string GetFullName(this SqlTable table, char open, char close)
		{
			StringBuilder sb = new StringBuilder();
			if (table.GetCatalog() != null)
			{
				sb.Append(open).Append(table.GetCatalog()).Append(close).Append('.');
			}
			if (table.GetSchema() != null)
			{
				sb.Append(open).Append(table.GetSchema()).Append(close).Append('.');
			}
			sb.Append(open).Append(table.GetName()).Append(close);
			return sb.ToString();
		}
	}
}
