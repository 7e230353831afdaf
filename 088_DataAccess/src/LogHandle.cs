/*
 * Gives callers a handle to a FileLogger shared per target, plus a level limit for what they emit.
 * A static registry holds each FileLogger under the upper-cased resolved path, and all registry
 * work locks on it. Acquire counts a reference with Indent. Release drops one with Unindent and,
 * at zero, calls FlushWorker and JoinWorker and removes the entry, so each Acquire needs a
 * matching Release with the same key. The setter methods forward to the logger, so on a registered
 * target they affect every handle sharing it.
 */
namespace DataAccess
{
	internal class LogHandle
	{
		private LogHandle(FileLogger logger, int level)
		{
			this.logger = logger;
			this.level = level;
		}

		public void WriteMessage(string fileName)
		{
			this.logger.SetLogFileName(fileName);
		}

		public void WriteEvent(IProgressListener listener)
		{
			this.logger.SetEventListener(listener);
		}

		public void SetWriter(WriteLogProxy writer)
		{
			this.logger.SetFormatter(writer);
		}

		public string GetKey()
		{
			return this.logger.GetLoggerName();
		}

		public int GetLevel()
		{
			return this.level;
		}

		public void Report(string prefix)
		{
			this.logger.SetMessagePrefix(prefix);
		}

		public void WriteLine(string filter)
		{
			this.logger.SetCategoryFilter(filter);
		}

		public static LogHandle Acquire(string target, int level, string sizeLimit, int fileCount)
		{
			lock (LogHandle.Loggers)
			{
				FileLogger logger = null;
				int kind = LogHandle.ParseSinkKind(target);
				string path = LogHandle.ResolvePath(target, kind);
				// An empty or null path leaves logger null; the returned handle's Emit calls then
				// write nothing.
				if (path != null && path.Length > 0)
				{
					// Upper-casing makes targets that differ only in letter case share one logger.
					string key = path.ToUpper();
					if (LogHandle.Loggers.ContainsKey(key))
					{
						logger = (FileLogger)LogHandle.Loggers.T(key);
						logger.Indent();
					}
					else
					{
						logger = new FileLogger(key, path, kind);
						logger.SetFileSizeLimit(StringUtil.J(sizeLimit));
						logger.SetFileCount(fileCount);
						logger.Indent();
						LogHandle.Loggers.Y(key, logger);
					}
				}
				return new LogHandle(logger, level);
			}
		}

		private static string ResolvePath(string target, int kind)
		{
			string path = target;
			// Only file targets (kind 1) are resolved through ContentInspector; other kinds keep
			// their prefixed text as the path.
			if (path != null && kind == 1)
			{
				ContentInspector file = new ContentInspector(path);
				path = file.Xtu();
			}
			return path;
		}

		/// <summary>
		/// Returns a level-0 handle without counting a reference; when no logger is registered, it
		/// builds one that is not added to the registry.
		/// </summary>
		public static LogHandle Peek(string target)
		{
			lock (LogHandle.Loggers)
			{
				FileLogger logger = null;
				int kind = LogHandle.ParseSinkKind(target);
				string path = LogHandle.ResolvePath(target, kind);
				if (path != null && path.Length > 0)
				{
					string key = path.ToUpper();
					if (LogHandle.Loggers.ContainsKey(key))
					{
						logger = (FileLogger)LogHandle.Loggers.T(key);
					}
					else
					{
						logger = new FileLogger(key, path, kind);
					}
				}
				return new LogHandle(logger, 0);
			}
		}

		public static void Release(string key)
		{
			lock (LogHandle.Loggers)
			{
				// key must be the registry key; LoggerAdapter.Detach passes the handle's GetKey.
				if (!StringUtil.IsNullOrEmpty(key))
				{
					if (LogHandle.Loggers.ContainsKey(key))
					{
						FileLogger logger = (FileLogger)LogHandle.Loggers.T(key);
						int references = logger.Unindent();
						if (logger != null && references == 0)
						{
							logger.FlushWorker();
							logger.JoinWorker();
							if (LogHandle.Loggers.ContainsKey(key))
							{
								LogHandle.Loggers.Remove(key);
							}
						}
					}
				}
			}
		}

		public void Emit(int level, string message)
		{
			this.EmitEntry(level, message, (string[])null, true);
		}

		public void EmitWithArgs(int level, string message, string[] args, string category, string source)
		{
			this.EmitFiltered(level, message, args, category, source, true);
		}

		public void EmitArray(int level, string message, string[] args)
		{
			this.EmitEntry(level, message, args, true);
		}

		public void EmitFiltered(int level, string message, string[] args, string category, string source, bool flush)
		{
			if (this.logger == null || !this.logger.IsCategoryEnabled(category))
			{
				return;
			}
			// Level -1 always passes; otherwise a message goes through only at or below this
			// handle's level, so with level 3 a level-2 message is written and a level-4 one is
			// dropped.
			if (level != -1 && level > this.level)
			{
				return;
			}
			this.logger.LogFormatted(level, message, args, category, source, flush);
		}

		public void EmitEntry(int level, string message, string[] args, bool flush)
		{
			// Messages are also dropped silently when there is no logger, it is disabled, or the
			// message is null.
			if (this.logger == null || !this.logger.IsEnabled() || message == null)
			{
				return;
			}
			if (level != -1 && level > this.level)
			{
				return;
			}
			this.logger.LogEntry(level, message, args, flush);
		}

		public static int ParseSinkKind(string target)
		{
			// Prefixes are checked in this order, and anything else is treated as a file path (1).
			if (StringUtil.CS(target, "SINKEVENT://", true))
			{
				return 3;
			}
			if (StringUtil.CS(target, "STDOUT://", true))
			{
				return 2;
			}
			if (StringUtil.CS(target, "CUSTOM://", true))
			{
				return 5;
			}
			return 1;
		}

		private FileLogger logger;

		private int level;

		private static ColumnIndex Loggers = new ColumnIndex();
	}
}
