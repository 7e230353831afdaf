using System;
using System.IO;

namespace DataAccess
{
	// The events of an archive component (GzipStream's IGzipEventSink, Bzip2Compressor's ProgressReporter, CompressedStream's
	// ICompressEventSink), as 089's ArchiveProcessor raises them on its callbacks (GM, eT, ka): a file's data and progress
	// (LzwDecoder.Decode calls OnDataProgress), the question before a file whether to skip it, and a file's end.
	internal interface IArchiveEventSink
	{
		void OnDataProgress(byte[] data, string fileName, long bytesProcessed, int percent);

		void OnBeginFile(int index, bool[] skip);

		void OnEndFile(int index);
	}

	// GzipStream's listener (its constructor keeps an events object of this type)
	internal interface IGzipEventSink : IArchiveEventSink
	{
	}

	// CompressedStream's listener (JarOS.cs)
	internal interface ICompressEventSink : IArchiveEventSink
	{
	}

	// Bzip2Compressor's listener (RSSBridge.cs)
	internal interface ProgressReporter : IArchiveEventSink
	{
	}

	// The component a compressor hands the bytes it produces (090's IReadableBuffer.ReadBuffer, which its archive components
	// implement with the data event): GzipStream/CompressedStream's WriteBuffer, Bzip2Compressor's WriteData.
	internal interface CompressionOptions2
	{
		void WriteBuffer(byte[] buffer, int offset, int count);
	}

	// Bzip2Compressor's WriteData is its CompressionOptions2 (090's ArchiveCompressor.ReadBuffer, the same body)
	internal sealed partial class Bzip2Compressor
	{
		void CompressionOptions2.WriteBuffer(byte[] buffer, int offset, int count) { WriteData(buffer, offset, count); }
	}

	// The base of 088's archive components (GzipStream, Bzip2Compressor, JarOS's CompressedStream), held by no part: its readable
	// twin is 089's ArchiveProcessor, cut to what the three call. GzipStream and CompressedStream call it by readable
	// names, Bzip2Compressor by short ones; each short name below is the readable member its call stands for (same arguments
	// at the same step as in 089's ArchiveProcessor and 090's ArchiveCompressor).
	internal abstract class CompressorBase
	{
		// the platform's directory separator (089's directorySeparator); F is Bzip2Compressor's name
		internal static readonly char PathSeparator = Path.DirectorySeparatorChar;
		protected internal static char F { get { return PathSeparator; } }

		// the size of a copy buffer (089's bufferSize)
		internal static readonly int BufferSize = 4096;

		// 0 idle, 1 ready, 2 and 3 at work (089's state); hda
		protected internal int state;
		protected internal int hda { get { return state; } set { state = value; } }

		// set when the work is to stop (089's cancelled); hdc
		protected internal bool cancelled;
		protected internal bool hdc { get { return cancelled; } set { cancelled = value; } }

		// the archive file's name (089's archiveName); K
		protected internal string archivePath = "";
		protected internal string K { get { return archivePath; } set { archivePath = value; } }

		// the caller's archive stream, read instead of the file (089's archiveStream); hdf
		protected internal DataStream inputStream;
		protected internal DataStream hdf { get { return inputStream; } set { inputStream = value; } }

		// a stream the output is written to (089's outputStream)
		protected internal DataStream outputStream;

		// whether the caller's stream is closed with its reader (089's closeStreamAfterExtract, "CloseStreamAfterExtract"); x
		protected internal bool closeInputStream = true;
		protected internal bool x { get { return closeInputStream; } set { closeInputStream = value; } }

		// the name's charset (089's encodingName, "encoding")
		protected internal string charset = "";

		// the bytes done and the total that the percent is taken of (089's bytesProcessed and totalSize); hdn and L
		protected internal long bytesProcessed;
		protected internal long hdn { get { return bytesProcessed; } set { bytesProcessed = value; } }
		protected internal long archiveLength;
		protected internal long L { get { return archiveLength; } set { archiveLength = value; } }

		// the listener; hdi is Bzip2Compressor's, of its own type
		protected internal IArchiveEventSink eventSink;
		protected internal ProgressReporter hdi { get { return eventSink as ProgressReporter; } set { eventSink = value; } }

		// "writetoprogressevent": the data is told to the listener (089's streamEnabled)
		private bool writeToProgressEvent;

		// made for its owner (089's ArchiveProcessor(owner)); the owner is not kept, as 089's ConnectionBase keeps none
		protected CompressorBase(object owner)
		{
		}

		// 089's IsBusy; f
		internal bool IsBusy() { return state == 2 || state == 3; }
		internal bool f() { return IsBusy(); }

		// 089's Fail: the component's coded error; i
		internal void Fail(int code, string message) { throw new EdiException(code, message); }
		internal void i(int code, string message) { Fail(code, message); }

		// 089's RethrowError: an error of a run, as the component's error; a
		internal void HandleError(Exception error)
		{
			if (error is EdiException)
			{
				throw (EdiException)error;
			}
			throw new EdiException(error);
		}
		internal void a(Exception error) { HandleError(error); }

		// 089's GetWriteToProgressEvent/SetWriteToProgressEvent ("writetoprogressevent"); LV and p
		public bool GetWriteToProgressEvent() { return writeToProgressEvent; }
		public void SetWriteToProgressEvent(bool value) { writeToProgressEvent = value; }
		public bool LV() { return GetWriteToProgressEvent(); }
		public void p(bool value) { SetWriteToProgressEvent(value); }

		// 089's SetArchiveName; GzipStream and CompressedStream name it CloseStream (each closes its reader after it)
		public virtual void SetArchiveName(string value)
		{
			if (IsBusy())
			{
				Fail(125, "Component is busy.");
			}
			archivePath = value;
		}
		public virtual void CloseStream(string value) { SetArchiveName(value); }

		// 089's SetArchiveStream and SetOutputStream
		public virtual void SetInputStream(DataStream stream) { inputStream = stream; }
		public virtual void SetOutputStream(DataStream stream) { outputStream = stream; }

		// 089's ReleaseResources: the component's reader closed (GzipStream and CompressedStream override CloseReader,
		// Bzip2Compressor ReleaseWorker); each override is called by its own component
		protected internal virtual void CloseReader() { }
		protected internal virtual void ReleaseWorker() { CloseReader(); }

		// 089's ProcessProperty: a setting asked or set; GzipStream and CompressedStream override HandleOption,
		// Bzip2Compressor ProcessProperty, each ending with the base's
		protected internal virtual string ProcessProperty(SettingRequest request) { return HandleOption(request); }
		protected internal virtual string HandleOption(SettingRequest request)
		{
			if (request.a("encoding"))
			{
				if (request.S())
				{
					return charset;
				}
				charset = request.p();
			}
			else if (request.a("CloseStreamAfterExtract"))
			{
				if (request.S())
				{
					return closeInputStream.ToString();
				}
				closeInputStream = request.BoolValue();
			}
			return "";
		}

		// 089's ToNativeSeparators; NormalizeName and M are its other callers' names
		protected internal string NormalizePath(string path) { return path.Replace('/', PathSeparator); }
		protected internal string NormalizeName(string path) { return NormalizePath(path); }
		protected internal string M(string path) { return NormalizePath(path); }

		// 089's GetFileNamePart; Wa
		protected internal string GetFileName(string path)
		{
			int separator = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
			return separator == -1 ? path : path.Substring(separator + 1);
		}
		protected internal string Wa(string path) { return GetFileName(path); }

		// 089's GetDirectoryPart; q
		protected internal string q(string path)
		{
			int separator = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
			if (separator == 0)
			{
				return path.Substring(0, 1);
			}
			if (separator == -1)
			{
				return "";
			}
			return separator > 1 && path[separator - 1] == ':' ? path.Substring(0, separator + 1) : path.Substring(0, separator);
		}

		// 089's EnsureDirectory: the directories of a path made; J
		internal void J(string path)
		{
			string directory = q(path);
			if (directory.Length == 0 || Directory.Exists(directory))
			{
				return;
			}
			try
			{
				Directory.CreateDirectory(Path.GetFullPath(directory));
			}
			catch (Exception)
			{
				Fail(113, "Failed to create necessary directories.");
			}
		}

		// 089's ReportProgress: the data (its first count bytes) and the percent of the total told to the listener; l
		public void RaiseData(byte[] data, int count, string fileName, long position)
		{
			if (eventSink == null)
			{
				return;
			}
			int percent = archiveLength != 0L ? (int)(100L * position / archiveLength) : 0;
			if (data != null && count != 0 && count < data.Length)
			{
				byte[] part = new byte[count];
				Array.Copy(data, 0, part, 0, count);
				data = part;
			}
			eventSink.OnDataProgress(data, fileName, position, percent);
		}
		public void l(byte[] data, int count, string fileName, long position) { RaiseData(data, count, fileName, position); }

		// 089's RequestEntryDecision: the listener may set skip[0]; a
		public void RaiseBeginFile(int index, bool[] skip)
		{
			if (eventSink != null)
			{
				eventSink.OnBeginFile(index, skip);
			}
		}
		public void a(int index, bool[] skip) { RaiseBeginFile(index, skip); }

		// a file's end; o
		public void RaiseEndFile(int index)
		{
			if (eventSink != null)
			{
				eventSink.OnEndFile(index);
			}
		}
		public void o(int index) { RaiseEndFile(index); }

		// 089's JL(code), a step of work, called at the same steps (after each chunk, after a file's end): no timer runs here,
		// so the step tells the listener the progress so far, without data; rj
		internal void RaiseProgress(int code) { RaiseData(null, 0, archivePath, bytesProcessed); }
		internal void rj(int code) { RaiseProgress(code); }

		// 089's CopyEntryData: an entry's data read from input to its end and written to the file at path (appended when
		// asked) or to target, told to the listener as it goes when "writetoprogressevent" is on; false when nothing would
		// take it (no path and no data event), and the caller drains the entry. The fourth argument is the entry's time in
		// 089; the callers here pass other values (Bzip2Compressor now in seconds, GzipStream a length), so no file time is set
		// and a new file keeps the time it is written at. The input is left open: both callers read on after it. Z
		internal bool ExtractTo(string path, string entryName, DataStream input, long modifiedTime, int index, bool append, DataStream target)
		{
			if (path.Equals("") && !writeToProgressEvent)
			{
				return false;
			}
			DataStream output = target;
			if (!path.Equals("") && target == null)
			{
				if (!archivePath.Equals("") && Path.GetFullPath(path).Equals(Path.GetFullPath(archivePath)))
				{
					throw new IOException("Archive may not be overwritten when decompressing.");
				}
				output = new FileByteStream(path, append);
			}
			try
			{
				byte[] chunk = new byte[BufferSize];
				int read;
				while ((read = input.Read(chunk, 0, chunk.Length)) > 0 && !cancelled)
				{
					// a gzip reader counts the compressed bytes it has read, as 089's IPositionedStream gives its position, so the
					// percent runs against the archive's length; other inputs count the bytes copied
					bytesProcessed = input is GzipDecompressStream ? ((GzipDecompressStream)input).GetBytesRead() : bytesProcessed + read;
					if (writeToProgressEvent)
					{
						RaiseData(chunk, read, entryName, bytesProcessed);
					}
					else
					{
						RaiseData(null, 0, entryName, bytesProcessed);
					}
					if (output != null)
					{
						output.Write(chunk, 0, read);
					}
				}
			}
			catch (Exception error)
			{
				try
				{
					if (output != null && target == null)
					{
						output.Close();
					}
				}
				catch (Exception)
				{
				}
				HandleError(error);
			}
			if (output != null && target == null)
			{
				output.Close();
				if (cancelled)
				{
					try
					{
						File.Delete(path);
					}
					catch (Exception)
					{
					}
				}
			}
			return true;
		}
		internal bool Z(string path, string entryName, DataStream input, long modifiedTime, int index, bool append, DataStream target)
		{
			return ExtractTo(path, entryName, input, modifiedTime, index, append, target);
		}
	}
}
