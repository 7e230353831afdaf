/*
 * Pair of sequence number and text that BackgroundSink takes from its queue and passes to
 * WriteEntry.
 */
namespace DataAccess
{
	internal struct LogEntry
	{
		public LogEntry(int sequence, string text)
		{
			this.sequence = sequence;
			this.text = text;
		}

		public int GetSequence()
		{
			return this.sequence;
		}

		public string GetText()
		{
			return this.text;
		}

		private string text;
		private int sequence;
	}
}
