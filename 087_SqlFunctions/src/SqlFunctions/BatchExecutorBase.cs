namespace SqlFunctions
{
	/// <summary>
	/// The base of CsvQueryExecutor, held by no part: the executor calls none of its members and CsvDataProvider
	/// calls the executor's own (ApplyColumnTypeChanges), so it declares none.
	/// </summary>
	internal abstract class BatchExecutorBase
	{
	}
}
