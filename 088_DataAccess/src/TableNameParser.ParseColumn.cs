global using AliasUtil = DataAccess.TableNameParser;

namespace DataAccess
{
	// AliasUtil is TableNameParser, 088's name of the engine's AliasHelper (one type, a global using alias): QueryExpressionBase's
	// IsParameter asks AliasUtil.i(valueExpression) where 087's twin QueryNode asks AliasHelper.IsParameterExpression, TableNameParser.i.
	internal static partial class TableNameParser
	{
		// StatementFactory's pseudo-column check: 087's twin parses each configured definition with AliasHelper.ParseExpression
		// and takes it when it is a SqlGeneralColumn (null otherwise).
		public static EvdeFen.Sql.SqlGeneralColumn ParseColumn(EvdeFen.Sql.SqlTokenizer tokenizer)
		{
			return SqlFunctions.AliasHelper.ParseValue(tokenizer, null) as EvdeFen.Sql.SqlGeneralColumn;
		}
	}
}
