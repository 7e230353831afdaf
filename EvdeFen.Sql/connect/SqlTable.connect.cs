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
