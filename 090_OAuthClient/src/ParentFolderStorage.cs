/*
 * Adds a directory entry for every ancestor folder of each listed item, so a flat listing of paths
 * also shows the folders that contain them; all other calls go straight to the inner storage.
 */
using System;
using System.Collections.Generic;

namespace OAuthClient
{
	internal partial class ParentFolderStorage : StorageBase, IStorage
	{
		private readonly StorageBase inner;

		public ParentFolderStorage(StorageBase inner)
		{
			this.inner = inner;
		}

		public void Download(StorageItem item)
		{
			this.inner.Download(item);
		}

		public FilteredNodeList ListChildren(StorageItem item)
		{
			// seen holds exact path strings, so an inner entry listed as a without a trailing
			// slash does not suppress the added a/.
			HashSet<string> seen = new HashSet<string>();
			FilteredNodeList result = UriParser.EmptyFileFilter();
			bool removeEmpty = !ConnectionTypeResolver.IsSpecialType(item.M());
			using (ItemEnumerator<StorageItem> enumerator = this.inner.ListChildren(item).a())
			{
				while (enumerator.MoveNext())
				{
					StorageItem current = enumerator.Current;
					result.Add(current);
					seen.Add(current.l());
					string[] segments = StringUtil2.EY(current.l(), removeEmpty, "/");
					if (segments != null)
					{
						string parentPath = "";
						// The last segment is the item itself and is skipped: for segments a, b
						// and c.txt this adds a/ and a/b/, named a and b, each once even when many
						// items share them.
						for (int i = 0; i < segments.Length - 1; i++)
						{
							string segment = segments[i];
							parentPath += segment;
							parentPath += "/";
							// Added folders carry -1 for both numeric fields and null for the last
							// argument.
							StorageItem parent = new StorageItem(current.M(), parentPath, segment, StorageItem.EntryKind.Directory, -1L, -1L, null);
							if (!seen.Contains(parent.l()))
							{
								seen.Add(parent.l());
								result.Add(parent);
							}
						}
					}
				}
			}
			return result;
		}

		public void Abort()
		{
			this.inner.Abort();
		}

		public bool Delete(StorageItem item)
		{
			return this.inner.Delete(item);
		}

		public void Copy(StorageItem source, StorageItem target)
		{
			this.inner.Copy(source, target);
		}

		public void Move(StorageItem source, StorageItem target)
		{
			this.inner.Move(source, target);
		}

		public void Upload(StorageItem item, BinaryValue content)
		{
			this.inner.Upload(item, content);
		}

		public void Close()
		{
			this.inner.Close();
		}
	}
}
