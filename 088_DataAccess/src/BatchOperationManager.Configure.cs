global using BatchControl = DataAccess.BatchOperationManager;

namespace DataAccess
{
	// BatchControl is BatchOperationManager (a global using alias), 087's MemoryBatchManager and 090's SqlBatchManager at the
	// same place: the batch adapters and GoogleAnalyticsBatchCommand cast their IBatchOperationMgr to it to tell the first run.
	internal partial class BatchOperationManager
	{
		// 090's SqlBatchManager.SetAllowRows(firstGroup): rows are gathered on the first run only (SetStrict).
		public void Y(bool first) { SetStrict(first); }

		// The same, under the name GoogleAnalyticsBatchCommand calls (true again once the batch is done).
		public void Configure(bool first) { SetStrict(first); }
	}
}
