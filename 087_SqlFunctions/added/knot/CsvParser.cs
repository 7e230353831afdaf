using System.Text;

namespace SqlFunctions
{
	/// <summary>
	/// The CSV reader that the CSV data access, the CSV value cursor and SqlOrz's CSV rows feed: text given in pieces
	/// (CJ: a block of characters, m: a text) is cut into fields on the delimiter and into lines; each field goes to the
	/// sink's Execute and each line end to its Finish (RowBuilder, ValueCollector and CsvRowCursor build their rows from
	/// these two calls); gB ends the input and gives the last field and line. A field in double quotes keeps delimiters
	/// and line ends and reads a doubled quote as one. A line ends at the separator given (CsvDataAccess's data lines end
	/// with CRLF, so it says "\r\n" and no other line end), or, when the flag is set, at any of CRLF, LF and CR.
	/// </summary>
	internal sealed class CsvParser
	{
		private readonly IStatementSink sink;
		private readonly string delimiter;
		private readonly bool anyLineEnd;
		private readonly string lineSeparator;
		private readonly StringBuilder field = new StringBuilder();
		private readonly StringBuilder pending = new StringBuilder();
		private bool inQuotes;
		private bool wasQuoted;
		private bool lineStarted;
		private bool skipLineFeed;

		public CsvParser(IStatementSink sink, string delimiter, bool anyLineEnd) : this(sink, delimiter, anyLineEnd, "\r\n")
		{
		}

		public CsvParser(IStatementSink sink, string delimiter, bool anyLineEnd, string lineSeparator)
		{
			this.sink = sink;
			this.delimiter = string.IsNullOrEmpty(delimiter) ? "," : delimiter;
			this.anyLineEnd = anyLineEnd;
			this.lineSeparator = string.IsNullOrEmpty(lineSeparator) ? "\r\n" : lineSeparator;
		}

		public void m(string text)
		{
			if (text != null)
			{
				this.CJ(text.ToCharArray(), 0, text.Length);
			}
		}

		public void CJ(char[] buffer, int offset, int count)
		{
			for (int i = offset; i < offset + count; i++)
			{
				this.Read(buffer[i]);
			}
		}

		/// <summary>Ends the input: a field or line still open is given to the sink.</summary>
		public void gB()
		{
			if (this.pending.Length > 0)
			{
				this.field.Append(this.pending);
				this.pending.Clear();
			}
			if (this.lineStarted || this.field.Length > 0)
			{
				this.EndLineWithFields();
			}
			this.inQuotes = false;
		}

		private void Read(char c)
		{
			if (this.skipLineFeed)
			{
				this.skipLineFeed = false;
				if (c == '\n')
				{
					return;
				}
			}
			if (this.inQuotes)
			{
				if (c == '"')
				{
					this.inQuotes = false;
				}
				else
				{
					this.field.Append(c);
				}
				return;
			}
			if (c == '"')
			{
				// A quote right after a closing quote is a doubled (escaped) quote.
				if (this.wasQuoted && this.pending.Length == 0)
				{
					this.field.Append('"');
				}
				this.inQuotes = true;
				this.wasQuoted = true;
				this.lineStarted = true;
				return;
			}
			if (this.anyLineEnd && (c == '\r' || c == '\n'))
			{
				this.skipLineFeed = c == '\r';
				this.EndLineWithFields();
				return;
			}
			this.pending.Append(c);
			if (this.EndsWith(this.pending, this.delimiter))
			{
				this.pending.Length -= this.delimiter.Length;
				this.lineStarted = true;
				this.EndField();
			}
			else if (!this.anyLineEnd && this.EndsWith(this.pending, this.lineSeparator))
			{
				this.pending.Length -= this.lineSeparator.Length;
				this.EndLineWithFields();
			}
			else if (this.pending.Length >= this.delimiter.Length && (this.anyLineEnd || this.pending.Length >= this.lineSeparator.Length))
			{
				// No delimiter or separator can start this far back: the oldest character is the field's.
				this.field.Append(this.pending[0]);
				this.pending.Remove(0, 1);
				this.lineStarted = true;
			}
		}

		private bool EndsWith(StringBuilder text, string end)
		{
			if (text.Length < end.Length)
			{
				return false;
			}
			for (int i = 0; i < end.Length; i++)
			{
				if (text[text.Length - end.Length + i] != end[i])
				{
					return false;
				}
			}
			return true;
		}

		private void EndField()
		{
			this.field.Append(this.pending);
			this.pending.Clear();
			this.sink.Execute(this.field.ToString());
			this.field.Clear();
			this.wasQuoted = false;
		}

		/// <summary>A line end: the last field of a line that holds any, then the line's end (an empty line gives the
		/// line's end alone).</summary>
		private void EndLineWithFields()
		{
			if (this.lineStarted || this.field.Length > 0 || this.pending.Length > 0)
			{
				this.EndField();
			}
			this.EndLine();
		}

		private void EndLine()
		{
			this.sink.Finish();
			this.lineStarted = false;
		}
	}
}
