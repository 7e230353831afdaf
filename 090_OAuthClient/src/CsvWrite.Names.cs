namespace OAuthClient
{
	/// <summary>
	/// CsvFileWriteOperation's names for the write operation of its batch (SqlWriteOperation, src/AmazonAdoUtilsV2.cs):
	/// V its only flag setter, SetColumnsChanged (a batch that moves to another file writes its header names anew), and
	/// P its only array setter, SetKeyIndexes, the lengths that it hands to its writer's SetFixedLengths (the fixed-width
	/// column sizes of a SingleFile insert).
	/// </summary>
	internal static class CsvWriteNames
	{
		public static void V(this SqlWriteOperation operation, bool changed) { operation.SetColumnsChanged(changed); }

		public static void P(this SqlWriteOperation operation, int[] sizes) { operation.SetKeyIndexes(sizes); }
	}
}
