/*
 * Narrows a child listing to a depth limit and passes every other storage call straight to the
 * wrapped inner storage. ListChildren reads IncludeSubdirectories and DirectoryRetrievalDepth from
 * the shared context on each call, so attributes changed on that context between calls apply to
 * the next listing.
 */
using System;

namespace OAuthClient
{
	internal sealed partial class DepthFilteringStorage : StorageBase, IStorage
	{
		private readonly StorageBase inner;

		private readonly ConnectionContext context;

		public DepthFilteringStorage(StorageBase inner, ConnectionContext context)
		{
			this.inner = inner;
			this.context = context;
		}

		public void Download(StorageItem item)
		{
			this.inner.Download(item);
		}

		public FilteredNodeList ListChildren(StorageItem item)
		{
			FilteredNodeList result = UriParser.EmptyFileFilter();
			bool includeSubdirectories = StringUtil2.kd(this.context.GetAttribute("IncludeSubdirectories"), false);
			int depth = StringUtil2.kW(this.context.GetAttribute("DirectoryRetrievalDepth"), -1);
			// Turning subdirectories off overrides any depth, so a depth of 5 with
			// IncludeSubdirectories false still keeps only items at depth 0.
			if (!includeSubdirectories)
			{
				depth = 0;
			}
			string rootPath = item.l();
			using (ItemEnumerator<StorageItem> enumerator = this.inner.ListChildren(item).a())
			{
				while (enumerator.MoveNext())
				{
					StorageItem current = enumerator.Current;
					// A depth of -1 keeps every item; otherwise an item is kept when its
					// GetDirectoryDepth against rootPath is at most depth.
					if (UriParser.GetDirectoryDepth(rootPath, current) <= depth || depth == -1)
					{
						result.Add(current);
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
