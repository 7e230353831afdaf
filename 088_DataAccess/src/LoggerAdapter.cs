/*
 * Adapts a LogHandle to the ILogger interface it implements. Level and module-filter checks,
 * message formatting with a module prefix and connection id, hex dumps of byte ranges and
 * exception reports all end in LogHandle.Emit. MaxLevel is copied from the handle once, at
 * construction. The logging bodies catch and discard exceptions, so formatting or output failures
 * are silently dropped. Detach releases the shared logger and turns the adapter off.
 */
using System;
using System.Text;

namespace DataAccess
{
	internal class LoggerAdapter : EvdeFen.Sql.ILogger
	{
		public LoggerAdapter(LogHandle handle, string connectionId)
		{
			// With a null handle, Handle stays null and MaxLevel stays 0, so IsEnabled is always
			// false.
			if (handle != null)
			{
				this.Handle = handle;
				this.MaxLevel = handle.GetLevel();
			}
			this.connectionId = connectionId;
		}

		public virtual void SetWriter(WriteLogProxy writer)
		{
			if (this.Handle != null)
			{
				this.Handle.SetWriter(writer);
			}
		}

		public virtual void WriteEvent(IProgressListener listener)
		{
			if (this.Handle != null)
			{
				this.Handle.WriteEvent(listener);
			}
		}

		public virtual void SetFilters(string filters)
		{
			// Filters is split from the text by StringUtil.CX on ';', and the raw string also goes
			// to the shared logger.
			this.Filters = StringUtil.CX(filters, true, ';');
			if (this.Handle != null)
			{
				this.Handle.WriteLine(filters);
			}
		}

		public virtual void Report(string prefix)
		{
			if (this.Handle != null)
			{
				this.Handle.Report(prefix);
			}
		}

		public virtual void WriteText(string fileName)
		{
			if (this.Handle != null)
			{
				this.Handle.WriteMessage(fileName);
			}
		}

		public virtual bool IsEnabled(int level, EvdeFen.Sql.ILogModule module)
		{
			if (level > this.MaxLevel)
			{
				return false;
			}
			if (this.Handle == null)
			{
				return false;
			}
			// A module is rejected only when filters exist and StringUtil.Im does not accept its
			// name; with no module or no filters the message passes.
			if (this.Filters != null && this.Filters.Length != 0 && module != null && !StringUtil.Im(this.Filters, module.Name()))
			{
				return false;
			}
			return true;
		}

		public virtual void Log(int level, EvdeFen.Sql.ILogModule module, string message, params object[] args)
		{
			if (!this.IsEnabled(level, module))
			{
				return;
			}
			try
			{
				bool hasModule = module != null;
				bool hasArgs = args != null && args.Length != 0;
				// "NO_ID" means no connection id; a null connectionId makes Equals throw, and the
				// catch then drops the message.
				bool hasId = !this.connectionId.Equals("NO_ID");
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				if (hasModule)
				{
					// The module must be a LogEntry2; any other type makes the cast throw, and the
					// catch drops the message.
					LogEntry2 entry = (LogEntry2)module;
					// The connection id becomes the channel only when the entry has none of its
					// own.
					if (entry.GetChannel() == null & hasId)
					{
						entry.WithChannel(this.connectionId).Build(builder);
					}
					else
					{
						entry.Build(builder);
					}
				}
				if (hasArgs)
				{
					builder.Append(StringUtil.Ct(message, true, args));
				}
				else
				{
					builder.Append(message);
				}
				this.Handle.Emit(level, builder.ToString());
			}
			catch (System.Exception)
			{
			}
		}

		public virtual void Log(int level, EvdeFen.Sql.ILogModule module, byte[] data, int offset, int end)
		{
			if (!this.IsEnabled(level, module))
			{
				return;
			}
			try
			{
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				builder.Append("\r\n");
				bool first = true;
				for (int index = offset; index < end;)
				{
					// Each outer pass dumps at most 4096 bytes as one message: two hex digits and
					// a space per byte, with a line break after every 16. 10000 bytes give three
					// messages of 4096, 4096 and 1808 bytes.
					for (int column = 1; index < end && column <= 4096; index++, column++)
					{
						byte value = data[index];
						builder.Append(LoggerAdapter.HexDigits[((int)value >> 4) & 15]);
						builder.Append(LoggerAdapter.HexDigits[(int)value & 15]);
						builder.Append(" ");
						if (column % 16 == 0)
						{
							builder.Append("\r\n");
						}
					}
					this.Log(level, module, builder.ToString(), new object[0]);
					builder.Length = 0;
					builder.Append("\r\n");
					// After the first chunk, " (Continued)" is appended to the module payload, so
					// later chunks carry that mark.
					if (first && module != null)
					{
						LogEntry2 entry = (LogEntry2)module;
						entry.WithPayload(entry.GetPayload() + " (Continued)");
					}
					first = false;
				}
			}
			catch (System.Exception)
			{
			}
		}

		public virtual void Log(int level, EvdeFen.Sql.ILogModule module, System.Exception error)
		{
			// Level 0 skips this check, but the message overload applies IsEnabled again.
			if (level != 0 && !this.IsEnabled(level, module))
			{
				return;
			}
			if (error == null)
			{
				return;
			}
			try
			{
				string typeName = error.GetType().FullName;
				this.Log(level, module, StringUtil.sw(error) + "\r\n" + typeName + "\r\n" + this.BuildStackTrace(error), new object[0]);
			}
			catch (System.Exception)
			{
			}
		}

		public virtual void Detach()
		{
			if (this.Handle != null)
			{
				LogHandle.Release(this.Handle.GetKey());
				this.Handle = null;
			}
			this.Filters = null;
			this.MaxLevel = 0;
		}

		protected internal string BuildStackTrace(System.Exception error)
		{
			TextBuffer buffer = new TextBuffer();
			for (; error != null; error = error.InnerException)
			{
				// Each inner exception's trace is inserted at the front, so the innermost comes
				// first: outer A with inner B yields B's trace, a line break, then A's.
				buffer.Insert(0, (buffer.GetLength() == 0) ? error.StackTrace : (error.StackTrace + "\r\n"));
			}
			return buffer.ToString();
		}

		/// <summary>
		/// This overload and the obsolete ones after it have empty bodies and log nothing.
		/// </summary>
		[System.Obsolete]
		public virtual void Log(int level, string module, string message)
		{
		}

		[System.Obsolete]
		public virtual void Log(int level, string module, string message, string category, string source)
		{
		}

		[System.Obsolete]
		public virtual void Log(int level, string module, byte[] data)
		{
		}

		[System.Obsolete]
		public virtual void Log(int level, string module, byte[] data, string category, string source)
		{
		}

		[System.Obsolete]
		public virtual void Log(int level, string module, byte[] data, int offset, int end)
		{
		}

		[System.Obsolete]
		public virtual void Log(int level, string module, byte[] data, int offset, int end, string category, string source)
		{
		}

		[System.Obsolete]
		public virtual void Log(int level, string module, string message, string[] args, string category, string source)
		{
		}

		[System.Obsolete]
		public virtual void Log(int level, string module, string message, string[] args)
		{
		}

		[System.Obsolete]
		public virtual void LogException(int level, string module, System.Exception error)
		{
		}

		protected internal LogHandle Handle;

		protected internal static char[] HexDigits = new char[]
		{
			'0',
			'1',
			'2',
			'3',
			'4',
			'5',
			'6',
			'7',
			'8',
			'9',
			'A',
			'B',
			'C',
			'D',
			'E',
			'F'
		};

		protected internal string[] Filters;

		protected internal int MaxLevel;

		private readonly string connectionId;
	}
}
