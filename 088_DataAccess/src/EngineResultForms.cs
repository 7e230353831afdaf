using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>The reverse of EvaluationResultForms: 088's ItemList2 and KeyValueMap copies of the engine's ItemList and
	/// TypedHashtable (StatementOperationAnalyzer keeps its own view of an evaluation's lists).</summary>
	internal static class EngineResultForms
	{
		// EvaluationResultForms.ToEngine's reverse, for the engine's unsupported elements
		public static ItemList2<object> FromEngine(SqlFunctions.ItemList<object> items)
		{
			if (items == null)
				return null;
			ItemList2<object> result = new ItemList2<object>();
			foreach (object item in items)
				result.Add(item);
			return result;
		}

		// EvaluationResultForms.ToEngine's reverse, for the engine's execution tips
		public static KeyValueMap<K, V> FromEngine<K, V>(SqlFunctions.TypedHashtable<K, V> map)
		{
			if (map == null)
				return null;
			KeyValueMap<K, V> result = new KeyValueMap<K, V>();
			foreach (System.Collections.DictionaryEntry entry in map)
				result.Put((K)entry.Key, (V)entry.Value);
			return result;
		}

		// EvaluationResultForms.ToEngine's reverse, for the engine's unsupported operations
		public static KeyValueMap<OperationRank, ItemList2<object>> FromEngine(SqlFunctions.TypedHashtable<OperationRank, SqlFunctions.ItemList<object>> map)
		{
			if (map == null)
				return null;
			KeyValueMap<OperationRank, ItemList2<object>> result = new KeyValueMap<OperationRank, ItemList2<object>>();
			foreach (System.Collections.DictionaryEntry entry in map)
				result.Put((OperationRank)entry.Key, FromEngine((SqlFunctions.ItemList<object>)entry.Value));
			return result;
		}
	}

	internal static class TypedHashtableNames
	{
		// KeyValueMap.x (Put) on the engine's map, for the settings QueryExecutor3 and ExtraInfoFormatter hand to an SQLQuery
		public static V x<K, V>(this SqlFunctions.TypedHashtable<K, V> map, K key, V value) { return map.Put(key, value); }
	}
}
