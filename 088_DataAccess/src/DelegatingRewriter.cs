/*
 * Lets any QueryRewriter act as a TableFunctionResolver. The statement comes from the wrapped
 * rewriter, and its NeedsNestedQuery answer replaces the flag passed to CreateCall.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	/**
	 *  別のリライターに委譲する最適化処理
	 */
	internal sealed class DelegatingRewriter : TableFunctionResolver
	{

		private QueryRewriter queryRewriter;

		public DelegatingRewriter(QueryRewriter rewriter, FormulaQuery store, IFunctionResolver b) : base(store, b)
		{
			this.queryRewriter = rewriter;
		}


		override protected SqlQueryStatement BuildStatement(FormulaQuery store)
		{
			return this.queryRewriter.GetStatement(store);
		}
		
		override protected QueryExecutor2 CreateCall(QueryContext server, FormulaQuery store, bool b)
		{
			return base.CreateCall(server, store, this.queryRewriter.NeedsNestedQuery());
		}
	}

}
