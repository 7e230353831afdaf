/*
 * Replaces deletion of folder items with a walk over their contents, while every other call passes
 * straight to the inner storage. Both folder routines change the listing attributes on the shared
 * context around one inner ListChildren call and restore them in finally; DepthFilteringStorage
 * and DropboxFolderLister read these same attributes, so the override steers how much the inner
 * listing returns. DeleteFolderTree removes level by level and deletes the folder last;
 * DeleteFolderFiles lists everything at once and deletes only N() items.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	internal sealed partial class RecursiveListingStorage : StorageBase, IStorage
	{
		private readonly StorageBase inner;
		private readonly ConnectionContext context;
		private readonly bool deletePerFolder;

		/// <summary>
		/// Defaults to the level-by-level routine.
		/// </summary>
		public RecursiveListingStorage(StorageBase inner, ConnectionContext context) : this(inner, context, true)
		{
		}

		public RecursiveListingStorage(StorageBase inner, ConnectionContext context, bool deletePerFolder)
		{
			this.inner = inner;
			this.context = context;
			this.deletePerFolder = deletePerFolder;
		}

		public void Download(StorageItem item)
		{
			this.inner.Download(item);
		}

		public FilteredNodeList ListChildren(StorageItem item)
		{
			return this.inner.ListChildren(item);
		}

		public void Abort()
		{
			this.inner.Abort();
		}

		public bool Delete(StorageItem item)
		{
			bool result;
			// Items for which g() holds go to a folder routine chosen by deletePerFolder; all
			// others are deleted directly.
			if (item.g())
			{
				if (this.deletePerFolder)
				{
					result = this.DeleteFolderTree(item);
				}
				else
				{
					result = this.DeleteFolderFiles(item);
				}
			}
			else
			{
				result = this.inner.Delete(item);
			}
			return result;
		}

		private bool DeleteFolderTree(StorageItem folder)
		{
			bool result;
			try
			{
				bool allDeleted = true;
				bool includeSubdirectories = StringUtil2.kd(this.context.GetAttribute("IncludeSubdirectories"), false);
				int depth = StringUtil2.kW(this.context.GetAttribute("DirectoryRetrievalDepth"), -1);
				string includeFiles = this.context.GetAttribute("IncludeFiles");
				string excludeFiles = this.context.GetAttribute("ExcludeFiles");
				ItemList<StorageItem> children;
				try
				{
					// Limits the listing to direct children with no name filter, so each recursion
					// level sees only its own folder.
					this.context.SetAttribute("DirectoryRetrievalDepth", "0");
					this.context.SetAttribute("IncludeSubdirectories", "false");
					this.context.SetAttribute("IncludeFiles", "*");
					this.context.SetAttribute("ExcludeFiles", "");
					children = this.inner.ListChildren(folder);
				}
				finally
				{
					// Restored values are rebuilt from the parsed bool and int, so bool.ToString
					// writes True or False rather than the original text.
					this.context.SetAttribute("IncludeSubdirectories", includeSubdirectories.ToString() ?? "");
					this.context.SetAttribute("DirectoryRetrievalDepth", Convert.ToString(depth));
					this.context.SetAttribute("IncludeFiles", includeFiles);
					this.context.SetAttribute("ExcludeFiles", excludeFiles);
				}
				if (children != null)
				{
					using (ItemEnumerator<StorageItem> enumerator = children.a())
					{
						while (enumerator.MoveNext())
						{
							StorageItem current = enumerator.Current;
							if (current.N())
							{
								this.inner.Delete(current);
							}
							else
							{
								// Once a subfolder fails, && skips recursing into later
								// subfolders, and the folder itself is not deleted.
								allDeleted = allDeleted && this.DeleteFolderTree(current);
							}
						}
					}
				}
				// The folder is deleted only after its children, since allDeleted must still be
				// true.
				result = (allDeleted && this.inner.Delete(folder));
			}
			catch (Exception ex)
			{
				UriParser.LogError(this.context.GetLogger(), ex);
				result = false;
			}
			return result;
		}

		private bool DeleteFolderFiles(StorageItem folder)
		{
			bool result;
			try
			{
				bool includeSubdirectories = StringUtil2.kd(this.context.GetAttribute("IncludeSubdirectories"), false);
				int depth = StringUtil2.kW(this.context.GetAttribute("DirectoryRetrievalDepth"), -1);
				string includeFiles = this.context.GetAttribute("IncludeFiles");
				string excludeFiles = this.context.GetAttribute("ExcludeFiles");
				ItemList<StorageItem> children;
				try
				{
					// Here the whole tree is listed at once, with depth -1 and subdirectories on,
					// written through context.GetItem().SetAttr.
					this.context.GetItem().SetAttr("DirectoryRetrievalDepth", "-1");
					this.context.GetItem().SetAttr("IncludeSubdirectories", "true");
					this.context.SetAttribute("IncludeFiles", "*");
					this.context.SetAttribute("ExcludeFiles", "");
					children = this.inner.ListChildren(folder);
				}
				finally
				{
					this.context.GetItem().SetAttr("IncludeSubdirectories", includeSubdirectories.ToString() ?? "");
					this.context.GetItem().SetAttr("DirectoryRetrievalDepth", Convert.ToString(depth));
					this.context.SetAttribute("IncludeFiles", includeFiles);
					this.context.SetAttribute("ExcludeFiles", excludeFiles);
				}
				if (children != null)
				{
					// An empty listing deletes the folder itself; otherwise only N() items are
					// deleted and the folder stays.
					if (children.yC() == 0)
					{
						result = this.inner.Delete(folder);
						return result;
					}
					using (ItemEnumerator<StorageItem> enumerator = children.a())
					{
						while (enumerator.MoveNext())
						{
							StorageItem current = enumerator.Current;
							// Stops at the first item that fails to delete and returns false
							// without trying the rest.
							if (current.N() && !this.inner.Delete(current))
							{
								result = false;
								return result;
							}
						}
					}
				}
				result = true;
			}
			catch (Exception ex)
			{
				// Errors, including one from the listing, are logged and turn into false.
				UriParser.LogError(this.context.GetLogger(), ex);
				result = false;
			}
			return result;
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
