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
		private readonly List<string> names = new List<string>();

		public string Resolve(string setting) { return AddOption(setting); }

		public void Open(string path) { archive = ZipFile.OpenRead(path); }

		public void BeginRead()
		{
			names.Clear();
			foreach (ZipArchiveEntry entry in archive.Entries)
			{
				names.Add(entry.FullName);
			}
		}

		public int GetEntryCount() { return names.Count; }

		public string GetEntryName(int index) { return names[index]; }

		public void SetExtractionDirectory(string directory) { extractionFolder = directory ?? ""; }

		public void Extract(string entryName)
		{
			ZipArchiveEntry entry = archive.GetEntry(entryName);
			if (entry == null)
			{
				throw new FileNotFoundException("The archive holds no entry " + entryName + ".");
			}
			string target = Path.Combine(extractionFolder, entryName);
			if (entryName.EndsWith("/"))
			{
				Directory.CreateDirectory(target);
				return;
			}
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
			entry.ExtractToFile(target, true);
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
internal class TarArchiveReader : OAuthClient.ComponentSettings
{
	/// <summary>Reads or sets a configuration setting, as SslConfigurator asks of every component.</summary>
	public string j(string setting) { return AddOption(setting); }
	private string path;
	private bool gzipped;
	private string extractionFolder = "";
	private readonly List<string> names = new List<string>();

	public void SetGzipped(bool value) { gzipped = value; }

	public void Open(string file) { path = file; }

	private Stream OpenTar()
	{
		Stream file = File.OpenRead(path);
		return gzipped ? new GZipStream(file, CompressionMode.Decompress) : file;
	}

	public void BeginRead()
	{
		names.Clear();
		using (Stream stream = OpenTar())
		using (TarReader reader = new TarReader(stream))
		{
			TarEntry entry;
			while ((entry = reader.GetNextEntry()) != null)
			{
				names.Add(entry.Name);
			}
		}
	}

	public int GetEntryCount() { return names.Count; }

	public string GetEntryName(int index) { return names[index]; }

	public void SetExtractionDirectory(string directory) { extractionFolder = directory ?? ""; }

	public void Extract(string entryName)
	{
		using (Stream stream = OpenTar())
		using (TarReader reader = new TarReader(stream))
		{
			TarEntry entry;
			while ((entry = reader.GetNextEntry()) != null)
			{
				if (entry.Name != entryName)
				{
					continue;
				}
				string target = Path.Combine(extractionFolder, entryName);
				if (entry.EntryType == TarEntryType.Directory)
				{
					Directory.CreateDirectory(target);
				}
				else
				{
					Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
					entry.ExtractToFile(target, true);
				}
				return;
			}
		}
		throw new FileNotFoundException("The archive holds no entry " + entryName + ".");
	}

	public void Dispose() { }
}

/// <summary>The gzip component (ArchiveAwareOperation's GzipArchiveReader): a gzip file's original name (its header's, else the file's name without .gz/.gzip) and its content decompressed into the extraction folder under that name.</summary>
internal class GzipArchiveReader : OAuthClient.ComponentSettings
{
	/// <summary>Reads or sets a configuration setting, as SslConfigurator asks of every component.</summary>
	public string g(string setting) { return AddOption(setting); }
	private string path;
	private string extractionFolder = "";
	private string originalName = "";

	public void Open(string file) { path = file; }

	/// <summary>Reads the header's original file name (FNAME, flag 8).</summary>
	public void BeginRead()
	{
		string name = Path.GetFileName(path);
		originalName = name.EndsWith(".gzip", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 5) : name.EndsWith(".gz", StringComparison.OrdinalIgnoreCase) ? name.Substring(0, name.Length - 3) : name;
		MemoryStream header = new MemoryStream();
		using (FileStream stream = File.OpenRead(path))
		{
			try
			{
				for (int b; OAuthClient.GzipChunkDecoder.HeaderLength(header.GetBuffer(), (int)header.Length, out name) < 0 && (b = stream.ReadByte()) >= 0; header.WriteByte((byte)b)) { }
			}
			catch (InvalidDataException) { } // not gzip: the file's name
		}
		originalName = name.Length > 0 ? name : originalName;
	}

	public string GetOriginalName() { return originalName; }

	public void SetExtractionDirectory(string directory) { extractionFolder = directory ?? ""; }

	public void Decompress()
	{
		using (Stream input = new GZipStream(File.OpenRead(path), CompressionMode.Decompress))
		using (Stream output = File.Create(Path.Combine(extractionFolder, originalName)))
		{
			input.CopyTo(output);
		}
	}

	public void Dispose() { }
}
