using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// The engine's IQueryEvaluationResult (087's form, which EvdeFen.Sql compiles) returns its lists as ItemList and
	/// TypedHashtable where 088's results hold ItemList2 and KeyValueMap: the engine's form gets copies of the same items.
	/// </summary>
	internal static class EvaluationResultForms
	{
		public static SqlFunctions.ItemList<object> ToEngine(ItemList2<object> items)
		{
			return items == null ? null : new SqlFunctions.ItemList<object>(items);
		}

		public static SqlFunctions.TypedHashtable<K, V> ToEngine<K, V>(KeyValueMap<K, V> map)
		{
			if (map == null)
				return null;
			SqlFunctions.TypedHashtable<K, V> result = new SqlFunctions.TypedHashtable<K, V>();
			foreach (System.Collections.DictionaryEntry entry in map)
				result[entry.Key] = entry.Value;
			return result;
		}

		public static SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> ToEngine(KeyValueMap<OperationRank, ItemList2<object>> map)
		{
			if (map == null)
				return null;
			SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> result = new SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>>();
			foreach (System.Collections.DictionaryEntry entry in map)
				result[entry.Key] = ToEngine((ItemList2<object>)entry.Value);
			return result;
		}
	}

	internal partial class QueryEvaluationResult
	{
		SqlFunctions.ItemList<object> IQueryEvaluationResult.GetUnsupportedElements() { return EvaluationResultForms.ToEngine(GetUnsupportedElements()); }
		SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> IQueryEvaluationResult.GetUnsupportedOperations() { return EvaluationResultForms.ToEngine(GetUnsupportedOperations()); }
		SqlFunctions.TypedHashtable<object, object> IQueryEvaluationResult.GetExecutionTips() { return EvaluationResultForms.ToEngine(GetExecutionTips()); }
	}

	internal sealed partial class QueryCapabilityResult
	{
		SqlFunctions.ItemList<object> IQueryEvaluationResult.GetUnsupportedElements() { return EvaluationResultForms.ToEngine(GetUnsupportedElements()); }
		SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> IQueryEvaluationResult.GetUnsupportedOperations() { return EvaluationResultForms.ToEngine(GetUnsupportedOperations()); }
		SqlFunctions.TypedHashtable<object, object> IQueryEvaluationResult.GetExecutionTips() { return EvaluationResultForms.ToEngine(GetExecutionTips()); }
	}
}
