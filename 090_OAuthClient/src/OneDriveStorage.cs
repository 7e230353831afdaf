/*
 * Reads and manages drive items through the Microsoft Graph REST API with a bearer token from the
 * connection context. Download, Exists, Copy and Move first map a path under SharedWithMe/ that
 * has no drive id onto the owning shared drive. They find that drive by listing shared items and
 * matching the first remaining path segment by name. Each then builds an item URL from the drive
 * id, the resource id or the path. Listing pages through a collection and feeds each JSON entry to
 * ChildCollector, which turns it into a StorageItem with drive and resource ids attached.
 */
using System;
using System.Collections;

using MelmeTro;

namespace OAuthClient {
	internal partial class OneDriveStorage : StorageBase, IStorage {
		static private readonly string BaseUrl = @"https://graph.microsoft.com/v1.0/me/drive/";
		
		private readonly ConnectionContext context;
		private readonly HttpResponseHandler responseHandler;
		/// <summary>
		/// Each Download, Exists, Copy and Move call replaces this field, so Close and Cancel act
		/// only on the most recent request.
		/// </summary>
		private HttpRequestProcessor request;
		
		public OneDriveStorage(ConnectionContext context, HttpResponseHandler responseHandler) {
			this.context = context;
			this.responseHandler = responseHandler;

			if (this.context != null) {
				StringUtil2.EB(this.context.GetItem(), new string[]{"/json/error/message"}, new string[]{"/json/error/code"});
			}
		}
		public void Download(StorageItem item) {
			item = ResolveSharedItem(item);
			HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
			
			request = new HttpRequestProcessor(settings);
			settings.SetAuthorization(@"Bearer " + context.GetAttribute(@"token"));
			settings.SetTransferDataLimitBytes(10000000);
			// The /content suffix asks Graph for the file bytes rather than the metadata, and they
			// are written to the response handler passed as the output stream.
			settings.SetUrl(BuildItemUrl(item) + @"/content");
			request.B((IOutputStream) responseHandler);
			request.k();
		}
		public FilteredNodeList ListChildren(StorageItem parent) {
			FilteredNodeList nodes = UriParser.BuildFileFilter(context);
			
			// The SharedWithMe root, with or without a trailing slash, lists the shared-with-me
			// collection instead of a drive folder. So does a parent path that passes Tk.
			if (StringUtil2.kC(parent.l(), @"SharedWithMe") || StringUtil2.kC(parent.l(), @"SharedWithMe/")) {
				nodes.AddAll(ListSharedWithMe());
				return nodes;
			}
			if (StringUtil2.Tk(parent.l())) {
				nodes.AddAll(ListSharedWithMe());
				return nodes;
			}
			
			// A path below SharedWithMe/ with no drive id is rebased to drop its first segment, so
			// "SharedWithMe/Reports/q1" becomes "Reports/q1". The drive is then looked up by the
			// name "Reports". If no drive id is found, a fresh list from BuildFileFilter is
			// returned instead of a listing.
			if (parent.l().StartsWith(@"SharedWithMe/") && StringUtil2.Tk(parent.c(@"DriveId"))) {
				parent = new StorageItem(ConnectionType.SharedDrives, StripFirstSegment(parent.l()));
				String driveId = FindSharedDriveId(parent);
				parent.x(@"DriveId", driveId);
				parent.x(@"IsSharedResource", @"true");
				
				if (StringUtil2.Tk(driveId)) {
					return UriParser.BuildFileFilter(context);
				}
				parent.x(@"DriveId", driveId);
				parent.x(@"IsSharedResource", @"true");
			}
			
			nodes.AddAll(ListItems(parent));
			return nodes;
		}
		public void Close() {
			if (responseHandler != null) {
				responseHandler.j();
			}
			if (request != null) {
				request.j();
			}
		}
		public bool Exists(StorageItem item) {
			try {  
				item = ResolveSharedItem(item);
				HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
				settings.SetAuthorization(@"Bearer " + context.GetAttribute(@"token")); 
				settings.SetUrl(BuildItemUrl(item));
				
				request = new HttpRequestProcessor(settings);
				request.E();
				// Only the status of the request decides the result. Any exception, including a
				// failed shared-drive lookup, is logged and reported as false.
				return UriParser.IsSuccessStatus(request.ka());
			} catch (System.Exception ex) {
				UriParser.LogError(context.GetLogger(), ex);
				return false;
			}
		}
		public void Copy(StorageItem source, StorageItem target) {
			source = ResolveSharedItem(source);
			HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
			
			settings.SetAuthorization(@"Bearer " + context.GetAttribute(@"token")); 
			settings.SetUrl(BuildItemUrl(source) + @"/copy");
			settings.SetContentType(@"application/json"); 
			
			JsonPathWriter body = new JsonPathWriter();
			// An empty target path (per Tk) becomes the drive root "/", and the copy keeps the
			// name taken from source.V().
			body.AddPathWithType(@"/json/parentReference/path", StringUtil2.Tk(target.l()) ? @"/" : target.l(), JsonNodeKind<EmptyMarker>.F);
			body.AddPathWithType(@"/json/name", source.V(), JsonNodeKind<EmptyMarker>.F);
			
			request = new HttpRequestProcessor(settings);
			request.P(body.ToString());
			request.a();
		}
		/// <summary>
		/// Sends the same body as Copy, but to the item URL itself instead of its /copy action, and
		/// ends with a different call on the request.
		/// </summary>
		public void Move(StorageItem source, StorageItem target) {
			source = ResolveSharedItem(source);
			HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
			settings.SetAuthorization(@"Bearer " + context.GetAttribute(@"token"));
			settings.SetUrl(BuildItemUrl(source));
			settings.SetContentType(@"application/json");
			
			JsonPathWriter body = new JsonPathWriter();
			body.AddPathWithType(@"/json/parentReference/path", StringUtil2.Tk(target.l()) ? @"/" : target.l(), JsonNodeKind<EmptyMarker>.F);
			body.AddPathWithType(@"/json/name", source.V(), JsonNodeKind<EmptyMarker>.F);
			
			request = new HttpRequestProcessor(settings);
			request.P(body.ToString());
			request.o();
		}
		public void Upload(StorageItem item, BinaryValue data) {
			throw new TimeParseException("The 'UPLOAD' operation is not supported for this storage.");
		}
		public void Cancel() {
			if (responseHandler != null) {
				responseHandler.GetCapturedHeaders();
			}
			if (request != null) {
				request.Y();
			}
		}
		public static ConnectionType[] SupportedTypes() {
			return new ConnectionType[]{ConnectionType.SharedDrives};
		}
		
		/// <summary>
		/// Unlike ListChildren, a failed drive lookup here throws instead of returning an empty
		/// result, and IsSharedResource is not set on the rebased item.
		/// </summary>
		private StorageItem ResolveSharedItem(StorageItem item) {
			if (item.l().StartsWith(@"SharedWithMe/") && StringUtil2.Tk(item.c(@"DriveId"))) {
				item = new StorageItem(ConnectionType.SharedDrives, StripFirstSegment(item.l()));
				String driveId = FindSharedDriveId(item);
				if (StringUtil2.Tk(driveId)) {
					throw new TimeParseException("Unable to find the drive ID of the shared resource: " + item.l());
				}
				item.x(@"DriveId", driveId);
			}
			return item;
		}
		private ItemList<StorageItem> ListItems(StorageItem parent) {
			String childrenUrl = BuildItemUrl(parent) + @"/children"; 
			// IsSharedResource defaults to false when absent; when it is set, each child is
			// collected as shared, and files among them get the SharedWithMe/ prefix.
			OneDriveStorage.ChildCollector collector = new OneDriveStorage.ChildCollector(StringUtil2.kd(parent.c(@"IsSharedResource"), false), parent.l());
			
			String nextUrl = childrenUrl;
			// FetchPage returns the next-page value, so requests continue until that value passes
			// Tk. All pages feed the same collector.
			while (!StringUtil2.Tk(nextUrl)) { 
				nextUrl = FetchPage(context, nextUrl, @"/json/value", collector);
			}
			return collector.GetItems();
		}
		private ItemList<StorageItem> ListSharedWithMe() {
			String sharedUrl = BaseUrl + @"sharedWithMe";
			OneDriveStorage.ChildCollector collector = new OneDriveStorage.ChildCollector(true, null);

			String nextUrl = sharedUrl;
			while (!StringUtil2.Tk(nextUrl)) { 
				nextUrl = FetchPage(context, nextUrl, @"/json/value", collector);
			}
			return collector.GetItems();
		}
		/// <summary>
		/// Lists the shared-with-me collection again on every call and returns the DriveId of the
		/// first entry whose name matches the first path segment under kC. It returns null when
		/// nothing matches; for example, "Reports/q1" matches an entry named "Reports".
		/// </summary>
		private String FindSharedDriveId(StorageItem item) {
			String driveName = StringUtil2.LN(item.l(), @"/")[0];
			ItemList<StorageItem> sharedItems = ListSharedWithMe();
			
			String driveId = null;
			using (ItemEnumerator<StorageItem> enumerator = sharedItems.a()) {
				while (enumerator.MoveNext()) {
					StorageItem shared = enumerator.Current;
					if (StringUtil2.kC(shared.V(), driveName)) { 
						driveId = shared.c(@"DriveId");
						break;
					}
				}
			}
			return driveId;
		}
		private static String FetchPage(ConnectionContext context, String url, String valuePath, IContextReceiver receiver) {
			HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
			
			settings.SetUrl(url);
			settings.SetAuthorization(@"Bearer " + context.GetItem().GetAttr(@"token"));
			settings.SetAccept(@"application/json");
			settings.SetContentType(@"application/json");
			
			String response = new EventAdapter().c(new HttpRequestProcessor(settings), @"GET");
			JsonStream stream = new JsonStream(context.GetContext());
			
			stream.SetPageMarker(@"/json/[@odata.nextLink]");
			stream.SetLoadPages(false);
			stream.SetKeyPrefix(valuePath);
			stream.SetItemSink(receiver);
			stream.ParseText(response);
			return stream.GetPageValue();
		}
		/// <summary>
		/// Uses the most specific address available: the drive plus the item id when both are set,
		/// else the drive plus the path, else the signed-in user's drive by path. A path that
		/// passes Tk maps to root.
		/// </summary>
		private static String BuildItemUrl(StorageItem item) {
			String url;
			String path = item.l();
			
			if (!StringUtil2.Tk(item.c(@"DriveId")) && !StringUtil2.Tk(item.c(@"ResourceId"))) {
				url = @"https://graph.microsoft.com/v1.0/drives/" + item.c(@"DriveId") + @"/items/" + item.c(@"ResourceId");
			} else if (!StringUtil2.Tk(item.c(@"DriveId"))) {
				url = @"https://graph.microsoft.com/v1.0/drives/" + item.c(@"DriveId") + @"/" + (!StringUtil2.Tk(path) ? BuildRootPath(path) + @":" : @"root");
			} else {
				ConnectionContext.Trace(@"OneDriveStorageSource.DRIVE_ID_EXTRA_INFO or/and OneDriveStorageSource.RESOURCE_ID_EXTRA_INFO is missing. Ensure that you are using StorageNode(Storage storageSourceType, String absolutePath, Hashtable extraInfo) as the StorageNode's constructor");
				url = BaseUrl + (!StringUtil2.Tk(path) ? BuildRootPath(path) + @":" : @"root");
			}
			return url;
		}
		/// <summary>
		/// Lowercases the whole path and drops empty segments, so "Docs//Q1/" becomes root:
		/// followed by /docs and /q1, each segment passed through TY.
		/// </summary>
		private static String BuildRootPath(String path) {
			TextBuilder2 builder = new TextBuilder2().nwd(@"root:");
			foreach (String segment in StringUtil2.LN(path.ToLower(), @"/")) {
				if (!StringUtil2.Tk(segment)) {
					builder.nwd(@"/").nwd(StringUtil2.TY(segment));
				}
			}
			return builder.ToString();
		}
		/// <summary>
		/// The start index is one past the first slash; for a path with no slash, IndexOf gives -1
		/// and the start index is 0.
		/// </summary>
		private String StripFirstSegment(String path) {
			return StringHelper.S(path, path.IndexOf(@"/" ) + 1);
		}
		
		/// <summary>
		/// Receives each parsed JSON entry and builds a StorageItem from it. Every entry from one
		/// listing shares the same shared flag and parent path.
		/// </summary>
		private sealed class ChildCollector : IContextReceiver {
			private readonly bool isShared;
			private String parentPath;
			
			private readonly ItemList<StorageItem> items = new ItemList<StorageItem>();
			
			public ChildCollector(bool isShared, String parentPath) {
				this.isShared = isShared;
				this.parentPath = StringUtil2.kq(parentPath, @"");
				if (!this.parentPath.EndsWith(@"/")) {
					this.parentPath += @"/";
				}
			}
			public void SinkContext(MelmeTro.MIRORELContext context) {
				MelmeTro.MIRORELItem output = context.GetOutputItem();
				String name = output.GetAttr(@"name");
				// Own items carry parentReference.driveId; the remoteItem path is the second
				// choice passed to kq, for entries that only carry it there.
				String driveId = StringUtil2.kq(output.GetAttr(@"parentReference.driveId"), output.GetAttr( @"remoteItem.parentReference.driveId"));
				String path = !StringUtil2.kC(parentPath, @"/" ) ? parentPath + name : name;
				// An entry whose folder.childCount passes Tk is treated as a file.
				bool isFile = StringUtil2.Tk(output.GetAttr(@"folder.childCount"));
				
				// Only shared files get the SharedWithMe/ prefix, so shared folders keep their
				// plain path.
				if (isShared & isFile) {
					path = @"SharedWithMe/" + path;
				}
				
				// Missing timestamps become -1, which FilteredNodeList skips in date rules.
				long modified = !StringUtil2.Tk(output.GetAttr(@"lastModifiedDateTime")) ? DateParser.F(output.GetAttr(@"lastModifiedDateTime")) .Ey() : -1;
				long created = !StringUtil2.Tk(output.GetAttr(@"createdDateTime")) ? DateParser.F(output.GetAttr(@"createdDateTime")) .Ey() : -1;
				
				StorageItem node = new StorageItem(ConnectionType.SharedDrives, path, name, isFile, modified, created);
				node.x(@"DriveId", driveId);
				node.x(@"ResourceId", output.GetAttr(@"id"));
				if (isShared) {
					node.x( @"IsSharedResource", @"true");
				}
				items.Add(node);
			}
			public ItemList<StorageItem> GetItems() {
				return items;
			}
		}
	}
}
