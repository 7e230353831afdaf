/*
 * Reads a file whose path may lead into archives. ProcessFile reads plain paths through the
 * session. ProcessEntries extracts the chain of nested archives named by the remaining segments
 * into temp folders, reads the final file through a new local provider, then removes the extracted
 * copy and its top temp folder.
 */
using System;

namespace OAuthClient
{
	internal sealed class FileReader : ArchiveAwareOperation
	{
		public FileReader(StorageBase session, ConnectionContext options, HttpResponseHandler handler)
			: base(session, options, handler)
		{
		}

		protected internal override void ProcessFile(StorageItem item)
		{
			ReadFile(Session, ContextHolder, item);
		}

		protected internal override void ProcessEntries(StorageItem item, ArchiveKind kind, string archivePath, string[] segments, int index, string archiveRemotePath)
		{
			// A gzip named as the last segment is read directly with gzip decoding rather than
			// extracted.
			if (index == segments.Length && kind == ArchiveKind.Gzip)
			{
				ProcessFile(item);
				return;
			}
			string extractedPath = null;
			try
			{
				extractedPath = ExtractNested(kind, archivePath, segments, index);
				ReadExtractedFile(extractedPath, item.GetPath());
			}
			catch (Exception ex)
			{
				throw new TimeParseException(ex);
			}
			finally
			{
				if (!StringUtil2.IsNullOrEmpty(extractedPath))
				{
					CleanUpExtracted(extractedPath);
				}
			}
		}

		/// <summary>
		/// Turns gzip decoding on for the handler only while reading a ".gz" or ".gzip" path; the
		/// finally turns it off so later reads on the same handler are not decoded.
		/// </summary>
		private static void ReadFile(StorageBase session, HttpResponseHandler handler, StorageItem item)
		{
			try
			{
				handler.SetGzipEncoded(GetArchiveKind(item.GetPath()) == ArchiveKind.Gzip);
				session.Read(item);
			}
			finally
			{
				handler.SetGzipEncoded(false);
			}
		}

		/// <summary>
		/// The extracted file is read through a new local provider and handler built from the same
		/// options; the provider is closed even on failure.
		/// </summary>
		private void ReadExtractedFile(string localPath, string remotePath)
		{
			if (StringUtil2.IsNullOrEmpty(localPath))
			{
				throw new TimeParseException("Unable to find the file located in '" + remotePath + "'");
			}
			StorageBase session = null;
			try
			{
				StorageItem localItem = new StorageItem(ConnectionType.Local, localPath, StringUtil2.GetFileName(localPath), true);
				HttpResponseHandler handler = new HttpResponseHandler(Options);
				session = new LocalFileProvider(Options, handler);
				ReadFile(session, handler, localItem);
			}
			finally
			{
				session?.Close();
			}
		}

		/// <summary>
		/// Extracts one level and recurses until a non-archive entry is reached, returning its
		/// local path. For a gzip the member name comes from the reader and index stays unchanged,
		/// since that member is not a path segment; otherwise segments are joined up to the next
		/// archive segment, e.g. dir, b.tar give "dir/b.tar", and the next call starts after it.
		/// </summary>
		private string ExtractNested(ArchiveKind kind, string archivePath, string[] segments, int index)
		{
			string result = "";
			IArchiveReader reader = CreateArchiveReader(archivePath, kind);
			string tempDirectory = StringUtil2.CombinePath(StringUtil2.GetTempPath(), StringUtil2.NewUniqueName());
			try
			{
				TextBuilder2 builder = new TextBuilder2();
				ArchiveKind innerKind = ArchiveKind.None;
				if (kind == ArchiveKind.Gzip)
				{
					reader.BeginRead();
					string entryName = reader.GetEntryName(0);
					builder.Append(entryName);
					innerKind = GetArchiveKind(entryName);
				}
				else
				{
					while (index < segments.Length)
					{
						if (builder.Length() > 0)
						{
							builder.Append(PathSeparatorHolder.Get());
						}
						builder.Append(segments[index]);
						innerKind = GetArchiveKind(segments[index]);
						if (innerKind != ArchiveKind.None)
						{
							break;
						}
						index++;
					}
				}
				EnsureWithinDirectory(tempDirectory, builder.ToString());
				reader.SetExtractionDirectory(tempDirectory);
				reader.Extract(builder.ToString());
				archivePath = StringUtil2.CombinePath(tempDirectory, builder.ToString());
				result = ((innerKind == ArchiveKind.None) ? archivePath : (result + ExtractNested(innerKind, archivePath, segments, (kind == ArchiveKind.Gzip) ? index : (index + 1))));
			}
			catch (Exception ex)
			{
				throw new TimeParseException(ex);
			}
			finally
			{
				// Temp folders are removed once the next level has been extracted; when index has
				// reached the segment count the folder is kept, so the returned file still exists
				// for ReadExtractedFile, and CleanUpExtracted removes it afterwards.
				if (index < segments.Length)
				{
					StringUtil2.DeleteDirectory(tempDirectory);
				}
				reader.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Deletes the extracted file and then the top folder under the temp path that holds it;
		/// with temp path "/tmp/" and "/tmp/u1/dir/f.txt" the relative part is "u1/dir/f.txt" and
		/// "/tmp/u1" is removed.
		/// </summary>
		private void CleanUpExtracted(string localPath)
		{
			StringUtil2.DeleteFile(localPath);
			string relative = StringHelper.Substring(localPath, StringUtil2.GetTempPath().Length);
			string topFolder = relative.Contains(PathSeparatorHolder.Get()) ? StringHelper.Substring(relative, 0, relative.IndexOf(PathSeparatorHolder.Get())) : relative;
			if (!StringUtil2.IsNullOrEmpty(topFolder))
			{
				string folder = StringUtil2.CombinePath(StringUtil2.GetTempPath(), topFolder);
				if (StringUtil2.Exists(folder))
				{
					StringUtil2.DeleteDirectory(folder);
				}
			}
		}

		/// <summary>
		/// Same containment check as in DirectoryLister: the resolved entry path must stay under
		/// the extraction folder.
		/// </summary>
		private static void EnsureWithinDirectory(string directory, string entryName)
		{
			string basePath = System.IO.Path.GetFullPath(directory).TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			string target = System.IO.Path.GetFullPath(System.IO.Path.Combine(directory, entryName));
			if (!target.StartsWith(basePath, StringComparison.Ordinal))
			{
				throw new TimeParseException("The entry '" + entryName + "' is outside the extraction directory.");
			}
		}
	}
}
