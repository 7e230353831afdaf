namespace DataAccess
{
	internal partial class StatementOperationAnalyzer
	{
		/// <summary>
		/// How an expression refers to an element (ContainsReference): not at all, directly, or only inside an aggregate
		/// (the names its callers use; JoinRewriter2 and QueryRewriter read it as StatementOperationAnalyzer.MatchState).
		/// </summary>
		internal enum MatchState
		{
			None,
			Direct,
			InAggregate
		}
	}
}
