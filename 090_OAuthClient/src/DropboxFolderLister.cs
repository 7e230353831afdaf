/*
 * Lists a Dropbox folder by posting list_folder, then list_folder/continue with the returned
 * cursor while the reply reports more. Replies are parsed as a stream that calls SinkContext for
 * outputs at /json/ and /json/entries/; each call updates the cursor and hasMore fields the loop
 * tests, and adds a StorageItem for outputs carrying a .tag. The fields hold per-listing state,
 * and DropboxStorage makes a new lister for each listing.
 */
using MelmeTro;
using System;

namespace OAuthClient
{
	internal sealed class DropboxFolderLister : IContextReceiver
	{
		private FilteredNodeList items;

		private string cursor;

		private bool hasMore;

		public FilteredNodeList ListFolder(ConnectionContext context, string path)
		{
			this.items = UriParser.BuildFileFilter(context);
			bool recursive = StringUtil2.kd(context.GetAttribute("IncludeSubdirectories"), false);
			// A depth of 0 turns recursion off even when IncludeSubdirectories is true.
			if (StringUtil2.kW(context.GetAttribute("DirectoryRetrievalDepth"), -1) == 0)
			{
				recursive = false;
			}
			path = DropboxFolderLister.NormalizeFolderPath(path);
			HttpRequestSettings settings = DropboxRequests.CreateRequest(context, false);
			do
			{
				string url = "https://api.dropboxapi.com/2/files/list_folder";
				JsonPathWriter writer = new JsonPathWriter();
				// The first request names the folder; later ones send only the cursor.
				if (this.cursor != null)
				{
					url += "/continue";
					writer.AddPathWithType("/json/cursor", this.cursor, JsonNodeKind<EmptyMarker>.F);
				}
				else
				{
					writer.AddPathWithType("/json/path", path, JsonNodeKind<EmptyMarker>.F);
					writer.AddPathWithType("/json/recursive", StringUtil2.Tc(recursive), JsonNodeKind<EmptyMarker>.m);
				}
				settings.SetUrl(url);
				JsonStream stream = new JsonStream(context.GetContext());
				stream.SetItemSink(this);
				ItemList<string> paths = new ItemList<string>();
				paths.Add("/json/");
				paths.Add("/json/entries/");
				stream.ParseFragment(paths);
				HttpRequestHandler handler = new HttpRequestHandler(settings, stream);
				handler.SetBody(writer.ToString());
				try
				{
					handler.Post();
				}
				catch (MIRORELException ex)
				{
					// A not_folder error ends the loop and returns the items gathered so far
					// instead of failing; any other error propagates.
					if (StringUtil2.wZ(ex).Contains("not_folder"))
					{
						this.hasMore = false;
					}
					else
					{
						throw;
					}
				}
				finally
				{
					handler.Close();
				}
			}
			while (this.hasMore && this.cursor != null);
			return this.items;
		}

		public void SinkContext(MIRORELContext context)
		{
			MIRORELItem outputItem = context.GetOutputItem();
			// Every callback overwrites cursor and hasMore with whatever that output carries.
			this.cursor = outputItem.GetAttr("cursor");
			this.hasMore = StringUtil2.kd(outputItem.GetAttr("has_more"), false);
			if (outputItem.GetAttr(".tag") != null)
			{
				bool isFolder = outputItem.GetAttr(".tag").Equals("folder");
				long modified = (!StringUtil2.Tk(outputItem.GetAttr("server_modified"))) ? DateParser.F(outputItem.GetAttr("server_modified")).Ey() : -1L;
				// The entry's path_lower loses its leading slash, so /docs/a.txt becomes
				// docs/a.txt, and a folder tag gives false for the fourth argument.
				this.items.Add(new StorageItem(ConnectionType.Dropbox, DropboxFolderLister.TrimLeadingSlash(outputItem.GetAttr("path_lower")), outputItem.GetAttr("name"), !isFolder, modified));
			}
		}

		private static string NormalizeFolderPath(string path)
		{
			if (!StringUtil2.Tk(path))
			{
				// A missing leading slash is added, so docs becomes /docs.
				if (path[0] != '/')
				{
					path = "/" + path;
				}
				if (path[path.Length - 1] == '/')
				{
					path = StringHelper.S(path, 0, path.Length - 1);
				}
			}
			return StringUtil2.kq(path, "");
		}

		private static string TrimLeadingSlash(string path)
		{
			if (path.StartsWith("/"))
			{
				path = StringHelper.S(path, 1);
			}
			return path;
		}
	}
}
