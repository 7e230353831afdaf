using System.Text;

namespace EvdeFen.Sql
{
	public partial class SqlTable
	{
		/// <summary>catalog.schema.name as written, without quotes (for messages and keys).</summary>
		public string GetFullName()
		{
			StringBuilder sb = new StringBuilder();
			if (catalog != null)
			{
				sb.Append(catalog).Append('.');
			}
			if (schema != null)
			{
				sb.Append(schema).Append('.');
			}
			return sb.Append(name).ToString();
		}
	}
}

namespace EvdeFen.Sql
{
	public partial class SqlSubQueryColumn
	{
		/// <summary>A sub-query column named by name; the name is its alias only when hasAlias is set.</summary>
		public SqlSubQueryColumn(string name, bool hasAlias, SqlSubQueryExpression expr) : base(name, hasAlias ? name : null)
		{
			this.expr = expr;
		}
	}
}
