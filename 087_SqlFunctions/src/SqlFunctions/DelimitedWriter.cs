/*
 * Holds the output settings of a writer built on JsonReaderBase (indent text, line break, quote
 * character and whether to close the output stream), exposes two of them through named
 * configuration items, and forwards messages to an owning MessageSink. Reset closes the streams
 * first and then clears parameters, writer state and the row and column counters, so the instance
 * can be reused.
 */
using System.IO;
namespace SqlFunctions
{
	internal sealed class DelimitedWriter : JsonReaderBase
	{
		private MessageSink sink;
		private int rowIndex;
		private int columnIndex;
		private bool started;
		private string pendingText = "";
		private string indentString = "\t";
		private string newLine = "\r\n";
		private bool closeStream = true;
		private bool ownsStream = true;
		private ParameterSet2 parameters = new ParameterSet2();
		private WriterState state = new WriterState();
		private IDataStream inputStream;
		private IDataStream outputStream;
		private char quoteChar = '"';
		/// <summary>
		/// The owner is kept only when it is a MessageSink; any other owner leaves sink null and
		/// OnMessage then drops every message. The encoding is set to utf-8 after the base
		/// constructor has applied the settings.
		/// </summary>
		public DelimitedWriter(object owner, object settings) : base(settings)
		{
			if (owner is MessageSink)
			{
				sink = (MessageSink) owner;
			}
			this.SetEncoding("utf-8");
		}	
		public string GetIndentString()
		{
			return indentString;
		}
		public void SetIndentString(string value)
		{
			// A null indent becomes an empty string so later text building never sees null;
			// SetNewLine follows the same rule.
			indentString = value != null ? value : "";
		}
		public string GetNewLine()
		{
			return newLine;
		}
		public void SetNewLine(string value)
		{
			newLine = value != null ? value : "";
		}
		public bool GetCloseStream()
		{
			return closeStream;
		}
		public void SetCloseStream(bool value)
		{
			closeStream = value;
		}
		public char GetQuoteChar()
		{
			return quoteChar;
		}
		public void SetQuoteChar(char value)
		{
			quoteChar = value;
		}
		/// <summary>
		/// Handles CloseStream and QuoteChar itself and passes every other item to the base. A
		/// query returns the current value as text, for example "True" or the quote character; a
		/// set returns an empty string. QuoteChar takes only the first character of the given
		/// value, so that value must hold at least one character.
		/// </summary>
		protected internal override string HandleConfig(ConfigItem item)
		{
			if (item.Is("CloseStream"))
			{
				if (item.IsQuery())
				{
					return GetCloseStream().ToString() ?? "";
				}
				this.SetCloseStream(item.GetBool());
			}
			else if (item.Is("QuoteChar"))
			{
				if (item.IsQuery())
				{
					return "" + this.GetQuoteChar();
				}
				this.SetQuoteChar(item.GetValue()[0]);
			}
			else
			{
				return base.HandleConfig(item);
			}
			return "";
		}
		public void Reset()
		{
			// A CngException raised while closing does not stop the reset; the parameters, state
			// and counters below are cleared either way.
			try
			{
				this.CloseStreams();
			}
			catch (CngException)
			{
			}
			this.parameters.Clear();
			this.state.Reset();
			this.rowIndex = 0;
			columnIndex = 0;
			this.started = false;
		}
		private void CloseStreams()
		{
			// The output stream is closed only when this writer owns it and CloseStream is set; the
			// references are dropped either way.
			if (this.ownsStream && this.closeStream && this.outputStream != null)
			{
				try
				{
					this.outputStream.Close();
				}
				catch (IOException)
				{
				}
			}
			// Both references are cleared even when the stream was left open, so this writer no
			// longer uses a stream it does not own.
			this.inputStream = outputStream = null;
			this.started = false;
		}
		public override void OnMessage(int code, string message)
		{
			if (this.sink != null)
			{
				this.sink.OnMessage(code, message);
			}
		}
	}
}
