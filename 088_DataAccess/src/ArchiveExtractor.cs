using System;
using System.IO;
using System.IO.Compression;

namespace DataAccess
{
	/// <summary>
	/// What the archive reader tells JarProfileReader's ProfileExtractor while it extracts: the files about to be
	/// extracted, each file's start, its bytes (with writetoprogressevent), its end, and an error of a file, in the
	/// shapes of ProfileExtractor's handlers, as 087's JarToolkit.cs holds them for 087's twin JarProfile.cs (Jot), and its
	/// Close (JarOS.cs's CompressedStream closes its reader in CloseReader; ProfileExtractor's Close closes the archive).
	/// </summary>
	internal interface ArchiveReader
	{
		void Close();

		void OnFileData(byte[] data, string fileName, long position, int length);

		void OnExtractError(string message, int errorCode, int index, string fileName, bool[] skip);

		void OnFileNames(string[] fileNames, bool[] skip);

		void OnFileBegin(int index, bool[] skip);

		void OnFileEnd(int index);
	}

	/// <summary>
	/// The ZIP (JAR) archive of a connection's profile package, held by no part, following 087's JarArchiveReader (JarToolkit.cs,
	/// the reader of 087's twin JarProfile.cs, itself like 090's JarArchiveReader) over System.IO.Compression, under the
	/// names ProfileExtractor calls: q(stream) opens it, R reads its directory, x the entry count, Y an entry's name by index
	/// (q() the name last asked for, the current file), i a setting "name=value" (writetoprogressevent, WriteToFile: the files
	/// are not written to disk here, only false is taken, FilenamesCaseSensitive), U the extraction of the entries named in
	/// a "|"-separated list ("*" every entry), told to the ArchiveReader one file at a time.
	/// </summary>
	internal sealed class ArchiveExtractor : IDisposable
	{
		private readonly ArchiveReader events;
		private ZipArchive archive;
		private ZipArchiveEntry[] entries;
		private string currentFile;
		private bool writeToProgressEvent;
		private bool caseSensitive = true;

		public ArchiveExtractor(ArchiveReader listener, object owner)
		{
			this.events = listener ?? (owner as ArchiveReader);
		}

		public void q(Stream source)
		{
			Stream stream = source;
			if (!stream.CanSeek)
			{
				MemoryStream copy = new MemoryStream();
				stream.CopyTo(copy);
				copy.Position = 0;
				stream = copy;
			}
			this.archive = new ZipArchive(stream, ZipArchiveMode.Read, true);
		}

		public void R()
		{
			this.entries = new ZipArchiveEntry[this.Archive().Entries.Count];
			this.Archive().Entries.CopyTo(this.entries, 0);
		}

		public int x()
		{
			return this.Entries().Length;
		}

		public string Y(int index)
		{
			this.currentFile = this.Entries()[index].FullName;
			return this.currentFile;
		}

		public string q()
		{
			return this.currentFile;
		}

		public string i(string setting)
		{
			int eq = setting == null ? -1 : setting.IndexOf('=');
			if (eq < 0)
			{
				return "";
			}
			string name = setting.Substring(0, eq).Trim();
			bool value = StringUtil.ToBool(setting.Substring(eq + 1).Trim(), false);
			if (StringUtil.EqualsIgnoreCase(name, "writetoprogressevent"))
			{
				this.writeToProgressEvent = value;
			}
			else if (StringUtil.EqualsIgnoreCase(name, "FilenamesCaseSensitive"))
			{
				this.caseSensitive = value;
			}
			else if (StringUtil.EqualsIgnoreCase(name, "WriteToFile"))
			{
				if (value)
				{
					throw new NotSupportedException("The archive reader extracts to its events only (WriteToFile=false).");
				}
			}
			return "";
		}

		public void U(string names)
		{
			string[] wanted = (names ?? "").Split('|');
			if (this.events != null)
			{
				this.events.OnFileNames(wanted, new bool[] { true });
			}
			foreach (string name in wanted)
			{
				if (name.Length == 0)
				{
					continue;
				}
				foreach (ZipArchiveEntry entry in this.Entries())
				{
					if (name != "*" && !string.Equals(entry.FullName, name, this.caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					this.Extract(entry);
					if (name != "*")
					{
						goto next;
					}
				}
				if (name != "*" && this.events != null)
				{
					this.events.OnExtractError("The file is not in the archive.", 2, 0, name, new bool[] { false });
				}
			next:;
			}
		}

		private void Extract(ZipArchiveEntry entry)
		{
			bool[] cancel = new bool[] { false };
			if (this.events != null)
			{
				this.events.OnFileBegin(0, cancel);
			}
			if (cancel[0])
			{
				return;
			}
			byte[] data;
			using (Stream input = entry.Open())
			using (MemoryStream copy = new MemoryStream())
			{
				input.CopyTo(copy);
				data = copy.ToArray();
			}
			if (this.events != null && this.writeToProgressEvent)
			{
				this.events.OnFileData(data, entry.FullName, 0, data.Length);
			}
			if (this.events != null)
			{
				this.events.OnFileEnd(0);
			}
		}

		public void Dispose()
		{
			if (this.archive != null)
			{
				this.archive.Dispose();
				this.archive = null;
			}
		}

		private ZipArchive Archive()
		{
			if (this.archive == null)
			{
				throw new ProviderException("JarProfile", "No archive is open.");
			}
			return this.archive;
		}

		private ZipArchiveEntry[] Entries()
		{
			if (this.entries == null)
			{
				this.R();
			}
			return this.entries;
		}
	}
}
