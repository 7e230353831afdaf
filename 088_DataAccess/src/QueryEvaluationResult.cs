/*
 * Holds the outcome of grading a query: a ResultInfo grade, the unsupported elements, the
 * unsupported operations grouped by OperationRank, and execution tips, each stored and returned as
 * given. UpdateResultInfo can only lower the grade, and GetExecutableQuery always returns null.
 */
namespace DataAccess {
	using System;
	using EvdeFen.Sql;

internal partial class QueryEvaluationResult : IQueryEvaluationResult {

		private ResultInfo result;

		private ItemList2<Object> unsupported;

		private KeyValueMap<OperationRank, ItemList2<Object>> rankObjects;

		private KeyValueMap<Object, Object> tips;

		public QueryEvaluationResult(ResultInfo resultCode) {
			result = resultCode;
		}
		
		public void UpdateResultInfo(ResultInfo resultCode) {
			// Partial does not replace None, and Complete replaces neither None nor Partial, so
			// the grade only moves down. Example: Complete, then Partial, then Complete leaves
			// Partial.
			if (resultCode == ResultInfo.Partial) {
				if (result == ResultInfo.None) {
					return;
				}
			} else if (resultCode == ResultInfo.Complete) {
				if (result == ResultInfo.None
					|| result == ResultInfo.Partial) {
					return;
				}
			}
			result = resultCode;
		}
		
		public void SetUnsupportedElements(ItemList2<Object> unsupportedElements) {
			this.unsupported = unsupportedElements;
		}
		
		public void SetUnsupportedOperations(KeyValueMap<OperationRank, ItemList2<Object>> unsupportedOperations) {
			this.rankObjects = unsupportedOperations;
		}

		public void SetExecutionTips(KeyValueMap<Object, Object> executionTips) {
			this.tips = executionTips;
		}

		public ResultInfo GetResultInfo() {
			return result;
		}
		
		public SQLQuery GetExecutableQuery() {
			return null;
		}

		public ItemList2<Object> GetUnsupportedElements() {
			return unsupported;
		}
		
		public KeyValueMap<OperationRank, ItemList2<Object>> GetUnsupportedOperations() {
			return rankObjects;
		}

		public KeyValueMap<Object, Object> GetExecutionTips() {
			return tips;
		}
	}
}
