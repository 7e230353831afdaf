/*
 * Parses an INI-like configuration text one character at a time and reports bracketed sections,
 * tag/value pairs and nested brace blocks to an IRecordSink. Bytes read in FeedStream go to a
 * StreamDecoder that holds this parser as its ICharWriter, and WriteChars hands each character to
 * ProcessChar. The state field and buffer carry partial tokens across chunk boundaries. Top-level
 * words other than comments are keywords: include and includedir parse further files through child
 * parsers that share the sink and the include-path list.
 */
using System;
namespace OAuthClient
{
	internal sealed class ConfigParser : ICharWriter
	{
		/// <summary>
		/// Mode for the next character: 0 top level, 1 section name, 2 section body, 3 tag, 4 after
		/// tag, 5 value, 6 and 7 comments at top level and in a body, 8 keyword, 9 include name, 10
		/// includedir name, 11 ignored rest of line.
		/// </summary>
		private int state = 0;
		private IRecordSink sink;
		private StreamDecoder decoder;
		private TextBuilder buffer;
		/// <summary>
		/// Stays -1 until a ']' closes the first section name; while it is above -1, a new header
		/// or the end of input first ends the open record.
		/// </summary>
		private int sectionIndex;
		private string lastTag = "";
		private ItemList<string> includePaths;
		/// <summary>
		/// Set when '{' follows '%' inside a value, so the next '}' is kept as value text instead
		/// of ending a record.
		/// </summary>
		private bool inMacro = false;
		public ConfigParser(IRecordSink recordSink)
		{
			this.sink = recordSink;
			this.decoder = new StreamDecoder(1024, this);
			this.state = 0;
			this.sectionIndex = -1;
			this.buffer = new TextBuilder(100);
		}
		public void AddIncludePath(string path)
		{
			if (this.includePaths == null)
			{
				this.includePaths = new ItemList<string>();
			}
			this.includePaths.Add(path);
		}
		public void ParseRootFile(string path)
		{
			LocalFile file = new LocalFile(path);
			if (!file.r() || !file.VU())
			{
				ConfigParser.Fail("Unable to open the file '" + path + "'");
			}
			file = new LocalFile(path).N();
			string parent = file.V();
			if (parent != null && parent.Length > 0)
			{
				this.AddIncludePath(parent);
			}
			this.ParseFileStream(path);
		}
		/// <summary>
		/// Reads 1024-byte chunks until k returns -1; a count of zero keeps the loop going. A value
		/// still in state 5 at the end (a last line with no line break) is flushed, and an open
		/// section is ended.
		/// </summary>
		public void FeedStream(ContentStream stream)
		{
			byte[] chunk = new byte[1024];
			int read = -1;
			while ((read = stream.k(chunk)) > -1)
			{
				this.decoder.Decode(chunk, 0, read);
			}
			if (this.buffer.t() > 0)
			{
				int current = this.state;
				if (current == 5)
				{
					this.OnValue(this.buffer.ToString());
					this.buffer.t(0);
					this.state = 2;
				}
			}
			if (this.sectionIndex > -1)
			{
				this.EndRecord();
			}
		}
		public void ParseFileStream(string path)
		{
			BinaryInputStream stream = new BinaryInputStream(path);
			try
			{
				this.FeedStream(stream);
			}
			finally
			{
				stream.nyK();
			}
		}
		public void ProcessChar(char ch)
		{
			switch (this.state)
			{
			case 0:
				if (!ConfigParser.IsWhitespace(ch))
				{
					if ('[' == ch)
					{
						this.state = 1;
						return;
					}
					if ('#' == ch)
					{
						this.state = 6;
						return;
					}
					this.buffer.nwd(ch);
					this.state = 8;
					return;
				}
				break;
			// A ']' ends the previous section's record before the next begins, so bracket headers
			// never nest.
			case 1:
				if (']' == ch)
				{
					if (this.sectionIndex > -1)
					{
						this.EndRecord();
					}
					this.sectionIndex++;
					this.BeginRecord(this.buffer.ToString());
					this.buffer.t(0);
					this.state = 2;
					return;
				}
				this.buffer.nwd(ch);
				return;
			// '#' starts a comment only when no tag text is pending.
			case 2:
				if (!ConfigParser.IsWhitespace(ch))
				{
					if ('#' == ch && this.buffer.t() == 0)
					{
						this.state = 7;
						return;
					}
					if ('[' == ch)
					{
						this.state = 1;
						return;
					}
					// '}' here ends a nested record opened by '{' in state 5.
					if ('}' == ch)
					{
						this.EndRecord();
						this.state = 2;
						return;
					}
					this.buffer.nwd(ch);
					this.state = 3;
					return;
				}
				break;
			case 3:
				// A tag must end with '=' or blanks on its own line.
				if (ConfigParser.IsLineBreak(ch))
				{
					ConfigParser.Fail("Invalid format. It expects no EOL in tag name.");
				}
				if ('=' == ch)
				{
					this.OnTag(this.buffer.ToString());
					this.buffer.t(0);
					this.state = 5;
					return;
				}
				if (ConfigParser.IsBlank(ch))
				{
					this.OnTag(this.buffer.ToString());
					this.buffer.t(0);
					this.state = 4;
					return;
				}
				this.buffer.nwd(ch);
				return;
			// Only blanks may come between a tag and '='; a line break is not blank, so a line
			// holding just "a" fails here.
			case 4:
				if (!ConfigParser.IsBlank(ch))
				{
					if ('=' == ch)
					{
						this.state = 5;
						return;
					}
					ConfigParser.Fail(string.Concat(new string[]
					{
						"Invalid format. It expects a '=' but found '",
						ch.ToString(),
						"'. Tag is: ",
						this.lastTag
					}));
					return;
				}
				break;
			// Leading blanks are skipped while the buffer is empty, but a line break with an empty
			// buffer still emits an empty value: "a =\n" gives tag a and value "".
			case 5:
				if (!ConfigParser.IsBlank(ch) || this.buffer.t() != 0)
				{
					// Example: "x = %{y}" keeps "%{y}" as value text, while "x = {" begins an
					// unnamed nested record and returns to state 2.
					if ('{' == ch)
					{
						if (this.buffer.t() > 0)
						{
							char last = this.buffer.D(this.buffer.t() - 1);
							if ('%' == last)
							{
								this.inMacro = true;
								this.buffer.nwd(ch);
								return;
							}
						}
						this.BeginRecord(null);
						this.state = 2;
						return;
					}
					if ('}' == ch)
					{
						if (this.inMacro)
						{
							this.buffer.nwd(ch);
							this.inMacro = false;
							return;
						}
						this.EndRecord();
						this.state = 2;
						return;
					}
					else
					{
						if (ConfigParser.IsLineBreak(ch))
						{
							this.OnValue(this.buffer.ToString());
							this.buffer.t(0);
							this.state = 2;
							return;
						}
						this.buffer.nwd(ch);
						return;
					}
				}
				break;
			case 6:
				if (ConfigParser.IsLineBreak(ch))
				{
					this.state = 0;
					return;
				}
				break;
			case 7:
				if (ConfigParser.IsLineBreak(ch))
				{
					this.state = 2;
					return;
				}
				break;
			// The first blank ends the keyword; includedir is tested before include, and any other
			// word sends the rest of its line to state 11.
			case 8:
				if (ConfigParser.IsBlank(ch))
				{
					string keyword = this.buffer.ToString();
					this.buffer.t(0);
					if (StringUtil3.i(keyword, "includedir"))
					{
						this.state = 10;
						return;
					}
					if (StringUtil3.i(keyword, "include"))
					{
						this.state = 9;
						return;
					}
					this.state = 11;
					return;
				}
				else
				{
					if (ConfigParser.IsLineBreak(ch))
					{
						ConfigParser.Fail("Invalid 'include' command. It expects a filename.");
					}
					this.buffer.nwd(ch);
					return;
				}
			// Everything after that blank up to the line break, blanks included, becomes the name.
			// With CRLF endings the '\r' ends the name and the '\n' is skipped as whitespace in
			// state 0.
			case 9:
				if (ConfigParser.IsLineBreak(ch))
				{
					string fileName = this.buffer.ToString();
					this.buffer.t(0);
					this.IncludeFile(fileName);
					this.state = 0;
					return;
				}
				this.buffer.nwd(ch);
				return;
			case 10:
				if (ConfigParser.IsLineBreak(ch))
				{
					string dirName = this.buffer.ToString();
					this.buffer.t(0);
					this.IncludeDirectory(dirName);
					this.state = 0;
					return;
				}
				this.buffer.nwd(ch);
				return;
			case 11:
				if (ConfigParser.IsLineBreak(ch))
				{
					this.state = 0;
					return;
				}
				break;
			default:
				return;
			}
		}
		/// <summary>
		/// Characters from start up to, but not including, end are processed in order; a null array
		/// is ignored.
		/// </summary>
		public void WriteChars(char[] chars, int start, int end)
		{
			if (chars != null)
			{
				for (int i = start; i < end; i++)
				{
					this.ProcessChar(chars[i]);
				}
			}
		}
		private void BeginRecord(string name)
		{
			if (this.sink != null)
			{
				this.sink.SinkRecordName(name);
			}
		}
		private void EndRecord()
		{
			if (this.sink != null)
			{
				this.sink.ClearRecords();
			}
		}
		private void OnTag(string tag)
		{
			if (this.sink != null)
			{
				this.sink.SinkRecordText(tag);
				this.lastTag = tag;
			}
		}
		private void OnValue(string value)
		{
			if (this.sink != null)
			{
				this.sink.SinkRecordKey(value);
			}
		}
		/// <summary>
		/// When StringUtil2.Tk holds for V(), each include path is joined with the j() name, and
		/// the first candidate passing r() replaces the file. A file passing r() but not Z() is
		/// parsed by a child parser; the finally block returns this parser to top level even if the
		/// child throws.
		/// </summary>
		private void IncludeFile(string path)
		{
			LocalFile file = new LocalFile(path);
			string fileName = file.j();
			if (StringUtil2.Tk(file.V()) && this.includePaths != null)
			{
				for (int i = 0; i < this.includePaths.yC(); i++)
				{
					LocalFile candidate = new LocalFile(StringUtil2.V(this.includePaths.bf(i), fileName));
					if (candidate.r())
					{
						file = candidate;
						break;
					}
				}
			}
			if (file.r() && !file.Z())
			{
				try
				{
					this.CreateChild().ParseFileStream(file.i());
				}
				finally
				{
					this.state = 0;
				}
			}
		}
		/// <summary>
		/// Each entry from Vj() goes through IncludeFile, whose Z() check skips entries for which
		/// Z() holds.
		/// </summary>
		private void IncludeDirectory(string path)
		{
			LocalFile dir = new LocalFile(path);
			if (dir.r() && dir.Z())
			{
				string[] files = dir.Vj();
				if (files != null)
				{
					for (int i = 0; i < files.Length; i++)
					{
						this.IncludeFile(files[i]);
					}
				}
			}
		}
		/// <summary>
		/// The child starts with its own state, buffer and section counter but reports to the same
		/// sink and shares the same include-path list object.
		/// </summary>
		private ConfigParser CreateChild()
		{
			return new ConfigParser(this.sink)
			{
				includePaths = this.includePaths
			};
		}
		/// <summary>
		/// Every parse error surfaces as a plain Exception carrying the message.
		/// </summary>
		private static void Fail(string message)
		{
			throw new Exception(message);
		}
		private static bool IsWhitespace(char ch)
		{
			return ConfigParser.IsBlank(ch) || ConfigParser.IsLineBreak(ch);
		}
		private static bool IsBlank(char ch)
		{
			return ' ' == ch || '\t' == ch;
		}
		private static bool IsLineBreak(char ch)
		{
			return '\r' == ch || '\n' == ch;
		}
	}
}
