namespace EvdeFen.Sql
{
	/// <summary>
	/// CsvRecordParser written to by a range of characters, as only the drivers' short-name callers write it (087's CsvParser.CJ, 089's
	/// CsvWriter.MD in src/ODataProvider/CsvWriter.Blocks.cs).
	/// </summary>
	public abstract partial class CsvRecordParser
	{
		public void WriteCharRange(char[] s, int start, int len)
		{
			if (!validated) Validate();
			for (int i = 0; i < len; i++) Process(s[start + i]);
		}
	}
}
