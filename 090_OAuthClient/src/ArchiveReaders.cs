using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;

namespace OAuthClient
{
	/// <summary>The kind of archive a path segment names (ArchiveAwareOperation.GetArchiveKind: .zip, .tar.gz, .tar, .gz/.gzip).</summary>
	internal enum ArchiveKind
	{
		None,
		Zip,
		Tar,
		TarGzip,
		Gzip
	}

	/// <summary>
	/// The zip component under the name the driver gives it (ArchiveAwareOperation's ZipArchiveReader reads through it):
	/// a zip file opened, its entries listed (BeginRead) and one extracted into the extraction folder by name, over
	/// System.IO.Compression. Resolve reads or sets a configuration setting, as SslConfigurator asks of every component.
	/// </summary>
	internal partial class ArchiveWriter : ComponentSettings
	{
		private ZipArchive archive;
		private string extractionFolder = "";
		private readonly List<ZipArchiveEntry> entries = new List<ZipArchiveEntry>();

		public string Resolve(string setting) { return AddOption(setting); }

		public void Open(string path) { archive = ZipFile.OpenRead(path); }

		public void BeginRead()
		{
			entries.Clear();
			entries.AddRange(archive.Entries);
		}

		public int GetEntryCount() { return entries.Count; }

		public string GetEntryName(int index) { return entries[index].FullName; }

		public void SetExtractionDirectory(string directory) { extractionFolder = directory ?? ""; }

		/// <summary>The entries named by a "|"-separated list of names or wildcards, less the excluded ones (SetPrefix), each told to the listener and written into the extraction folder as the settings ask (ArchiveExtraction.Entry).</summary>
		public void Extract(string entryNames)
		{
			BeginRead();
			bool found = false;
			for (int i = 0; i < entries.Count; i++)
			{
				string name = entries[i].FullName;
				if (ArchiveExtraction.Matches(name, entryNames, options) && !ArchiveExtraction.Matches(name, excludedFiles, options))
				{
					found = true;
					using (Stream content = entries[i].Open())
					{
						ArchiveExtraction.Entry(listener, options, i, name, content, extractionFolder);
					}
				}
			}
			if (!found && !StringUtil2.HasWildcard(entryNames))
			{
				throw new FileNotFoundException("The archive holds no entry " + entryNames + ".");
			}
		}

		public void Dispose()
		{
			if (archive != null)
			{
				archive.Dispose();
				archive = null;
			}
		}
	}
}

/// <summary>The tar component (ArchiveAwareOperation's TarArchiveReader): a tar file, gzipped or not, its entries listed and one extracted by name, over System.Formats.Tar.</summary>
internal partial class TarArchiveReader : OAuthClient.ComponentSettings
{
	/// <summary>Reads or sets a configuration setting, as SslConfigurator asks of every component.</summary>
	public string j(string setting) { return AddOption(setting); }
	private string path;
	private byte[] data;
	private bool gzipped;
	private string extractionFolder = "";
	private readonly List<(string Name, long Length, DateTimeOffset Modified)> entries = new List<(string, long, DateTimeOffset)>();

	public void SetGzipped(bool value) { gzipped = value; }

	public void Open(string file) { path = file; }

	private Stream OpenTar()
	{
		Stream file = data != null ? new MemoryStream(data) : File.OpenRead(path);
		return gzipped ? new GZipStream(file, CompressionMode.Decompress) : file;
	}

	public void BeginRead()
	{
		entries.Clear();
		using (Stream stream = OpenTar())
		using (TarReader reader = new TarReader(stream))
		{
			TarEntry entry;
			while ((entry = reader.GetNextEntry()) != null)
			{
				entries.Add((entry.EntryType == TarEntryType.Directory && !entry.Name.EndsWith("/") ? entry.Name + "/" : entry.Name, entry.Length, entry.ModificationTime)); // a folder as the zip names one
			}
		}
	}

	public int GetEntryCount() { return entries.Count; }

	public string GetEntryName(int index) { return entries[index].Name; }

	public void SetExtractionDirectory(string directory) { extractionFolder = directory ?? ""; }

	/// <summary>The entries named by a "|"-separated list of names or wildcards, each told to the listener and written into the extraction folder as the settings ask (ArchiveExtraction.Entry).</summary>
	public void Extract(string entryNames)
	{
		BeginRead();
		bool found = false;
		using (Stream stream = OpenTar())
		using (TarReader reader = new TarReader(stream))
		{
			TarEntry entry;
			for (int i = 0; (entry = reader.GetNextEntry()) != null; i++)
			{
				if (OAuthClient.ArchiveExtraction.Matches(entries[i].Name, entryNames, options))
				{
					found = true;
					OAuthClient.ArchiveExtraction.Entry(listener, options, i, entries[i].Name, entry.DataStream ?? Stream.Null, extractionFolder);
				}
			}
		}
		if (!found && !OAuthClient.StringUtil2.HasWildcard(entryNames))
		{
			throw new FileNotFoundException("The archive holds no entry " + entryNames + ".");
		}
	}

	public void Dispose() { }
}

/// <summary>The gzip component (ArchiveAwareOperation's GzipArchiveReader): a gzip file's original name (its header's, else the file's name without .gz/.gzip) and its content decompressed into the extraction folder under that name.</summary>
internal partial class GzipArchiveReader : OAuthClient.ComponentSettings
{
	/// <summary>Reads or sets a configuration setting, as SslConfigurator asks of every component.</summary>
	public string g(string setting) { return AddOption(setting); }
	private string path;
	private byte[] data;
	private string extractionFolder = "";
	private string originalName = "";
	private long modified;

	public void Open(string file) { path = file; }

	private Stream OpenGzip() { return data != null ? new MemoryStream(data) : File.OpenRead(path); }

	/// <summary>Reads the header's original file name (FNAME, flag 8) and its modification time (MTIME, seconds, kept in milliseconds; 0 when not given).</summary>
	public void BeginRead()
	{
		string name = path == null ? "" : Path.GetFileName(path);
		originalName = name.EndsWith(".gzip", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 5) : name.EndsWith(".gz", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 3) : name;
		MemoryStream header = new MemoryStream();
		using (Stream stream = OpenGzip())
		{
			try
			{
				for (int b; OAuthClient.GzipChunkDecoder.HeaderLength(header.GetBuffer(), (int)header.Length, out name) < 0 && (b = stream.ReadByte()) >= 0; header.WriteByte((byte)b)) { }
				modified = header.Length >= 8 ? BitConverter.ToUInt32(header.GetBuffer(), 4) * 1000L : 0L;
			}
			catch (InvalidDataException) { } // not gzip: the file's name
		}
		originalName = name.Length > 0 ? name : originalName;
	}

	public string GetOriginalName() { return originalName; }

	public void SetExtractionDirectory(string directory) { extractionFolder = directory ?? ""; }

	/// <summary>The content, told to the listener and written into the extraction folder under the original name as the settings ask (ArchiveExtraction.Entry).</summary>
	public void Decompress()
	{
		BeginRead();
		using (Stream input = new GZipStream(OpenGzip(), CompressionMode.Decompress))
		{
			OAuthClient.ArchiveExtraction.Entry(listener, options, 0, originalName, input, extractionFolder);
		}
	}

	public void Dispose() { }
}
