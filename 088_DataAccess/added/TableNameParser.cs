using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>Helpers that read names and parameters out of parsed statements.</summary>
	internal static partial class TableNameParser
	{
		/// <summary>Whether an alias is missing (null or empty), as the engine's AliasHelper.v tells it (087's AliasNestedTables reads it so).</summary>
		public static bool J(string alias)
		{
			return string.IsNullOrEmpty(alias);
		}

		/// <summary>Whether the expression is a statement parameter (@name, ?).</summary>
		public static bool i(SqlExpression expr)
		{
			SqlValueExpression value = expr as SqlValueExpression;
			return value != null && value.IsParameter();
		}

		/// <summary>The table name ([catalog.][schema.]name) that the tokenizer's text starts with.</summary>
		public static SqlTable V(SqlTokenizer tokenizer)
		{
			return SqlFunctions.AliasHelper.ParseTableName(tokenizer, null);
		}
	}
}
