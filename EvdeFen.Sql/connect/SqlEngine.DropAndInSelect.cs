// Engine members that only 087's and 088's files call (the Connect cycle).
namespace EvdeFen.Sql
{
	public partial class SqlDropStatement
	{
		/// <summary>DROP TABLE|VIEW [IF EXISTS] name read from the tokenizer (the statement that 087's data accesses write as text).</summary>
		public SqlDropStatement(SqlTokenizer tokenizer, Dialect dialectProcessor) : base(dialectProcessor)
		{
			tokenizer.EnsureNextToken("DROP");
			targetType = tokenizer.NextToken().Value.ToUpperInvariant();
			if (tokenizer.LookaheadToken2().Equals("IF"))
			{
				tokenizer.NextToken();
				tokenizer.EnsureNextToken("EXISTS");
				dropIfExist = true;
			}
			SetTable(SqlFunctions.AliasHelper.ParseTableName(tokenizer, dialectProcessor));
		}
	}

	public partial class SqlConditionInSelect
	{
		/// <summary>The right side as an expression: the sub-query.</summary>
		public SqlExpression GetRight() { return new SqlSubQueryExpression(rightQuery); }
	}
}
