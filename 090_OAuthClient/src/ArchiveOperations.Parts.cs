// What the script operations ArchiveListOperation and ArchiveExtractOperation (src/) call of the archive components and of
// their base, held by no part; the components are those of src/ArchiveReaders.cs
// (ArchiveWriter the zip, TarArchiveReader, GzipArchiveReader) and JarArchiveReader here, over System.IO.Compression and
// System.Formats.Tar. The events are 090's IFlagStore (src/OAuthClient.Interfaces.cs), which both operations implement: JarProfile's
// JarExtractor (out) names the same five OnFileStart, OnFileEnd, OnExtractError, OnFileList and OnWriteData.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using MelmeTro;

namespace OAuthClient
{
	// The listeners of the zip/tar, jar and gzip components: their events are IFlagStore's (both operations implement only those).
	internal interface IArchiveListener : IFlagStore { }

	internal interface IJarArchiveHandler : IFlagStore { }

	internal interface IGzipArchiveHandler : IFlagStore { }

	/// <summary>The base of the two archive operations.</summary>
	internal abstract class ArchiveHelpers
	{
		/// <summary>An entry's time (milliseconds since 1970, as DateParser.Ey gives) as ISO UTC text, "" for none, as 088's BucketFileSystem.FormatTimestamp(long) writes a listed file's.</summary>
		internal static string FormatTimestamp(long time)
		{
			return time == 0L ? "" : DateTimeOffset.FromUnixTimeMilliseconds(time).UtcDateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
		}

		/// <summary>The "excludefiles" inputs joined as the operation joins its "path" inputs (" | "): the zip component's excluded entries (its one call, SetPrefix, before Extract).</summary>
		internal static string GetExcludeFiles(MIRORELContext ctx)
		{
			string files = "";
			for (int i = 0; i < ctx.GetInputCount("excludefiles"); i++)
			{
				files = files + (files.Length > 0 ? " | " : "") + ctx.GetInput("excludefiles", i);
			}
			return files;
		}
	}

	/// <summary>What the archive components share when they extract.</summary>
	internal static class ArchiveExtraction
	{
		/// <summary>A name matched by a "|"-separated list of names or wildcards (* and ?), with case unless "FilenamesCaseSensitive=false" (JarProfile's setting).</summary>
		internal static bool Matches(string name, string patterns, Dictionary<string, string> options)
		{
			string sensitive;
			bool ignoreCase = options.TryGetValue("FilenamesCaseSensitive", out sensitive) && sensitive.Trim().Equals("false", StringComparison.OrdinalIgnoreCase);
			foreach (string pattern in (patterns ?? "").Split('|'))
			{
				if (pattern.Trim().Length > 0 && StringUtil2.JB(pattern.Trim(), name, ignoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// One entry extracted: SetFlags (its start; a listener may skip it), its bytes to StoreFlagBlock with
		/// "WriteToProgressEvent=true", to a file of the extraction folder unless "WriteToFile=false", then GetFlag (its end).
		/// </summary>
		internal static void Entry(IFlagStore listener, Dictionary<string, string> options, int index, string name, Stream content, string folder)
		{
			bool[] skip = new bool[1];
			listener?.SetFlags(index, skip);
			if (skip[0])
			{
				return;
			}
			string value;
			bool toEvent = options.TryGetValue("WriteToProgressEvent", out value) && value.Trim().Equals("true", StringComparison.OrdinalIgnoreCase);
			bool toFile = !(options.TryGetValue("WriteToFile", out value) && value.Trim().Equals("false", StringComparison.OrdinalIgnoreCase));
			string target = Path.Combine(folder, name);
			if (toFile && (name.EndsWith("/") || name.EndsWith("\\")))
			{
				Directory.CreateDirectory(target);
				toFile = false;
			}
			else if (toFile)
			{
				Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(target)));
			}
			using (Stream output = toFile ? File.Create(target) : null)
			{
				byte[] buffer = new byte[65536];
				long position = 0;
				for (int n; (n = content.Read(buffer, 0, buffer.Length)) > 0; position += n)
				{
					if (toEvent && listener != null)
					{
						listener.StoreFlagBlock(buffer.AsSpan(0, n).ToArray(), name, position, n);
					}
					output?.Write(buffer, 0, n);
				}
			}
			listener?.GetFlag(index);
		}

		/// <summary>A stream's bytes, kept to be read again (each listing and extraction reads the archive from its start).</summary>
		internal static byte[] Bytes(Stream stream)
		{
			MemoryStream copy = new MemoryStream();
			stream.CopyTo(copy);
			return copy.ToArray();
		}
	}

	public static partial class StringUtil2
	{
		/// <summary>Bytes written to a file through the context's file service ("wf": its folder made, the file emptied first), as CacheFileWriter writes its file.</summary>
		public static void M(MIRORELContext context, byte[] data, string path)
		{
			Stream stream = getFileProvider(context).OpenWrite(path, "wf", true);
			stream.Write(data, 0, data.Length);
			stream.Close();
		}
	}

	// The zip component's names in ArchiveListOperation and ArchiveExtractOperation.
	internal partial class ArchiveWriter
	{
		private IFlagStore listener;
		private string excludedFiles = "";

		public ArchiveWriter() { }

		public ArchiveWriter(object listener) { this.listener = listener as IFlagStore; }

		/// <summary>The archive read from a stream (its place before BeginRead and Extract, as Open(path) in ArchiveAwareOperation).</summary>
		public void WriteTo(Stream stream) { archive = new ZipArchive(new MemoryStream(ArchiveExtraction.Bytes(stream)), ZipArchiveMode.Read); }

		/// <summary>The entries that Extract leaves out ("|"-separated names or wildcards): its one caller passes ArchiveHelpers.GetExcludeFiles.</summary>
		public void SetPrefix(string files) { excludedFiles = files ?? ""; }

		// ArchiveListOperation's compressedsize#, decompressedsize# and lastmodified#, in the order it reads them.
		public long GetEntryOffset(int index) { return entries[index].CompressedLength; }

		public long GetEntryStamp(int index) { return entries[index].Length; }

		public long GetEntryLength(int index) { return entries[index].LastWriteTime.ToUnixTimeMilliseconds(); }
	}

	/// <summary>The jar component: a JAR is a zip archive; its names in the two operations (o WriteTo, a Resolve, c BeginRead, S the count, F a name, B/u/Y the compressed size, size and time, N Extract).</summary>
	internal sealed partial class JarArchiveReader : ArchiveWriter
	{
		public JarArchiveReader(object listener) : base(listener) { }

		public void o(Stream stream) { WriteTo(stream); }

		public string a(string setting) { return Resolve(setting); }

		public void c() { BeginRead(); }

		public int S() { return GetEntryCount(); }

		public string F(int index) { return GetEntryName(index); }

		public long B(int index) { return GetEntryOffset(index); }

		public long u(int index) { return GetEntryStamp(index); }

		public long Y(int index) { return GetEntryLength(index); }

		public void N(string files) { Extract(files); }
	}
}

// The tar component's names in the two operations (N the archive stream, g TARGZ, dG BeginRead, de the count, Of a name,
// D/Y the entry's size (a tar stores it uncompressed; of a TARGZ only the whole is compressed), F its time, OG Extract).
internal partial class TarArchiveReader
{
	private OAuthClient.IFlagStore listener;

	public TarArchiveReader() { }

	public TarArchiveReader(object listener) { this.listener = listener as OAuthClient.IFlagStore; }

	public void N(Stream stream) { data = OAuthClient.ArchiveExtraction.Bytes(stream); }

	public void g(bool gzip) { SetGzipped(gzip); }

	public void dG() { BeginRead(); }

	public int de() { return GetEntryCount(); }

	public string Of(int index) { return GetEntryName(index); }

	public long D(int index) { return entries[index].Length; }

	public long Y(int index) { return entries[index].Length; }

	public long F(int index) { return entries[index].Modified.ToUnixTimeMilliseconds(); }

	public void OG(string files) { Extract(files); }
}

// The gzip component's names in the two operations (S the archive stream, dG BeginRead, D the original name, F its time, M Decompress).
internal partial class GzipArchiveReader
{
	private OAuthClient.IFlagStore listener;

	public GzipArchiveReader() { }

	public GzipArchiveReader(object listener) { this.listener = listener as OAuthClient.IFlagStore; }

	/// <summary>The archive from a stream; a file's stream also gives the name that a header without FNAME leaves (BeginRead).</summary>
	public void S(Stream stream) { data = OAuthClient.ArchiveExtraction.Bytes(stream); path = (stream as FileStream)?.Name; }

	public void dG() { BeginRead(); }

	public string D() { return originalName; }

	public long F() { return modified; }

	public void M() { Decompress(); }
}
