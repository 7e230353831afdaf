namespace SqlFunctions
{
	public static partial class AliasHelper
	{
		/// <summary>Whether an alias is missing (null or empty), as 089's ExpressionChecker.H tells it.</summary>
		public static bool v(string alias)
		{
			return string.IsNullOrEmpty(alias);
		}
	}
}

namespace SqlFunctions
{
	public static partial class AliasHelper
	{
		/// <summary>A dotted table or procedure name read from the tokenizer ([catalog.][schema.]name), as ParseTableName reads it.</summary>
		public static EvdeFen.Sql.SqlTable Y(EvdeFen.Sql.SqlTokenizer tokenizer)
		{
			return ParseTableName(tokenizer, null);
		}
	}
}

namespace SqlFunctions
{
	public static partial class AliasHelper
	{
		/// <summary>A table of a FROM clause (alias, nested query, joins) read with no dialect of its own.</summary>
		public static EvdeFen.Sql.SqlTable ParseTable(EvdeFen.Sql.SqlTokenizer tokenizer)
		{
			return ParseTable(tokenizer, null);
		}
	}
}
