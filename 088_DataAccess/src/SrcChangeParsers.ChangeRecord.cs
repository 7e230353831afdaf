namespace DataAccess {
	// The record that ChangeLogParser's decoders give.
	/// <summary>
	/// Operation codes: 0 is insert, 1 is update, 2 is delete and 4 is commit. values is indexed
	/// like the result set's metadata.
	/// </summary>
	internal class ChangeRecord
	{
		public int operation;

		public string sourceName;

		public object[] values;
	}
}
