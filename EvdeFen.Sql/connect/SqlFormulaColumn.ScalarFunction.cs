namespace EvdeFen.Sql
{
	public partial class SqlFormulaColumn
	{
		/// <summary>An ODBC scalar function ({fn NAME(...)}): its name holds the "fn " prefix, as 087's ComparisonRewriter
		/// and 088's LegacyFunctionRewriter map it.</summary>
		public bool IsScalarFunction()
		{
			return GetName() != null && GetName().StartsWith("fn ", System.StringComparison.OrdinalIgnoreCase);
		}
	}
}

namespace SqlFunctions
{
	using EvdeFen.Sql;

	public static partial class AliasHelper
	{
		/// <summary>A value expression read from the tokenizer (a column definition's text), as ParseValue reads it.</summary>
		public static SqlExpression ParseExpression(SqlTokenizer tokenizer, SqlStatement statement)
		{
			return ParseValue(tokenizer, statement);
		}
	}
}
