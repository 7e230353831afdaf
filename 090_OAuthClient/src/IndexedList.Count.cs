namespace OAuthClient
{
	/// <summary>JsonRowSource's name for the number of items of a metadata list (IndexedList.D).</summary>
	internal static class IndexedListCount
	{
		public static int GetCount<T>(this IndexedList<T> list)
		{
			return list.D();
		}
	}
}
