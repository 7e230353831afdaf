namespace OAuthClient
{
	/// <summary>
	/// HttpAdoOperation's names (src/HttpAdoOperation.cs): GetUniqueFilename the file of a base name in a folder (V; the
	/// caller adds a UUID that keeps concurrent operations apart), and a row source's row count, the rows it still gives
	/// (read to its end and closed: the caller writes one error row per row of the subquery and reads the rows no further).
	/// </summary>
	public static partial class StringUtil2
	{
		public static string GetUniqueFilename(string folder, string name) { return V(folder, name); }
	}

	internal static class RowSourceNames
	{
		public static int GetRowCount(this RowSource rows)
		{
			int count = 0;
			while (rows.MoveNext())
			{
				count++;
			}
			rows.Close();
			return count;
		}
	}
}
