/*
 * Record of one line from a TEXT section, returned by RecordFactory.f and kept in SefDocument's
 * control list. It holds a record type, a code, name, label, reference, value and note, plus a
 * line number, offset, length, level, count and position. The class has only setters.
 */
namespace DataAccess
{



	internal sealed class TransactionRecord : BaseCommand
	{
		/// <summary>
		/// Record type starts at 0, the other numbers at -1, and the strings at empty from their
		/// initializers.
		/// </summary>
		public TransactionRecord()
		{
			recordType = 0;
			lineNumber = -1;
            offset = -1;
            length = -1;
			level = -1;
			count = -1;
			position = -1;
		}
		public void SetRecordType(int value)
		{
			recordType = value;
		}
		public void SetCode(string value)
		{
			code = value;
		}
		public void SetLineNumber(int value)
		{
			lineNumber = value;
		}
		public void SetOffset(int value)
		{
			offset = value;
		}
		public void SetLength(int value)
		{
			length = value;
		}
		public void SetName(string value)
		{
			name = value;
		}
		public void SetLevel(int value)
		{
			level = value;
		}
		public void SetCount(int value)
		{
			count = value;
		}
		public void SetLabel(string value)
		{
			label = value;
		}
		public void SetReference(string value)
		{
			reference = value;
		}
		public void SetValue(string value)
		{
			this.value = value;
		}
		public void SetPosition(int value)
		{
			position = value;
		}
		public void SetNote(string value)
		{
			note = value;
		}
		private int recordType;
		private string code = "";
		private int lineNumber;
        private int offset;
        private int length;
		private string name = "";
		private int level;
		private int count;
		private string label = "";
		private string reference = "";
		private string value = "";
		private int position;
		private string note = "";
	}
}
