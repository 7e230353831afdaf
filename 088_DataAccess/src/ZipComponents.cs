using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace DataAccess
{
	/// <summary>
	/// The base of ZipArchiveWriter (JarOS.cs), on CompressorBase: its entries, the ones the next write takes
	/// (includedEntries), the exclusions it checks (files by pattern, attributes, directories), and the steps its
	/// overrides fill (open, save, write, the directory's writer). No part holds it.
	/// </summary>
	internal abstract class ZipComponent : CompressorBase
	{
		protected internal ObjectList3 entries = new ObjectList3();
		protected internal bool[] includedEntries = new bool[0];
		// "|"-separated patterns of files left out, attributes whose entries are left out, and whether directories are
		protected internal string excludedFiles = "";
		protected internal int excludedAttributes;
		protected internal bool excludeDirectories;
		// whether the caller's output stream is closed after a write
		protected internal bool closeStreamAfterWrite;
		protected internal int defaultLevel = 6;

		protected ZipComponent(object owner) : base(owner)
		{
		}

		// the steps ZipArchiveWriter fills: its settings and entry list, Save/SaveAs (update), WriteArchive (a new archive),
		// OpenArchive, and the directory's reader around a save (PrepareWriter, FinishWriter, CloseWriter)
		public abstract void SetDefaultLevel(int value);
		public abstract ObjectList3 GetEntries();
		protected internal abstract void AddEntry();
		protected internal abstract void OnEntryAdded(int index);
		public abstract void Save();
		public abstract void SaveAs(string pattern);
		public abstract void WriteArchive();
		public abstract void OpenArchive();
		protected internal abstract void PrepareWriter();
		protected internal abstract void FinishWriter();
		protected internal abstract void CloseWriter();

		// every setting back to its start, the archive closed and the entries dropped
		public virtual void Reset()
		{
			ResetState();
			entries.Clear();
			includedEntries = new bool[0];
			archivePath = "";
			inputStream = null;
			outputStream = null;
			cancelled = false;
			excludedFiles = "";
			excludedAttributes = 0;
		}

		// after a failure: idle, the directory's source closed
		protected internal void ResetState()
		{
			state = 0;
			CloseWriter();
		}

		protected internal bool ExcludeDirectories() { return excludeDirectories; }

		// WriteArchive's choice: every entry but directories when they are excluded; false when none is left
		protected internal bool HasEntriesToWrite()
		{
			includedEntries = new bool[entries.Count];
			bool any = false;
			for (int i = 0; i < entries.Count; i++)
			{
				includedEntries[i] = !excludeDirectories || (((ArchiveEntry)entries[i]).GetAttributes() & 16) == 0;
				any |= includedEntries[i];
			}
			return any;
		}

		// whether a name matches one of the "|"-separated patterns (* any run, ? one character; / and \ alike); an empty
		// pattern matches nothing
		protected internal bool MatchesPattern(string name, string pattern, bool caseSensitive)
		{
			if (string.IsNullOrEmpty(pattern))
			{
				return false;
			}
			foreach (string part in pattern.Replace('\\', '/').Split('|'))
			{
				string regex = "^" + Regex.Escape(part.Trim()).Replace("\\*", ".*").Replace("\\?", ".") + "$";
				if (part.Trim().Length > 0 && Regex.IsMatch(name.Replace('\\', '/'), regex, caseSensitive ? RegexOptions.None : RegexOptions.IgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		// a file left out by the excluded files or attributes
		protected internal bool IsExcluded(string path, int index)
		{
			return MatchesPattern(path, excludedFiles, false) || (((ArchiveEntry)entries[index]).GetAttributes() & excludedAttributes) != 0;
		}

		// whether an entry's name stays under the root: no ".." climbs above it
		protected internal bool IsPathSafe(int index)
		{
			int depth = 0;
			foreach (string part in ((ArchiveEntry)entries[index]).GetCompressedName().Split('/', '\\'))
			{
				if (part.Equals(".."))
				{
					if (--depth < 0)
					{
						return false;
					}
				}
				else if (part.Length > 0 && !part.Equals("."))
				{
					depth++;
				}
			}
			return true;
		}

		protected internal bool IsSymbolicLink(string path)
		{
			return path.Length > 0 && new FileInfo(path).LinkTarget != null;
		}

		// a file's DOS attributes (read-only 1, hidden 2, system 4, directory 16, archive 32); a link is no directory
		protected internal int GetFileAttributes(TempFile file, bool isLink)
		{
			int attributes = (int)File.GetAttributes(file.Pw()) & 0x37;
			return isLink ? attributes & ~16 : attributes;
		}

		// a file's error told to an IZipEventSink, which may clear ignore to fail the run with the error's code
		protected internal void RaiseError(string message, int code, int index, string fileName, bool ignore)
		{
			bool[] go = new bool[] { ignore };
			if (eventSink is IZipEventSink)
			{
				((IZipEventSink)eventSink).OnError(message, code, index, fileName, go);
			}
			if (!go[0])
			{
				Fail(code, message);
			}
		}
	}

	/// <summary>
	/// The base of JarOutputStream (JarOS.cs), on CompressorBase: WriteArchive writes its entries (EnsureManifestEntries
	/// first, then WriteEntry for each through a ZipStreamWriter) to the output stream or the archive file; Extract loads
	/// the archive's entries (ReadManifest) and extracts each (ProcessEntry) to its file. No part holds it.
	/// </summary>
	internal abstract class ZipComponentWriter : CompressorBase
	{
		protected internal ObjectList3 entries = new ObjectList3();
		protected internal ZipDirectory entryInfo;
		private SeekableSource source;

		protected ZipComponentWriter(object events, object owner) : base(owner)
		{
			eventSink = events as IArchiveEventSink;
		}

		// the charset of text entries (CompressorBase's "encoding")
		public void SetEncoding(string value) { charset = value; }

		protected internal abstract void AddNewEntry();

		// the base needs no entries of its own; JarOutputStream's override adds META-INF/ and its manifest
		public virtual void EnsureManifestEntries()
		{
		}

		// the archive (the input stream, else the file) opened and its entries loaded, each to extract to its name
		public virtual void ReadManifest()
		{
			CloseSource();
			source = inputStream != null ? new SeekableSource(inputStream) : new SeekableSource(archivePath, "r");
			entryInfo = new ZipDirectory();
			entryInfo.Open(source, archivePath);
			entries.Clear();
			for (int i = 0; i < entryInfo.Count(); i++)
			{
				ZipEntryHeader header = entryInfo.GetEntry(i);
				AddNewEntry();
				ArchiveEntry entry = (ArchiveEntry)entries[i];
				entry.SetCompressedName(header.fileName);
				entry.SetDecompressedName(NormalizePath(header.fileName));
				entry.SetAttributes(header.attributes);
				entry.SetCompressedSize(header.compressedSize);
				entry.SetDecompressedSize(header.decompressedSize);
				entry.SetCrc(header.crc);
				entry.SetStoredSize(header.storedSize);
				if (header.lastModified != 0L)
				{
					entry.SetModifiedTime(DateUtil.ConvertTime(header.lastModified));
				}
			}
		}

		// an entry written: a directory (attribute 16) bare, else its in-memory data or its file, stored at level 0
		protected internal virtual void WriteEntry(int index, IChannelProxy output)
		{
			ArchiveEntry entry = (ArchiveEntry)entries[index];
			bool[] skip = new bool[1];
			RaiseBeginFile(index, skip);
			if (skip[0])
			{
				return;
			}
			bool directory = (entry.GetAttributes() & 16) != 0;
			string name = entry.GetCompressedName();
			ChannelHandle header = new ChannelHandle(directory && !name.EndsWith("/") ? name + "/" : name);
			header.SetMethod(entry.GetCompressionLevel() == 0 ? 0 : 8);
			header.Time = new DateTime(entry.GetModifiedTime());
			header.SetExternalAttributes(entry.GetAttributes());
			output.PutNextEntry(header);
			if (entry.GetInputData() != null)
			{
				byte[] data = Encode(entry.GetInputData());
				output.Write(data, 0, data.Length);
			}
			else if (!directory)
			{
				using (FileStream file = File.OpenRead(entry.GetDecompressedName()))
				{
					byte[] chunk = new byte[BufferSize];
					int read;
					while (!cancelled && (read = file.Read(chunk, 0, chunk.Length)) > 0)
					{
						output.Write(chunk, 0, read);
						bytesProcessed += read;
						RaiseData(GetWriteToProgressEvent() ? chunk : null, GetWriteToProgressEvent() ? read : 0, name, bytesProcessed);
					}
				}
			}
			output.CloseEntry();
			RaiseEndFile(index);
		}

		// an entry extracted to its file (a directory made), with the entry's time
		protected internal virtual void ProcessEntry(int index)
		{
			ArchiveEntry entry = (ArchiveEntry)entries[index];
			bool[] skip = new bool[1];
			RaiseBeginFile(index, skip);
			if (skip[0])
			{
				return;
			}
			string path = entry.GetDecompressedName();
			if ((entry.GetAttributes() & 16) != 0 || entry.GetCompressedName().EndsWith("/"))
			{
				Directory.CreateDirectory(path);
			}
			else
			{
				DataStream input = entryInfo.OpenEntry(index);
				try
				{
					J(path);
					ExtractTo(path, entry.GetCompressedName(), input, entry.GetModifiedTime(), index, false, null);
				}
				finally
				{
					input.Close();
				}
				SetFileTime(path, entry.GetModifiedTime());
			}
			RaiseEndFile(index);
		}

		// a text entry (JarOutputStream's manifest) extracted to path: the text in the charset, the percent against length
		protected internal void WriteTextEntry(string path, string text, string name, long length, int index, long time)
		{
			archiveLength = length;
			J(path);
			ExtractTo(path, name, new MemoryInputStream(Encode(text)), time, index, false, null);
			SetFileTime(path, time);
		}

		public virtual void Reset()
		{
			CloseSource();
			entries.Clear();
			entryInfo = null;
			state = 0;
			cancelled = false;
			archivePath = "";
			inputStream = null;
			outputStream = null;
		}

		public void WriteArchive()
		{
			if (IsBusy())
			{
				Fail(125, "Component is busy.");
			}
			if (outputStream == null && archivePath.Equals(""))
			{
				Fail(119, "A valid archive filename must be specified.");
			}
			EnsureManifestEntries();
			state = 2;
			cancelled = false;
			ZipStreamWriter writer = null;
			try
			{
				writer = outputStream != null ? new ZipStreamWriter(outputStream, null, "") : new ZipStreamWriter(new FileWriter2(archivePath, "rw"), null, "");
				writer.Begin();
				for (int i = 0; i < entries.Count && !cancelled; i++)
				{
					WriteEntry(i, writer);
				}
				writer.Finish();
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}
			finally
			{
				if (writer != null && outputStream == null)
				{
					writer.Close();
				}
				state = 0;
			}
		}

		public void Extract()
		{
			if (IsBusy())
			{
				Fail(125, "Component is busy.");
			}
			cancelled = false;
			try
			{
				ReadManifest();
				state = 2;
				for (int i = 0; i < entries.Count && !cancelled; i++)
				{
					ProcessEntry(i);
				}
			}
			catch (Exception ex)
			{
				HandleError(ex);
			}
			finally
			{
				state = 0;
				CloseSource();
			}
		}

		private byte[] Encode(string text)
		{
			return charset.Equals("") ? StringUtil2.GetBytes(text) : Encoding.GetEncoding(charset).GetBytes(text);
		}

		private static void SetFileTime(string path, long ticks)
		{
			if (File.Exists(path))
			{
				File.SetLastWriteTime(path, new DateTime(ticks));
			}
		}

		// the archive's source closed, unless it is the caller's stream and "CloseStreamAfterExtract" is off
		private void CloseSource()
		{
			if (source != null && (inputStream == null || closeInputStream))
			{
				source.Close();
			}
			source = null;
		}
	}
}
