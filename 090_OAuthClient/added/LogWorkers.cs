using System;
using System.IO;

namespace OAuthClient
{
	/// <summary>A custom log sink (LogChannel sink type 5): receives each entry with its level.</summary>
	internal interface ICustomLogSink
	{
		void Log(int level, string message);
	}

	/// <summary>The log worker of sink type 2: writes the entries to the standard output.</summary>
	internal sealed class ConsoleLogWorker : LogWorker
	{
		public ConsoleLogWorker(string location, string target, ItemList2 items) : base(location, target, items)
		{
		}

		protected internal override void Open()
		{
		}

		protected internal override void WriteEntry(int level, string message, bool last)
		{
			Console.Out.WriteLine(message);
			if (last)
			{
				Console.Out.Flush();
			}
		}

		protected internal override void Close()
		{
			Console.Out.Flush();
		}
	}

	/// <summary>The log worker of sink type 5: hands the entries to the custom sink, if one is set.</summary>
	internal sealed class CustomLogWorker : LogWorker
	{
		private readonly ICustomLogSink sink;

		public CustomLogWorker(string location, string target, ItemList2 items, ICustomLogSink sink) : base(location, target, items)
		{
			this.sink = sink;
		}

		protected internal override void Open()
		{
		}

		protected internal override void WriteEntry(int level, string message, bool last)
		{
			if (this.sink != null)
			{
				this.sink.Log(level, message);
			}
		}

		protected internal override void Close()
		{
		}
	}

	/// <summary>
	/// The log worker of the file sinks: appends the entries to the target file (under the location
	/// folder when the target is relative). When a size limit is set and the file reaches it, the file
	/// is renamed to target.1 (older ones shift to .2, .3 ... up to the number of backups kept) and a
	/// new file is started.
	/// </summary>
	internal sealed class FileLogWorker : LogWorker
	{
		private readonly long sizeLimit;
		private readonly int maxFiles;
		private StreamWriter writer;

		public FileLogWorker(string location, string target, long sizeLimit, int maxFiles, ItemList2 items) : base(location, target, items)
		{
			this.sizeLimit = sizeLimit;
			this.maxFiles = maxFiles;
			this.path = string.IsNullOrEmpty(location) || Path.IsPathRooted(target) ? target : Path.Combine(location, target);
		}

		private readonly string path;

		protected internal override void Open()
		{
			lock (LogWorker.syncRoot)
			{
				this.writer = new StreamWriter(new FileStream(this.path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
			}
		}

		protected internal override void WriteEntry(int level, string message, bool last)
		{
			this.writer.WriteLine(message);
			if (last)
			{
				this.writer.Flush();
			}
			if (this.sizeLimit > 0L && this.writer.BaseStream.Length >= this.sizeLimit)
			{
				this.writer.Flush();
				this.Roll();
			}
		}

		private void Roll()
		{
			lock (LogWorker.syncRoot)
			{
				this.writer.Dispose();
				if (this.maxFiles > 0)
				{
					string oldest = this.path + "." + this.maxFiles;
					if (File.Exists(oldest))
					{
						File.Delete(oldest);
					}
					for (int i = this.maxFiles - 1; i >= 1; i--)
					{
						if (File.Exists(this.path + "." + i))
						{
							File.Move(this.path + "." + i, this.path + "." + (i + 1));
						}
					}
					File.Move(this.path, this.path + ".1");
				}
				else
				{
					File.Delete(this.path);
				}
				this.writer = new StreamWriter(new FileStream(this.path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite));
			}
		}

		protected internal override void Close()
		{
			if (this.writer != null)
			{
				this.writer.Dispose();
				this.writer = null;
			}
		}
	}
}
