// What src/ArchiveCompressor.cs (a BZip2 file's streams extracted one per call, 089's ArchiveExtractor) calls and no part of
// 090 holds: its base ArchiveProcessor (089's ArchiveProcessor, only the members ArchiveCompressor calls), its reader ArchiveInputReader (089's
// ArchiveInputReader, BZip2 over BouncyCastle's CBZip2InputStream as 089's), its listener IExtractionCallbacks and the file helpers.
using System;
using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;

namespace OAuthClient
{
	// 089's ExtractionCallbacksProvider (ICommandBase): the archive events are IFlagStore's (eT SetFlags, ka GetFlag,
	// rY SetNamedFlags, en SetFlagList, GM StoreFlagBlock)
	internal interface IExtractionCallbacks : IFlagStore { }

	internal abstract class ArchiveProcessor
	{
		// 089's ArchiveProcessor.callbacks
		internal IExtractionCallbacks gny;
		// 089's ArchiveProcessor.state: 2 and 3 busy
		internal int q;
		// 089's ArchiveProcessor.cancelled
		internal bool h;
		// 089's ArchiveProcessor.directorySeparator
		internal static char n = Path.DirectorySeparatorChar;
		// 089's ArchiveProcessor.archiveStream
		internal DataStream gnw;
		// 089's ArchiveProcessor.closeStreamAfterExtract
		internal bool gnt = true;
		// 089's ArchiveProcessor.archiveName
		internal string C = "";
		// 089's ArchiveProcessor.bytesProcessed
		internal long I;
		// 089's ArchiveProcessor.totalSize
		internal long goc;
		private bool deleteOnAbort = true, writeToFile = true, preserveModifiedTime = true, overwriteReadOnly, streamEnabled;

		// 089's ArchiveProcessor(owner)
		protected ArchiveProcessor(object owner) { }

		// 089's ArchiveProcessor.ReleaseResources
		protected internal abstract void CloseWriter();

		// 089's ConnectionBase.JL, a step of work: no timer runs here, so nothing to do
		internal virtual void Ts(int code) { }

		// 089's ArchiveProcessor.IsBusy
		internal bool u() { return q == 2 || q == 3; }

		// 089's ArchiveProcessor.Fail
		internal void M(int code, string message) { throw new CryptoException(code, message); }

		// 089's ArchiveProcessor.RethrowError
		internal void F(Exception error) { if (error is CryptoException) throw (CryptoException)error; throw new CryptoException(error); }

		// 089's ArchiveProcessor.IsStreamEnabled / SetStreamEnabled
		public bool sj() { return streamEnabled; }
		public void S(bool value) { if (u()) M(125, "Component is busy."); streamEnabled = value; }

		// 089's ArchiveProcessor.SetArchiveName / SetArchiveStream
		public virtual void SetArchiveFile(string file) { if (u()) M(125, "Component is busy."); C = file; }
		public virtual void SetArchiveStream(DataStream stream) { gnw = stream; }

		// 089's ArchiveProcessor.ProcessProperty: the settings that the extraction reads
		protected internal virtual string HandleProperty(SettingReader setting)
		{
			if (setting.a("overwritereadonlyfiles")) { if (setting.P()) return overwriteReadOnly.ToString(); overwriteReadOnly = setting.l(); }
			else if (setting.a("DeleteOnAbort")) { if (setting.P()) return deleteOnAbort.ToString(); deleteOnAbort = setting.l(); }
			else if (setting.a("CloseStreamAfterExtract")) { if (setting.P()) return gnt.ToString(); gnt = setting.l(); }
			else if (setting.a("WriteToFile")) { if (setting.P()) return writeToFile.ToString(); writeToFile = setting.l(); }
			else if (setting.a("PreserveModifiedTime")) { if (setting.P()) return preserveModifiedTime.ToString(); preserveModifiedTime = setting.l(); }
			return "";
		}

		// 089's ArchiveProcessor.ToNativeSeparators
		protected internal string o(string path) { return path.Replace('/', n); }

		// 089's ArchiveProcessor.GetDirectoryPart: "/a" gives "/", "C:\a" gives "C:\"
		protected internal string LD(string path)
		{
			int separator = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
			if (separator == -1) return "";
			return path.Substring(0, separator == 0 || (separator > 1 && path[separator - 1] == ':') ? separator + 1 : separator);
		}

		// 089's ArchiveProcessor.GetFileNamePart
		protected internal string Lr(string path) { return path.Substring(Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/')) + 1); }

		// 089's ArchiveProcessor.EnsureDirectory
		internal void Y(string path)
		{
			string directory = LD(path);
			if (directory.Length == 0 || Directory.Exists(directory)) return;
			try { Directory.CreateDirectory(Path.GetFullPath(directory)); }
			catch (Exception) { M(113, "Failed to create necessary directories."); }
		}

		// 089's ArchiveProcessor.ReportProgress: the percent of totalSize, the data cut to its length
		public void c(byte[] data, int length, string entryName, long position)
		{
			int percent = goc != 0L ? (int)(100L * position / goc) : 0;
			if (length != 0 && length < data.Length) data = data.AsSpan(0, length).ToArray();
			gny?.StoreFlagBlock(data, entryName, position, percent);
		}

		// 089's ArchiveProcessor.RequestEntryDecision / NotifyEntryStarted
		public void P(int index, bool[] skip) { gny?.SetFlags(index, skip); }
		public void x(int index) { gny?.GetFlag(index); }

		// 089's ArchiveProcessor.ReportError (ConfirmError): the listener may let it pass
		private void ReportError(string message, int code, int index, string fileName)
		{
			bool[] proceed = new bool[1];
			gny?.SetNamedFlags(message, code, index, fileName, proceed);
			if (!proceed[0]) throw new CryptoException(code, message);
		}

		// 089's ArchiveProcessor.PrepareOutputFile: an existing file is overwritten or renamed as the listener says
		private bool PrepareOutputFile(string[] names, int index, bool append)
		{
			string original = names[0];
			bool proceed = true;
			if (File.Exists(names[0]))
			{
				bool[] overwrite = new bool[] { true };
				gny?.SetFlagList(names, overwrite);
				proceed = !original.Equals(names[0]) || overwrite[0];
			}
			if (proceed && File.Exists(names[0]) && (File.GetAttributes(names[0]) & FileAttributes.ReadOnly) != 0)
			{
				if (overwriteReadOnly)
				{
					File.SetAttributes(names[0], File.GetAttributes(names[0]) & ~FileAttributes.ReadOnly);
					File.Delete(names[0]);
				}
				else
				{
					proceed = false;
					ReportError("File " + names[0] + " exists and is readonly.", 112, index, names[0]);
				}
			}
			if (proceed && !append)
			{
				try { new FileStream(names[0], FileMode.Create, FileAccess.Write).Dispose(); }
				catch (IOException error) { ReportError("Unable to write file: " + CryptoException.H(error), 112, index, names[0]); return false; }
			}
			return proceed;
		}

		// 089's ArchiveProcessor.CopyEntryData: an entry's bytes to a file (or target) and the progress events; false when
		// nothing is to be written
		internal bool S(string path, string entryName, DataStream input, long modifiedTime, int index, bool append, DataStream target)
		{
			if (path.Equals("") && !streamEnabled) return false;
			Stream file = null;
			bool toFile = !path.Equals("") && writeToFile && target == null;
			if (toFile)
			{
				if (!C.Equals("") && Path.GetFullPath(path).Equals(Path.GetFullPath(C))) throw new IOException("Archive may not be overwritten when decompressing.");
				string[] names = new string[] { path };
				if (!PrepareOutputFile(names, index, append)) return false;
				path = names[0];
				file = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
			}
			try
			{
				byte[] chunk = new byte[4096];
				for (int read; (read = input.ReadBlock(chunk, 0, chunk.Length)) > 0;)
				{
					// after a cancel the input is still read to its end, but nothing is told or written
					if (h) continue;
					I += read;
					c(streamEnabled ? chunk : null, streamEnabled ? read : 0, entryName, I);
					file?.Write(chunk, 0, read);
					target?.AppendBytes(chunk, 0, read);
					Ts(0);
				}
				if (goc == 0L) gny?.StoreFlagBlock(ConfigBase.Q, entryName, 0, 100);
				// the archive reader stays open for its next entry
				if (!(input is ArchiveInputReader)) input.Close();
			}
			catch (Exception error)
			{
				try { file?.Dispose(); } catch (Exception) { }
				F(error);
			}
			if (toFile)
			{
				file.Dispose();
				if (h && deleteOnAbort)
				{
					try { File.Delete(path); } catch (Exception) { }
				}
				else if (preserveModifiedTime)
				{
					try { File.SetLastWriteTimeUtc(path, DateTimeOffset.FromUnixTimeMilliseconds(modifiedTime).UtcDateTime); }
					catch (Exception) { ReportError("Unable to set file date.", 128, index, path); }
				}
			}
			return true;
		}
	}

	// 089's ArchiveInputReader: the BZip2 streams of a file, each read as one entry
	internal sealed class ArchiveInputReader : DataStream
	{
		private readonly DataStream input;
		private Stream bzip2;
		private long inputLength;
		private bool closeInput = true, streamDone;

		// 089's ArchiveInputReader(ByteSink), (ByteSink, length)
		public ArchiveInputReader(DataStream input) { this.input = input; }
		public ArchiveInputReader(DataStream input, long length) : this(input) { inputLength = length; }

		// 089's ArchiveInputReader.A: the length given at making, 0 for a caller's stream
		public long P() { return inputLength; }

		// 089's ArchiveInputReader.C: whether An closes the input
		public void D(bool value) { closeInput = value; }

		// 089's ArchiveInputReader.W / N(): opens the BZip2 stream (reads its "BZh" header), once
		public void o() { if (bzip2 == null) bzip2 = new CBZip2InputStream(new InputAdapter(input)); }

		// 089's ArchiveInputReader.y: whether a stream is there to read, the current one, else the next one
		public bool V()
		{
			if (streamDone) { streamDone = false; bzip2 = null; }
			if (bzip2 == null)
			{
				try { o(); }
				catch (Exception) { bzip2 = null; return false; }
			}
			return true;
		}

		// 089's ArchiveInputReader.N(bool): false makes the entry this one stream
		public void t(bool value) { streamDone = !value; }

		// 089's ArchiveInputReader.hV: closes the reader, and the input unless D(false)
		public override void An() { if (closeInput) Close(); else bzip2?.Dispose(); }

		public override void Close() { bzip2?.Dispose(); input.Close(); }

		public override int ReadNextByte() { o(); return bzip2.ReadByte(); }

		public override int ReadBuffer(byte[] data) { return ReadBlock(data, 0, data.Length); }

		public override int ReadBlock(byte[] data, int offset, int count) { o(); return Math.Max(0, bzip2.Read(data, offset, count)); }

		public override void WriteAll(byte[] data) { throw new NotSupportedException(); }

		public override void AppendBytes(byte[] data, int offset, int count) { throw new NotSupportedException(); }

		// the input as a .NET stream for CBZip2InputStream, left open when that one is disposed
		private sealed class InputAdapter : ReadOnlyStream
		{
			private readonly DataStream input;
			public InputAdapter(DataStream input) { this.input = input; }
			public override int ReadByte() { return input.ReadNextByte(); }
			public override int Read(byte[] buffer, int offset, int count) { return Math.Max(0, input.ReadBlock(buffer, offset, count)); }
		}
	}

	// 089's FileInputStream (088's FileReadStream2): a file opened for reading is FileReaderStream

	// 089's SchemaPath: a file by its path
	internal sealed partial class FileInfoPath
	{
		private readonly string path;

		public FileInfoPath(string path) { this.path = path; }

		// 089's SchemaPath.m: the file's length
		public long k() { return new FileInfo(path).Length; }
	}

	internal static partial class DXm
	{
		// 089's DateTimeTicks.X: local ticks as milliseconds since 1970
		public static long H(long ticks) { return (long)(new DateTime(ticks, DateTimeKind.Local).ToUniversalTime() - DateTime.UnixEpoch).TotalMilliseconds; }
	}

	// A .NET stream that is only read (InputAdapter here, ChunkReader's input): what it cannot do refused
	internal abstract class ReadOnlyStream : Stream
	{
		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
	}
}
