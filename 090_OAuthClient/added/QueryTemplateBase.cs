using System.Collections.Generic;
using EvdeFen.Sql;

namespace OAuthClient
{
	/// <summary>The base of the SharePoint CAML query templates (CamlQueryTemplates).</summary>
	internal interface QueryTemplateBase
	{
	}

	internal static class QueryTemplateExtensions
	{
		/// <summary>The comma-joined names of the columns that the UPDATE statement sets to NULL: SharePointUpdateOperation
		/// sends them with empty values, which reset a SharePoint field to its default.</summary>
		public static string r(this QueryTemplateBase templates, SqlStatement statement)
		{
			List<string> noms = new List<string>();
			foreach (SqlColumn col in statement.GetColumns())
			{
				if (col is SqlGeneralColumn && col.GetValueExpr() != null && col.GetValueExpr().Evaluate().IsNull())
				{
					noms.Add(col.GetColumnName());
				}
			}
			return string.Join(",", noms);
		}
	}
}
