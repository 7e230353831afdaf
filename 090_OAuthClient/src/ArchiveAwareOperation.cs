/*
 * Resolves a storage path that may pass through archive files. ProcessItem splits the path, stops
 * at the first segment whose name marks a zip, tar, tar.gz or gzip archive, and, for remote
 * connections, first downloads that archive into the temp folder through the shared response
 * handler. Subclasses then get the archive's local path and the remaining segments in
 * ProcessEntries, or the whole item in ProcessFile when no segment is an archive.
 * CreateArchiveReader, GetArchiveKind and JoinRemotePath are the helpers they use to open nested
 * archives and build entry paths.
 */
using System;

namespace OAuthClient
{
	internal abstract partial class ArchiveAwareOperation
	{
		/// <summary>
		/// Shared surface over the three reader types; CreateArchiveReader calls Open, callers then
		/// call BeginRead before asking for entries, and set the extraction directory before
		/// Extract.
		/// </summary>
		protected internal interface IArchiveReader
		{
			void Open(string path);

			void BeginRead();

			int GetEntryCount();

			string GetEntryName(int index);

			void Extract(string entryName);

			void SetExtractionDirectory(string directory);

			void Dispose();
		}

		protected internal sealed class TarArchiveReader : global::TarArchiveReader, IArchiveReader
		{
		}

		protected internal sealed class ZipArchiveReader : ArchiveWriter, IArchiveReader
		{
		}

		/// <summary>
		/// A gzip stream holds one member, so it is shown as a single entry named by
		/// GetOriginalName, and Extract ignores the requested name and decompresses that member.
		/// </summary>
		protected internal sealed class GzipArchiveReader : global::GzipArchiveReader, IArchiveReader
		{
			public int GetEntryCount()
			{
				return 1;
			}

			public string GetEntryName(int index)
			{
				return GetOriginalName();
			}

			public void Extract(string entryName)
			{
				Decompress();
			}
		}

		protected internal readonly StorageBase Session;

		protected internal readonly ConnectionContext Options;

		/// <summary>
		/// Handler whose output receives the bytes produced by Session.Read; ProcessItem swaps that
		/// output for a while to capture a download.
		/// </summary>
		protected internal readonly HttpResponseHandler ContextHolder;

		protected internal readonly string PathSeparator;

		/// <summary>
		/// True for every connection type except Local and None, meaning the archive must first be
		/// copied to the local temp folder; remote paths then use "/" as separator, local ones the
		/// platform separator.
		/// </summary>
		protected internal readonly bool NeedsLocalCopy;

		public ArchiveAwareOperation(StorageBase session, ConnectionContext options, HttpResponseHandler handler)
		{
			Session = session;
			Options = options;
			ContextHolder = handler;
			NeedsLocalCopy = Options.GetConnectionType() != ConnectionType.Local && options.GetConnectionType() != ConnectionType.None;
			PathSeparator = (NeedsLocalCopy ? "/" : PathSeparatorHolder.Get());
		}

		public void ProcessItem(StorageItem item)
		{
			string[] segments = StringUtil2.Split(item.GetPath(), true, PathSeparator);
			// On non-Windows local paths an empty first segment is added; the loop below appends
			// the separator before every segment after the first, so the rebuilt path then starts
			// with it, e.g. segments data, a.zip give "/data/a.zip".
			if (!StringUtil2.GetOSName().Equals("Windows") && !NeedsLocalCopy)
			{
				string[] rooted = new string[segments.Length + 1];
				rooted[0] = "";
				for (int i = 0; i < segments.Length; i++)
				{
					rooted[i + 1] = segments[i];
				}
				segments = rooted;
			}
			TextBuilder2 builder = new TextBuilder2();
			ArchiveKind kind = ArchiveKind.None;
			string archiveName = null;
			int index = 0;
			// Builds the path up to and including the first archive segment and leaves index on
			// the segment after it: for "", data, a.zip, dir, f.txt the archive path is
			// "/data/a.zip" and index points at "dir", or equals the segment count when the
			// archive is last.
			while (index < segments.Length)
			{
				if (index > 0)
				{
					builder.Append(PathSeparator);
				}
				string segment = segments[index];
				builder.Append(segment);
				kind = GetArchiveKind(segment);
				if (kind != ArchiveKind.None)
				{
					archiveName = segment;
					index++;
					break;
				}
				index++;
			}
			if (kind != ArchiveKind.None)
			{
				string archivePath = builder.ToString();
				try
				{
					if (NeedsLocalCopy)
					{
						archivePath = StringUtil2.CombinePath(StringUtil2.GetTempPath(), archiveName);
						// The handler's current output, as returned by GetCookieValues, is kept so
						// it can be put back after the archive has been written to the temp file.
						IDataStream previous = ContextHolder.GetCookieValues();
						StorageItem archiveItem = new StorageItem(Options.GetConnectionType(), builder.ToString(), archiveName, true);
						IDataStream output = new OutputStreamSink(archivePath, false);
						ContextHolder.SetOutput(output);
						try
						{
							Session.Read(archiveItem);
						}
						finally
						{
							// Closes the temp file sink and restores the previous output even when
							// the read fails.
							output.CloseSource();
							ContextHolder.SetOutput(previous);
						}
					}
					ProcessEntries(item, kind, archivePath, segments, index, builder.ToString());
					return;
				}
				catch (Exception ex)
				{
					// Any failure, including one from a subclass, is rethrown wrapped in
					// TimeParseException; the finally still deletes the downloaded copy.
					throw new TimeParseException(ex);
				}
				finally
				{
					if (NeedsLocalCopy && StringUtil2.Exists(archivePath))
					{
						StringUtil2.DeleteFile(archivePath);
					}
				}
			}
			// No segment names an archive, so the item is handled as an ordinary path.
			ProcessFile(item);
		}

		protected internal abstract void ProcessFile(StorageItem item);

		/// <summary>
		/// Case-insensitive suffix match; ".tar.gz" is tested before ".gz", so "logs.TAR.GZ" yields
		/// TarGzip rather than Gzip.
		/// </summary>
		protected internal static ArchiveKind GetArchiveKind(string name)
		{
			name = name.ToLower();
			if (name.EndsWith(".zip"))
			{
				return ArchiveKind.Zip;
			}
			if (name.EndsWith(".tar.gz"))
			{
				return ArchiveKind.TarGzip;
			}
			if (name.EndsWith(".tar"))
			{
				return ArchiveKind.Tar;
			}
			if (name.EndsWith(".gzip") || name.EndsWith(".gz"))
			{
				return ArchiveKind.Gzip;
			}
			return ArchiveKind.None;
		}

		/// <summary>
		/// Appends an archive entry name to a base path: one leading separator is dropped, platform
		/// separators in the entry become "/" for remote connections, and a separator is added when
		/// the base lacks one, e.g. "/r/a.zip" and "dir/f.txt" give "/r/a.zip/dir/f.txt".
		/// </summary>
		protected internal string JoinRemotePath(string basePath, string entryName)
		{
			if (entryName.StartsWith(PathSeparator))
			{
				entryName = StringHelper.Substring(entryName, 1);
			}
			if (NeedsLocalCopy)
			{
				entryName = StringUtil2.Replace(entryName, PathSeparatorHolder.Get(), "/");
			}
			if (!basePath.EndsWith(PathSeparator))
			{
				basePath += PathSeparator;
			}
			return basePath + entryName;
		}

		protected internal abstract void ProcessEntries(StorageItem item, ArchiveKind kind, string archivePath, string[] segments, int index, string archiveRemotePath);

		/// <summary>
		/// Returns a reader already opened on the local file; tar and tar.gz share the tar reader,
		/// told apart by SetGzipped, and ArchiveKind.None raises an exception that names the path.
		/// </summary>
		protected internal IArchiveReader CreateArchiveReader(string path, ArchiveKind kind)
		{
			if (kind == ArchiveKind.None)
			{
				throw new TimeParseException("The '" + path + "' is not supported.");
			}
			IArchiveReader reader = null;
			if (kind == ArchiveKind.Zip)
			{
				reader = new ZipArchiveReader();
			}
			else if (kind == ArchiveKind.Tar || kind == ArchiveKind.TarGzip)
			{
				TarArchiveReader tarReader = new TarArchiveReader();
				tarReader.SetGzipped(kind == ArchiveKind.TarGzip);
				reader = tarReader;
			}
			else if (kind == ArchiveKind.Gzip)
			{
				reader = new GzipArchiveReader();
			}
			reader?.Open(path);
			return reader;
		}
	}
}
