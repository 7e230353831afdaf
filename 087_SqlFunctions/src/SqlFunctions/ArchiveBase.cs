// What src/ArchiveExtractor.cs (the abstract extractor of the archive components; nothing in 087 derives from it) calls
// and no part of 087 holds: its base ArchiveBase, like 089's ArchiveProcessor (over which 089's twin ArchiveExtractor2
// builds; 090 holds a short form of it as sru), its item ArchiveItem (089's TarEntry) and the helpers.
// ArchiveExtractor makes the same calls as ArchiveExtractor2 at the same places, which gives the names: Extract is
// SetArchiveName, SetRecursive SetOverwriteAll, SetPreservePaths SetStreamEnabled, SetArchiveFile SetEncodingName,
// OnBeforeItem/OnItemComplete RequestEntryDecision/NotifyEntryStarted, Initialize PrepareExtraction, ResetState Dispose.
global using WildcardMatcher = SqlFunctions.GlobMatcher;

using System;
using System.IO;

namespace SqlFunctions
{
	internal abstract class ArchiveBase
	{
		// 089's ArchiveProcessor.state: 0 idle, 1 ready, 2 and 3 busy
		protected internal int State;
		// 089's ArchiveProcessor.cancelled
		protected internal bool Cancelled;
		// 089's ArchiveProcessor.directorySeparator
		protected internal static char PathSeparator = Path.DirectorySeparatorChar;
		// 089's ArchiveProcessor.archiveName
		protected internal string ArchiveFile = "";
		// 089's ArchiveProcessor.overwriteByDefault
		protected internal bool OverwriteFiles = true;
		// 089's ArchiveProcessor.writeToFile
		protected internal bool WriteToDisk = true;
		// 089's ArchiveProcessor.preserveModifiedTime
		protected internal bool PreserveTimestamps = true;
		// 089's ArchiveProcessor.checkFileLocks
		protected internal bool UseSystemFileStream;
		// 089's ArchiveProcessor.bytesProcessed / totalSize
		protected internal long ProcessedBytes, TotalBytes;
		private bool overwriteAll, streamEnabled, deleteOnAbort = true, overwriteReadOnly, disposed, guiAvailable;
		private string encoding = "";

		// 089's ArchiveProcessor(owner), with ConnectionBase's GuiAvailable (a synchronization context is there)
		protected ArchiveBase(object owner) { guiAvailable = System.Threading.SynchronizationContext.Current != null; }

		// 089's ArchiveProcessor.IsCaseSensitive at its default: paths are case-sensitive where '/' is the separator
		protected internal static bool CaseSensitive { get { return '/' == PathSeparator; } }

		// 089's ArchiveProcessor.ReleaseResources
		protected internal abstract void ReleaseResources();

		// 089's ArchiveProcessor.IsBusy
		public bool IsBusy() { return State == 2 || State == 3; }

		// 089's ArchiveProcessor.Fail
		protected internal void ThrowError(int code, string message) { throw new CngException(code, message); }

		// 089's ArchiveProcessor.RethrowError
		protected internal void HandleException(Exception error) { if (error is CngException) throw (CngException)error; throw new CngException(error); }

		// 089's ArchiveProcessor.ConfirmError(.., false): with no listener in 087, the error passes only under SetRecursive (overwriteAll)
		protected internal void ReportError(string message, int code, int index, string fileName) { if (!overwriteAll) throw new CngException(code, message); }

		// 089's ArchiveProcessor.ResetState
		protected internal void ClearState()
		{
			if (State != 0) { try { ReleaseResources(); } catch (IOException) { } }
			State = 0;
		}

		// 089's ArchiveProcessor.Dispose(disposing)
		public virtual void ResetState(bool value)
		{
			if (value && !disposed) { try { ReleaseResources(); } catch (Exception) { } }
			disposed = true;
		}

		// 089's ConnectionBase.eD / Je (GuiAvailable)
		public bool IsGuiAvailable() { return guiAvailable; }
		public void SetGuiAvailable(bool value) { guiAvailable = value; }

		// 089's ArchiveProcessor.SetOverwriteAll
		public void SetRecursive(bool value) { overwriteAll = value; }

		// 089's ArchiveProcessor.SetStreamEnabled
		public void SetPreservePaths(bool value) { if (IsBusy()) ThrowError(125, "Component is busy."); streamEnabled = value; }

		// 089's ArchiveProcessor.SetEncodingName
		public void SetArchiveFile(string value) { encoding = value; }

		// 089's ArchiveProcessor.SetArchiveName
		public virtual void Extract(string path) { if (IsBusy()) ThrowError(125, "Component is busy."); ArchiveFile = path; }

		// 089's ArchiveProcessor.PrepareExtraction, without its compressor's step (the archive prepared as an output file)
		protected internal virtual bool Initialize()
		{
			if (IsBusy()) ThrowError(125, "Component is busy.");
			ProcessedBytes = 0L;
			Cancelled = false;
			if (ArchiveFile.Equals("") && !streamEnabled) ThrowError(119, "No output would be produced. Specify an archive or enable streaming.");
			return true;
		}

		// 089's ArchiveProcessor.IsPositionTracked: 087's IDataStream tells no position, so the base counts the bytes read either way
		protected internal virtual bool IsSupported() { return false; }

		// 089's ArchiveProcessor.RequestEntryDecision / NotifyEntryStarted: no listener in 087, so nothing is asked or told
		protected internal virtual void OnBeforeItem(int index, bool[] skip) { }
		protected internal virtual void OnItemComplete(int index) { }

		// 089's ArchiveProcessor.ProcessProperty
		protected internal virtual string GetSetting(ConfigItem item)
		{
			if (item.NameEquals("encoding")) { if (item.IsQuery()) return encoding; SetArchiveFile(item.GetValue()); }
			else if (item.NameEquals("overwritereadonlyfiles")) { if (item.IsQuery()) return overwriteReadOnly.ToString(); overwriteReadOnly = item.GetBoolValue(); }
			else if (item.NameEquals("DeleteOnAbort")) { if (item.IsQuery()) return deleteOnAbort.ToString(); deleteOnAbort = item.GetBoolValue(); }
			else if (item.NameEquals("WriteToFile")) { if (item.IsQuery()) return WriteToDisk.ToString(); WriteToDisk = item.GetBoolValue(); }
			else if (item.NameEquals("PreserveModifiedTime")) { if (item.IsQuery()) return PreserveTimestamps.ToString(); PreserveTimestamps = item.GetBoolValue(); }
			else if (item.NameEquals("CheckForFileLocks")) { if (item.IsQuery()) return UseSystemFileStream.ToString(); UseSystemFileStream = item.GetBoolValue(); }
			return "";
		}

		// 089's ArchiveProcessor.ToNativeSeparators
		protected internal string NormalizePath(string path) { return path.Replace('/', PathSeparator); }

		// 089's ArchiveProcessor.GetDirectoryPart: "/a" gives "/", "C:\a" gives "C:\"
		protected internal string GetDirectoryName(string path)
		{
			int separator = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
			if (separator == -1) return "";
			return path.Substring(0, separator == 0 || (separator > 1 && path[separator - 1] == ':') ? separator + 1 : separator);
		}

		// 089's ArchiveProcessor.GetFileNamePart
		protected internal string GetFileName(string path) { return path.Substring(Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/')) + 1); }

		// 089's ArchiveProcessor.EnsureDirectory
		protected internal void PrepareOutputPath(string path)
		{
			string directory = GetDirectoryName(path);
			if (directory.Length == 0 || Directory.Exists(directory)) return;
			try { Directory.CreateDirectory(Path.GetFullPath(directory)); }
			catch (Exception) { ThrowError(113, "Failed to create necessary directories."); }
		}

		// 089's ArchiveProcessor.PrepareOutputFile: an existing file is overwritten under OverwriteFiles, a read-only one
		// only under overwritereadonlyfiles; the file is emptied unless appended to
		private bool PrepareOutputFile(string path, int index, bool append)
		{
			bool proceed = !File.Exists(path) || OverwriteFiles;
			if (proceed && File.Exists(path) && (File.GetAttributes(path) & FileAttributes.ReadOnly) != 0)
			{
				if (overwriteReadOnly)
				{
					File.SetAttributes(path, File.GetAttributes(path) & ~FileAttributes.ReadOnly);
					File.Delete(path);
				}
				else
				{
					proceed = false;
					ReportError("File " + path + " exists and is readonly.", 112, index, path);
				}
			}
			if (proceed && !append)
			{
				try { new FileStream(path, FileMode.Create, FileAccess.Write).Dispose(); }
				catch (IOException error) { ReportError("Unable to write file: " + error.Message, 112, index, path); return false; }
			}
			return proceed;
		}

		// 089's ArchiveProcessor.CopyEntryData (no target stream): an entry's bytes to its file; false when nothing is written
		protected internal bool WriteEntry(string path, string entryName, IDataStream input, long modifiedTime, int index, bool append)
		{
			if (path.Equals("") && !streamEnabled) return false;
			Stream file = null;
			bool toFile = !path.Equals("") && WriteToDisk;
			if (toFile)
			{
				if (!ArchiveFile.Equals("") && Path.GetFullPath(path).Equals(Path.GetFullPath(ArchiveFile))) throw new IOException("Archive may not be overwritten when decompressing.");
				if (!PrepareOutputFile(path, index, append)) return false;
				file = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write);
			}
			try
			{
				byte[] chunk = new byte[4096];
				for (int read; (read = input.Read(chunk, 0, chunk.Length)) > 0;)
				{
					// after a cancel the input is still read to its end, but nothing is written
					if (Cancelled) continue;
					ProcessedBytes += read;
					file?.Write(chunk, 0, read);
				}
				input.Close();
			}
			catch (Exception error)
			{
				try { file?.Dispose(); } catch (Exception) { }
				HandleException(error);
			}
			if (toFile)
			{
				file.Dispose();
				if (Cancelled && deleteOnAbort)
				{
					try { File.Delete(path); } catch (Exception) { }
				}
				else if (PreserveTimestamps && !new JsonDocument(path).SetLastModified(modifiedTime))
				{
					ReportError("Unable to set file date.", 128, index, path);
				}
			}
			return true;
		}
	}

	// 089's TarEntry, cut to what ArchiveExtractor reads: the names on disk and in the archive, the attributes, the sizes
	// (-1 unknown) and the entry's data given in memory
	internal class ArchiveItem
	{
		private string decompressedName = "", compressedName = "";
		private int attributes;
		private long size = -1L, compressedSize = -1L;
		private ArchiveItemData inputData;

		public string GetDecompressedName() { return decompressedName; }
		public void SetDecompressedName(string value) { decompressedName = value; }
		public string GetCompressedName() { return compressedName; }
		public void SetCompressedName(string value) { compressedName = value; }
		public int GetAttributes() { return attributes; }
		public void SetSize(long value) { size = value; }
		public void SetCompressedSize(long value) { compressedSize = value; }
		public ArchiveItemData GetInputData() { return inputData; }

		// 089's TarEntry.GetEffectiveSize: the size known, else the file's length on disk, -1 when there is none
		public long GetSize()
		{
			if (size != -1L) return size;
			return File.Exists(decompressedName) ? new FileInfo(decompressedName).Length : -1L;
		}
	}

	// 089's ByteArrayStream (TarEntry.ResolveDataStream, its bytes w): an entry's data held in memory
	internal sealed class ArchiveItemData : IDataStream
	{
		public readonly byte[] Data;
		private int position;

		public ArchiveItemData(byte[] data) { Data = data; }

		public override int ReadByte() { return position < Data.Length ? Data[position++] : -1; }

		public override int Read(byte[] buffer, int offset, int count)
		{
			int n = Math.Min(count, Data.Length - position);
			if (n <= 0) return 0;
			Array.Copy(Data, position, buffer, offset, n);
			position += n;
			return n;
		}
	}

	// 089's ResponseParser.N: a number setting's text as an int
	internal static class IntParser
	{
		public static int Parse(string text) { return int.Parse(text.Trim(), System.Globalization.CultureInfo.InvariantCulture); }
	}

	internal sealed partial class JsonDocument
	{
		// 089's SchemaPath.uy
		public bool IsDirectory() { return Directory.Exists(this.path); }

		// 089's SchemaPath.Z: the full path, as v() (MimeParser's TempFile.Pw) gives it
		public string GetFullPath() { return v(); }

		// 089's SchemaPath.W: the modified time in milliseconds since 1970; false where no file or folder is
		public bool SetLastModified(long time)
		{
			DateTime utc = DateTimeOffset.FromUnixTimeMilliseconds(time).UtcDateTime;
			if (Directory.Exists(this.path)) Directory.SetLastWriteTimeUtc(this.path, utc);
			else if (File.Exists(this.path)) File.SetLastWriteTimeUtc(this.path, utc);
			else return false;
			return true;
		}
	}

	internal sealed partial class PathSegmentList
	{
		// 089's ObjectList2.Count
		public int GetCount() { return Y(); }

		// 089's ObjectList2.Clear
		public void Clear() { items.Clear(); }
	}

	internal partial class CngException
	{
		// 089's ProtocolException.l: the message
		internal string GetMessage() { return Message; }
	}

	internal static class ArchivePathTokens
	{
		// 089's PathQuery.C: whether a pattern is left
		public static bool HasMoreTokens(this PathTokenizer tokenizer) { return tokenizer.T(); }
	}

	internal static partial class ByteUtility
	{
		// 089's StringHelper.Mc: the text from start to end
		public static string Substring(string text, int start, int end) { return text.Substring(start, end - start); }
	}
}
