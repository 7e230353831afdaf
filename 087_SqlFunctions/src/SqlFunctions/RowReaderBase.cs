/*
 * Abstract row cursor: MoveNext advances, then values are read by column index as strings or
 * bytes, with ordinal lookup by name and CloseReader to finish.
 */
namespace SqlFunctions
{
	internal abstract class RowReaderBase
	{
		public abstract bool MoveNext();

		public abstract string[] GetColumnNames();

		public abstract string[] GetKeyColumns();

		public abstract int GetOrdinal(string name);

		public abstract int GetRowCount();

		public abstract bool IsValueAvailable(int index);

		public abstract string GetStringValue(int index);

		public abstract int ReadBytes(int index, byte[] buffer, int offset, int count);

		public abstract void CloseReader();

		protected RowReaderBase()
		{
		}
	}
}
