/*
 * Produces a directory listing in which archive files are expanded into their entries. For an
 * ordinary folder, ProcessFile lists it through the session and, for each archive file within the
 * depth limit, copies it locally when remote and adds its entries. For a path that points into an
 * archive, ProcessEntries lists either the whole archive or the part under the remaining segments.
 * ListArchive and ListArchivePath open readers, extract nested archives into unique temp folders
 * and recurse, adding StorageItems to a result filtered by the connection options.
 */
using System;

namespace OAuthClient
{
	internal sealed class DirectoryLister : ArchiveAwareOperation
	{
		/// <summary>
		/// Listing returned by GetResult; ProcessFile replaces it and the archive walks append to
		/// it.
		/// </summary>
		private FilteredNodeList result;

		/// <summary>
		/// Deepest level of archive entries to include: 0 when subdirectories are not requested,
		/// otherwise DirectoryRetrievalDepth, where -1, the default, means no limit.
		/// </summary>
		private readonly int maxDepth;

		public DirectoryLister(StorageBase session, ConnectionContext options, HttpResponseHandler handler)
			: base(session, options, handler)
		{
			result = UriParser.BuildFileFilter(options);
			bool includeSubdirectories = StringUtil2.ToBool(options.GetAttribute("IncludeSubdirectories"), false);
			maxDepth = (includeSubdirectories ? StringUtil2.ToInt(options.GetAttribute("DirectoryRetrievalDepth"), -1) : 0);
		}

		protected internal override void ProcessFile(StorageItem item)
		{
			FilteredNodeList listing = Session.ListResources(item);
			// An empty listing is returned as it is, without the fresh filter used below.
			if (listing.GetCount() == 0)
			{
				result = listing;
				return;
			}
			result = UriParser.EmptyFileFilter();
			for (int i = 0; i < listing.GetCount(); i++)
			{
				StorageItem child = listing.GetItem(i);
				result.Add(child);
				ArchiveKind kind = GetArchiveKind(child.GetName());
				// Every child is listed; only archive files are expanded further.
				if (!child.IsFile() || kind == ArchiveKind.None)
				{
					continue;
				}
				// Archive entries sit one level below the archive's own directory depth, hence the
				// + 1; with maxDepth 0 no archive whose depth is 0 or more gets expanded.
				int depth = UriParser.GetDirectoryDepth(item.GetPath(), child) + 1;
				if (depth <= maxDepth || maxDepth == -1)
				{
					string path = child.GetPath();
					try
					{
						// For remote connections the archive is downloaded to a temp file named
						// after the child; the finally deletes that file.
						if (NeedsLocalCopy)
						{
							path = StringUtil2.CombinePath(StringUtil2.GetTempPath(), child.GetName());
							IDataStream stream = null;
							try
							{
								stream = new OutputStreamSink(path, false);
								ContextHolder.SetOutput(stream);
								Session.Read((StorageItem)child.Clone());
							}
							finally
							{
								stream?.CloseSource();
							}
						}
						// Entries are gathered in a separate filtered list and then appended to
						// the result.
						FilteredNodeList entries = UriParser.BuildFileFilter(Options);
						ListArchive(child.GetPath(), kind, path, entries, depth);
						result.AddAll(entries);
					}
					catch (Exception ex)
					{
						throw new TimeParseException(ex);
					}
					finally
					{
						if (NeedsLocalCopy)
						{
							StringUtil2.DeleteFile(path);
						}
					}
				}
			}
		}

		protected internal override void ProcessEntries(StorageItem item, ArchiveKind kind, string archivePath, string[] segments, int index, string archiveRemotePath)
		{
			// index equals the segment count when the archive is the last segment of the requested
			// path, so its whole content is listed; otherwise only the part under the remaining
			// segments.
			if (index == segments.Length)
			{
				ListArchive(item.GetPath(), kind, archivePath, result, 0);
			}
			else
			{
				ListArchivePath(kind, archivePath, segments, index, result, archiveRemotePath, 0);
			}
		}

		public FilteredNodeList GetResult()
		{
			return result;
		}

		/// <summary>
		/// Lists every entry of one archive below remotePath and recurses into nested archives. An
		/// entry's depth adds its segment count minus one, e.g. at depth 1 the entry "a/b/c.txt"
		/// gets depth 3 and is skipped when maxDepth is 2.
		/// </summary>
		private void ListArchive(string remotePath, ArchiveKind kind, string archivePath, FilteredNodeList list, int depth)
		{
			if (maxDepth >= 0 && depth > maxDepth)
			{
				return;
			}
			IArchiveReader reader = CreateArchiveReader(archivePath, kind);
			// Each call extracts into its own uniquely named temp folder, removed along with the
			// reader in the finally, so nested levels use separate folders.
			string tempDirectory = StringUtil2.CombinePath(StringUtil2.GetTempPath(), StringUtil2.NewUniqueName());
			try
			{
				reader.BeginRead();
				for (int i = 0; i < reader.GetEntryCount(); i++)
				{
					string entryName = reader.GetEntryName(i);
					string entryPath = JoinRemotePath(remotePath, entryName);
					int entryDepth = depth + StringUtil2.Split(entryName, true, PathSeparatorHolder.Get()).Length - 1;
					if (maxDepth >= 0 && entryDepth > maxDepth)
					{
						continue;
					}
					ArchiveKind entryKind = GetArchiveKind(entryName);
					string displayName = LastSegment(entryName);
					if (entryKind != ArchiveKind.None)
					{
						EnsureWithinDirectory(tempDirectory, entryName);
						reader.SetExtractionDirectory(tempDirectory);
						reader.Extract(entryName);
						archivePath = StringUtil2.CombinePath(tempDirectory, entryName);
						// A gzip's single member has no path of its own, so its contents are
						// listed under the gzip's path at the same depth; other nested archives
						// are added as an entry and their contents start one level deeper.
						if (kind == ArchiveKind.Gzip)
						{
							entryPath = remotePath;
						}
						else
						{
							list.Add(new StorageItem(Options.GetConnectionType(), entryPath, displayName, !entryName.EndsWith(PathSeparatorHolder.Get())));
						}
						ListArchive(entryPath, entryKind, archivePath, list, (kind == ArchiveKind.Gzip) ? entryDepth : (entryDepth + 1));
					}
					else if (kind != ArchiveKind.Gzip)
					{
						StorageItem entry = new StorageItem(Options.GetConnectionType(), entryPath, displayName, !entryName.EndsWith(PathSeparatorHolder.Get()));
						list.Add(entry);
					}
				}
			}
			catch (Exception ex)
			{
				throw new TimeParseException(ex);
			}
			finally
			{
				reader.Dispose();
				StringUtil2.DeleteDirectory(tempDirectory);
			}
		}

		/// <summary>
		/// Lists the part of an archive chosen by segments from index on. Once all segments are
		/// consumed, recursion passes index + 1, making pastEnd true; from then on entries are no
		/// longer filtered by prefix and the depth check at the top applies.
		/// </summary>
		private void ListArchivePath(ArchiveKind kind, string archivePath, string[] segments, int index, FilteredNodeList list, string remotePath, int depth)
		{
			bool pastEnd = index > segments.Length;
			if (pastEnd && maxDepth >= 0 && depth > maxDepth)
			{
				return;
			}
			IArchiveReader reader = CreateArchiveReader(archivePath, kind);
			string tempDirectory = StringUtil2.CombinePath(StringUtil2.GetTempPath(), StringUtil2.NewUniqueName());
			try
			{
				reader.BeginRead();
				if (kind == ArchiveKind.Gzip)
				{
					// A nested archive inside a gzip is followed with the same index; a plain
					// member is listed as a single file at remotePath only after the requested
					// path has been consumed.
					string entryName = reader.GetEntryName(0);
					ArchiveKind entryKind = GetArchiveKind(entryName);
					if (entryKind != ArchiveKind.None)
					{
						EnsureWithinDirectory(tempDirectory, entryName);
						reader.SetExtractionDirectory(tempDirectory);
						reader.Extract(entryName);
						archivePath = StringUtil2.CombinePath(tempDirectory, entryName);
						ListArchivePath(entryKind, archivePath, segments, index, list, remotePath, depth);
					}
					else if (pastEnd)
					{
						StorageItem entry = new StorageItem(Options.GetConnectionType(), remotePath, LastPart(remotePath, NeedsLocalCopy ? "/" : PathSeparatorHolder.Get()), true);
						list.Add(entry);
					}
				}
				else
				{
					// Builds the entry prefix from the remaining segments up to the next archive
					// segment; without one, a trailing separator is added so that only entries
					// inside that folder match, e.g. segments dir, sub give "dir/sub/" with "/"
					// separators.
					TextBuilder2 builder = new TextBuilder2();
					bool foundArchive = false;
					while (index < segments.Length)
					{
						if (builder.Length() > 0)
						{
							builder.Append(PathSeparatorHolder.Get());
						}
						builder.Append(segments[index]);
						if (GetArchiveKind(segments[index]) != ArchiveKind.None)
						{
							foundArchive = true;
							index++;
							break;
						}
						index++;
					}
					if (!foundArchive)
					{
						builder.Append(PathSeparatorHolder.Get());
					}
					for (int i = 0; i < reader.GetEntryCount(); i++)
					{
						string entryName = reader.GetEntryName(i);
						if (!pastEnd && !entryName.StartsWith(builder.ToString()))
						{
							continue;
						}
						string entryPath = JoinRemotePath(remotePath, entryName);
						// Depth counts only the segments after the prefix and never drops below
						// zero.
						int entryDepth = Math.Max(0, depth + StringUtil2.Split(StringHelper.Substring(entryName, builder.Length()), true, PathSeparatorHolder.Get()).Length - 1);
						if (maxDepth >= 0 && entryDepth > maxDepth)
						{
							continue;
						}
						ArchiveKind entryKind = GetArchiveKind(entryName);
						string displayName = LastSegment(entryName);
						if (entryKind != ArchiveKind.None)
						{
							// When the requested path is used up and named no further archive, the
							// nested archive itself is listed as an entry and its contents go one
							// level deeper.
							if (index >= segments.Length && !foundArchive && entryKind != ArchiveKind.Gzip)
							{
								StorageItem archiveEntry = new StorageItem(Options.GetConnectionType(), entryPath, displayName, !entryName.EndsWith(PathSeparatorHolder.Get()));
								list.Add(archiveEntry);
								entryDepth++;
							}
							EnsureWithinDirectory(tempDirectory, entryName);
							reader.SetExtractionDirectory(tempDirectory);
							reader.Extract(entryName);
							archivePath = StringUtil2.CombinePath(tempDirectory, entryName);
							ListArchivePath(entryKind, archivePath, segments, index + 1, list, entryPath, entryDepth);
						}
						else if (!StringHelper.EqualsText(entryName, builder.ToString()))
						{
							StorageItem entry = new StorageItem(Options.GetConnectionType(), entryPath, displayName, !entryName.EndsWith(PathSeparatorHolder.Get()));
							list.Add(entry);
						}
					}
				}
			}
			catch (Exception ex)
			{
				throw new TimeParseException(ex);
			}
			finally
			{
				reader.Dispose();
				StringUtil2.DeleteDirectory(tempDirectory);
			}
		}

		private static string LastSegment(string path)
		{
			return LastPart(path, PathSeparatorHolder.Get());
		}

		/// <summary>
		/// Returns the last piece after splitting, e.g. "dir/f.txt" gives "f.txt".
		/// </summary>
		private static string LastPart(string path, string separator)
		{
			string[] parts = StringUtil2.Split(path, true, separator);
			return parts[parts.Length - 1];
		}

		/// <summary>
		/// Rejects entry names whose resolved path leaves the extraction folder, such as "../x";
		/// the separator added to the base stops a sibling folder whose name merely begins with the
		/// same text from passing.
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
