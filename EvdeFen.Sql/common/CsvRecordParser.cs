using System;
using System.Text;

namespace EvdeFen.Sql
{
	/// <summary>
	/// The drivers' CSV reader, once for 087 (CsvParser, src/SqlFunctions/CsvParser.cs) and 089 (CsvWriter), each a map of its callers' names and
	/// value sink onto it; a counterpart of 090's src/CsvParser.cs (090 compiles its own), with what the callers reach
	/// of it. It is written to (WriteString; the drivers' WriteCharRange in common/CsvRecordParser.Range.cs; a record may run
	/// over two pieces) and closed (CloseText: a
	/// record under way is finished, a quote left open is an error); each value goes to OnValue, each record's end to
	/// OnRowEnd. Values are separated by the field delimiter (any length, "," when none is given), records by the row
	/// delimiter (any length), or by CR, LF or CRLF when none is given; a value may be quoted with '"' (a doubled quote inside
	/// stands for one); unquoted values lose their surrounding whitespace when stripWhitespace is set; lines beginning with '#'
	/// before the first record are comments. A row delimiter that begins the field delimiter, or the reverse, is refused
	/// (ProviderException) at the first write.
	/// </summary>
	public abstract partial class CsvRecordParser
	{
		private const char QuoteChar = '"';
		private readonly string fieldDelimiter;
		private readonly string rowDelimiter;
		private readonly bool keepWhitespace;
		private readonly StringBuilder buffer = new StringBuilder();
		private int state;
		private bool skippingComment;
		private bool validated;
		private bool flushingField;
		private bool flushingRow;
		private int valueEnd;
		private int fieldDelimiterIndex;
		private int rowDelimiterIndex;
		private char previousChar = '\0';
		private bool quoted;
		private bool pastFirstRow;

		protected CsvRecordParser(string fieldDelimiter, bool stripWhitespace, string rowDelimiter)
		{
			this.fieldDelimiter = string.IsNullOrEmpty(fieldDelimiter) ? "," : fieldDelimiter;
			this.rowDelimiter = string.IsNullOrEmpty(rowDelimiter) ? null : rowDelimiter;
			keepWhitespace = !stripWhitespace;
			FlushText();
		}

		/// <summary>A value read.</summary>
		protected abstract void OnValue(string value);

		/// <summary>The end of a record.</summary>
		protected abstract void OnRowEnd();

		public void WriteString(string s)
		{
			if (!validated) Validate();
			for (int i = 0; i < s.Length; i++) Process(s[i]);
		}

		public void CloseText()
		{
			if (state != 0)
			{
				if (rowDelimiter != null) WriteString(rowDelimiter);
				Process('\n');
			}
			if (state == 5) throw new Exception("The format for the csv file is not correct.");
			FlushText();
		}

		private void FlushText()
		{
			state = 0;
			pastFirstRow = false;
			ResetValue();
		}

		private void Validate()
		{
			if (rowDelimiter != null)
			{
				if (fieldDelimiter.StartsWith(rowDelimiter)) throw new SqlFunctions.ProviderException("CSVParser", "Row delimiter '" + rowDelimiter + "' cannot be a prefix of field delimiter '" + fieldDelimiter + "'");
				if (rowDelimiter.StartsWith(fieldDelimiter)) throw new SqlFunctions.ProviderException("CSVParser", "Field delimiter '" + fieldDelimiter + "' cannot be a prefix of row delimiter '" + rowDelimiter + "'");
			}
			validated = true;
		}

		private void ResetValue()
		{
			buffer.Length = 0;
			valueEnd = 0;
			fieldDelimiterIndex = 0;
			rowDelimiterIndex = 0;
			quoted = false;
		}

		// A quoted value as it stands; an unquoted one without its trailing whitespace unless whitespace is kept.
		private void EndValue()
		{
			OnValue(quoted || keepWhitespace ? buffer.ToString() : buffer.ToString(0, Math.Min(valueEnd, buffer.Length)));
			ResetValue();
		}

		private void EndRow(char next)
		{
			pastFirstRow = true;
			OnRowEnd();
			previousChar = next;
			state = 0;
		}

		private void Process(char c)
		{
			switch (state)
			{
				case 0:
					if (previousChar == '\r' && c == '\n') break;
					if ((previousChar == '\r' && c == '\r') || (previousChar == '\n' && c == '\n'))
					{
						EndRow(c);
						break;
					}
					if (!pastFirstRow && c == '#')
					{
						state = 7;
						break;
					}
					state = 1;
					Process(c);
					break;
				case 1:
				case 2:
					if (!flushingField && c == fieldDelimiter[0])
					{
						state = 4;
						fieldDelimiterIndex = 1;
						break;
					}
					if (!flushingRow && IsRowDelimiterStart(c))
					{
						state = 9;
						Process(c);
						break;
					}
					if (state == 1)
					{
						if (keepWhitespace && char.IsWhiteSpace(c))
						{
							quoted = false;
							state = 2;
							Process(c);
							break;
						}
						if (char.IsWhiteSpace(c)) break;
						if (c == QuoteChar)
						{
							quoted = true;
							state = 5;
							break;
						}
						state = 2;
						Process(c);
						break;
					}
					buffer.Append(c);
					if (!char.IsWhiteSpace(c)) valueEnd = buffer.Length;
					break;
				case 5:
					if (c == QuoteChar)
					{
						state = 6;
						break;
					}
					buffer.Append(c);
					break;
				case 6:
					if (c == QuoteChar)
					{
						buffer.Append(c);
						state = 5;
						break;
					}
					quoted = true;
					state = 3;
					Process(c);
					break;
				case 3:
					if (c == fieldDelimiter[0])
					{
						state = 4;
						fieldDelimiterIndex = 1;
						break;
					}
					if (IsRowDelimiterStart(c))
					{
						state = 9;
						Process(c);
					}
					break;
				case 4:
					if (fieldDelimiterIndex >= fieldDelimiter.Length)
					{
						EndValue();
						state = 1;
						Process(c);
						flushingField = false;
						break;
					}
					if (c != fieldDelimiter[fieldDelimiterIndex])
					{
						// Not the whole delimiter: what was taken for its start is part of the value.
						int lost = fieldDelimiterIndex;
						fieldDelimiterIndex = 0;
						flushingField = true;
						state = 2;
						for (int i = 0; i < lost; i++)
						{
							Process(fieldDelimiter[i]);
							flushingField = false;
						}
						Process(c);
						break;
					}
					fieldDelimiterIndex++;
					break;
				case 7:
					skippingComment = true;
					if (IsRowDelimiterStart(c))
					{
						state = 9;
						Process(c);
					}
					break;
				case 9:
					previousChar = c;
					if (rowDelimiter == null || rowDelimiter.Length == 1)
					{
						FinishRow();
						break;
					}
					if (rowDelimiter[rowDelimiterIndex] == c)
					{
						rowDelimiterIndex++;
						if (rowDelimiterIndex == rowDelimiter.Length)
						{
							FinishRow();
							previousChar = '\0';
						}
						break;
					}
					// Not the whole row delimiter: what was taken for its start is part of the value.
					int taken = rowDelimiterIndex;
					rowDelimiterIndex = 0;
					flushingRow = true;
					flushingField = true;
					skippingComment = false;
					state = 2;
					for (int i = 0; i < taken; i++)
					{
						Process(rowDelimiter[i]);
						flushingRow = false;
						flushingField = false;
					}
					Process(c);
					break;
			}
		}

		private void FinishRow()
		{
			if (!skippingComment)
			{
				EndValue();
				EndRow(previousChar);
			}
			else
			{
				ResetValue();
			}
			state = 0;
			skippingComment = false;
			flushingField = false;
		}

		private bool IsRowDelimiterStart(char c)
		{
			return rowDelimiter != null ? c == rowDelimiter[0] : c == '\r' || c == '\n';
		}
	}
}
