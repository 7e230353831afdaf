namespace SqlFunctions
{
	// For the callers named on each member.
	public static partial class StringUtil2
	{
		/// <summary>The texts of a list as an array (LogMinerSourceBase.GetRedoLogfileNames returns the redo log files so;
		/// 089's twin at the same place, StringUtil.Gf, is short too).</summary>
		public static string[] Qg(ItemList<string> list)
		{
			return list.ToArray();
		}

		/// <summary>The texts in order (a sorted copy), as DataAccessFactory.BuildCacheKey writes a data access's properties
		/// into its cache key; 089's ConnectionPool.BuildCacheKey calls it StringUtil.Sort at the same place.</summary>
		public static string[] Qo(string[] names)
		{
			string[] sorted = (string[])names.Clone();
			System.Array.Sort(sorted, System.StringComparer.Ordinal);
			return sorted;
		}
	}
}
