namespace DataAccess
{
	/// <summary>
	/// ValueParser as its CSV callers make it (DataAccess.CrossApply's CROSS APPLY split of a delimited value, CsvDataAccess2's file
	/// read in blocks): EvdeFen.Sql's CsvRecordParser under their names, as 089's CsvWriter maps it (its DelimitedStringReader
	/// is DataAccess.CrossApply's twin): the constructor takes the handler, the field delimiter and whether whitespace is stripped; each
	/// value goes to the handler's OnIdle and each record's end to its ResumeIdle; i writes a text, HF a piece of characters,
	/// du ends it.
	/// </summary>
	internal partial class ValueParser : EvdeFen.Sql.CsvRecordParser
	{
		private readonly IIdleHandler handler;

		public ValueParser(IIdleHandler handler, string delimiter, bool stripWhitespace) : base(delimiter, stripWhitespace, null)
		{
			this.handler = handler;
		}

		public void i(string text) { WriteString(text); }

		public void HF(char[] chars, int offset, int count) { WriteCharRange(chars, offset, count); }

		public void du() { CloseText(); }

		protected override void OnValue(string value)
		{
			if (handler != null) handler.OnIdle(value);
		}

		protected override void OnRowEnd()
		{
			if (handler != null) handler.ResumeIdle();
		}
	}
}
