/*
 * Sink that appends entries as lines to the Target file through a UTF-8 StreamWriter, rotating by
 * size. All file work runs under the shared sink lock. RotateIfNeeded calls Close and Open while
 * already holding that lock, which the reentrant Monitor allows. fileLength is re-read from
 * ContentInspector after each flush and pendingBytes counts what has been written since, so their
 * sum is what gets checked against sizeLimit.
 */
using System.IO;
using System.Text;

namespace DataAccess
{
	internal sealed class FileSink : BackgroundSink
	{
		public FileSink(string name, string target, long sizeLimit, int fileCount, ObjectList queue) : base(name, target, queue)
		{
			this.sizeLimit = sizeLimit;
			// A file count of 1 is raised to 2.
			this.fileCount = ((fileCount == 1) ? 2 : fileCount);
			this.fileLength = 0L;
			this.pendingBytes = 0L;
		}

		protected internal override void Open()
		{
			lock (BackgroundSink.SyncRoot)
			{
				if (this.writer == null)
				{
					this.writer = new StreamWriter(new FileStream(this.Target, FileMode.Append), Encoding.UTF8);
					this.fileLength = new ContentInspector(this.Target).XtK();
					this.pendingBytes = 0L;
				}
			}
		}

		protected internal override void WriteEntry(int sequence, string text, bool last)
		{
			lock (BackgroundSink.SyncRoot)
			{
				if (this.writer != null && text != null)
				{
					// Rotation is checked before writing, so the line that crosses the limit stays
					// in the current file and the next write rotates.
					this.RotateIfNeeded();
					this.writer.WriteLine(text);
					this.pendingBytes += (long)StringUtil.sM(text).Length;
					// Flushes at the end of each batch, or once more than 512000 pending bytes
					// have built up.
					if (last || this.pendingBytes > 512000L)
					{
						this.writer.Flush();
						this.pendingBytes = 0L;
						this.fileLength = new ContentInspector(this.Target).XtK();
					}
				}
			}
		}

		protected internal override void Close()
		{
			lock (BackgroundSink.SyncRoot)
			{
				if (this.writer != null)
				{
					this.writer.Close();
				}
				this.fileLength = new ContentInspector(this.Target).XtK();
				this.pendingBytes = 0L;
				this.writer = null;
			}
		}

		internal void RotateIfNeeded()
		{
			// A size limit of zero or less turns rotation off.
			if (this.sizeLimit <= 0L)
			{
				return;
			}
			if (this.pendingBytes + this.fileLength >= this.sizeLimit)
			{
				if (this.fileCount > 0)
				{
					this.DeleteOldFiles();
				}
				this.Close();
				StringUtil.n(this.Target);
				this.Open();
			}
		}

		private void DeleteOldFiles()
		{
			string directory = StringUtil.HU(this.Target);
			string[] files = null;
			System.DateTime[] accessTimes = null;
			int count = 0;
			files = StringUtil.C(directory, this.GetBackupPattern());
			if (files != null)
			{
				count = files.Length;
				if (count >= this.fileCount)
				{
					accessTimes = new System.DateTime[count];
					int i;
					for (int j = 0; j < count; j++)
					{
						accessTimes[j] = System.IO.File.GetLastAccessTime(files[j]);
					}
					// Insertion sort by last access time, oldest first, moving each file name
					// along with its time.
					for (int k = 1; k < count; k++)
					{
						for (int m = k; m > 0; m--)
						{
							if (accessTimes[m].CompareTo(accessTimes[m - 1]) >= 0)
							{
								break;
							}
							System.DateTime time = accessTimes[m];
							accessTimes[m] = accessTimes[m - 1];
							accessTimes[m - 1] = time;
							string file = files[m];
							files[m] = files[m - 1];
							files[m - 1] = file;
						}
					}
					// Deletes count - fileCount + 1 of the oldest files: with fileCount 3 and 5
					// matches, indices 0 to 2 are deleted and two remain.
					for (i = 0; i <= count - this.fileCount; i++)
					{
						StringUtil.Hn(files[i]);
					}
				}
			}
		}

		private string GetBackupPattern()
		{
			if (this.backupPattern == null)
			{
				string fileName = StringUtil.a(this.Target);
				TextBuffer buffer = new TextBuffer();
				for (int i = 0; i < fileName.Length; i++)
				{
					// Each dot becomes "*.", so a file name app.log gives the pattern app*.log.
					if ('.' == fileName[i])
					{
						buffer.Append("*.");
					}
					else
					{
						buffer.Append(fileName[i]);
					}
				}
				this.backupPattern = buffer.ToString();
			}
			return this.backupPattern;
		}

		private long sizeLimit;

		private int fileCount;

		private long fileLength;

		private long pendingBytes;

		private string backupPattern;

		private System.IO.TextWriter writer;
	}
}
