/*
 * Lists and downloads Google Drive content through the Drive v3 API, mapping slash-separated name
 * paths onto Drive's graph of ids and parent ids. InitializeFolderMode runs once per instance: it
 * resolves the root folder id and picks a DriveFolderMode from the FolderId connection property.
 * ListFolder uses ParallelResourceLister to fetch every visible folder, links the folders into a
 * FolderTree by parent id, and walks that tree by name to the requested path. It then fetches the
 * non-folder items whose parents fall within the requested depth, and shared-with-me items when
 * relevant, before exporting StorageItems tagged with their Drive id and parents. The handler
 * field keeps the most recent request handler for CloseDownloader and StopDownloader.
 */
namespace OAuthClient
{
    using System;
    using System.Threading;

    using EvdeFen.Sql;

    using MelmeTro;

    internal sealed partial class GoogleDriveSource
    {
        /// <summary>
        /// Handed to every JSON parser and stream created for responses.
        /// </summary>
        private readonly MIRORELContext context;

        /// <summary>
        /// Settings item passed to GoogleDriveProvider.CreateRequest for every request; MaxThreads
        /// is also read from it.
        /// </summary>
        private readonly MIRORELItem item;

        private readonly ConnectionContext connectionContext;

        /// <summary>
        /// Overwritten by each download and by each page FetchAll reads, so it holds only the
        /// latest handler.
        /// </summary>
        private HttpRequestHandler handler;

        /// <summary>
        /// Null until InitializeFolderMode runs, which also serves as its run-once guard.
        /// Afterwards it holds the Drive id of "root", the literal "SharedWithMe", or the
        /// configured FolderId.
        /// </summary>
        private String rootFolderId;

        /// <summary>
        /// A non-empty value means a shared drive is in use. It is set from folder metadata here,
        /// or by FindDriveId on every ListFolder call in FIND_FOLDER_ID mode.
        /// </summary>
        private String driveId;

        private GoogleDriveSource.DriveFolderMode folderMode = GoogleDriveSource.DriveFolderMode.FIND_FOLDER_ID;

        public GoogleDriveSource(ConnectionContext connection)
        {
            context = connection.GetContext();
            item = connection.GetItem();
            connectionContext = connection;
        }

        /// <summary>
        /// With no FolderId, the mode stays FIND_FOLDER_ID and the root is the user's "root"
        /// folder. The "root"/"my-drive" names give GOOGLE_DRIVE_USER. The shared-with-me names
        /// give GOOGLE_DRIVE_USER_SHARED with the literal root id "SharedWithMe". Any other value
        /// is treated as a folder id and looked up.
        /// </summary>
        private void InitializeFolderMode()
        {
            if(rootFolderId != null)
            {
                return;
            }
            // Asks Drive for the id behind its "root" alias, so the tree root carries a real id
            // that folder parent ids can match.
            rootFolderId = GetFileMetadata("root", "id").GetAttr("id");
            String folderId = connectionContext.GetConnectionProperty("FolderId");
            if(!StringUtil2.Tk(folderId))
            {
                Boolean ownedByMe;
                if(StringUtil2.ET(new String[]
                {
                "root", "my-drive"
                }, folderId, false))
                {
                    ownedByMe = true;
                }
                else if(StringUtil2.ET(new String[]
                {
                "SharedWithMe", "shared-with-me"
                }, folderId, false))
                {
                    rootFolderId = "SharedWithMe";
                    ownedByMe = false;
                }
                else
                {
                    rootFolderId = folderId;
                    MIRORELItem metadata = GetFileMetadata(folderId, "ownedByMe,driveId");
                    driveId = metadata.GetAttr("driveId");
                    // For a real folder id, its metadata supplies the driveId and ownedByMe fields
                    // that decide the mode below.
                    ownedByMe = StringUtil2.kB(metadata.GetAttr("ownedByMe"), true);
                }
                // A shared-drive folder always gets SHARED_DRIVE_USER, whatever ownedByMe says.
                if(!StringUtil2.Tk(driveId))
                {
                    folderMode = GoogleDriveSource.DriveFolderMode.SHARED_DRIVE_USER;
                    return;
                }
                if(!ownedByMe)
                {
                    // A folder that is not owned by the user and was given by id, rather than
                    // through the shared-with-me names, is rejected with a "500" error.
                    if(!rootFolderId.Equals("SharedWithMe"))
                    {
                        throw new MIRORELException("500", "FolderId cannot be used" + 
                            " with 'Shared with me' folders.");
                    }
                    folderMode = GoogleDriveSource.DriveFolderMode.GOOGLE_DRIVE_USER_SHARED;
                    return;
                }
                folderMode = GoogleDriveSource.DriveFolderMode.GOOGLE_DRIVE_USER;
                return;
            }
            folderMode = GoogleDriveSource.DriveFolderMode.FIND_FOLDER_ID;
        }

        /// <summary>
        /// Streams one file's content into responseHandler. alt=media asks for the bytes, and
        /// supportsAllDrives=true lets shared-drive files resolve. The fileId check throws a "404"
        /// MIRORELException before any request is made.
        /// </summary>
        protected internal void DownloadFile(String fileName, String fileId, HttpResponseHandler responseHandler, IConnection connection)
        {
            if(StringUtil2.Tk(fileId))
            {
                throw new MIRORELException("404", "The file " + fileName + " could not be found.");
            }
            HttpRequestSettings settings = GoogleDriveProvider.CreateRequest(connection, "/files/" + fileId + "?alt=media&supportsAllDrives=true", item);
            handler = new HttpRequestHandler(settings, null);
            handler.GetRequest().B((IOutputStream)responseHandler);
            handler.Get();
        }

        /// <summary>
        /// Depth counts levels below the found folder, and -1 means unlimited. Example: with depth
        /// 0, pruning keeps the folder's direct subfolders but clears their children, and files are
        /// queried only for the folder's own id, so only direct children are exported. With depth
        /// 1, grandchildren are included as well.
        /// </summary>
        protected internal FilteredNodeList ListFolder(String path, int depth)
        {
            FilteredNodeList nodes = UriParser.BuildFileFilter(connectionContext);
            InitializeFolderMode();
            path = this.TrimSlashes(path);
            Boolean allDrives;
            ItemList<GoogleDriveSource.DriveNode> drives = null;
            if(folderMode == GoogleDriveSource.DriveFolderMode.SHARED_DRIVE_USER)
            {
                allDrives = true;
            }
            else if(folderMode == GoogleDriveSource.DriveFolderMode.GOOGLE_DRIVE_USER || 
                folderMode == GoogleDriveSource.DriveFolderMode.GOOGLE_DRIVE_USER_SHARED)
            {
                allDrives = false;
            }
            else
            {
                // In FIND_FOLDER_ID mode, shared drives are fetched only when
                // IncludeItemsFromAllDrives is set. Each drive becomes a pseudo-folder whose
                // parent is the root, so a path can start with a drive name.
                allDrives = StringUtil2.kd(connectionContext.GetConnectionProperty("IncludeItemsFromAllDrives"), false);
                drives = allDrives ? ListSharedDrives(rootFolderId) : new ItemList<GoogleDriveSource.DriveNode>();
                // The first path segment is matched against the shared-drive names on every call.
                driveId = FindDriveId(path, drives);
                // Added after FindDriveId runs, so the "SharedWithMe" pseudo-folder is never
                // matched as a drive. It sits under the root so that the shared items attached
                // later have a place in the tree.
                drives.Add(new GoogleDriveSource.DriveNode("SharedWithMe", "SharedWithMe", new String[]
                {
                rootFolderId
                }));
                // When the path does not start with a shared drive's name, querying all drives is
                // turned off and the queries fall back to the "user" corpus.
                if(driveId == null && !StringUtil2.Tk(path))
                {
                    allDrives = false;
                }
            }
            // The tree's root id is rootFolderId, so only folders whose parent chain reaches it,
            // directly or through a drive pseudo-folder, get linked into the tree.
            GoogleDriveSource.FolderTree tree = new GoogleDriveSource.FolderTree(rootFolderId, drives);
            if(folderMode != GoogleDriveSource.DriveFolderMode.GOOGLE_DRIVE_USER_SHARED)
            {
                // No parent ids are given, so this is a single query for every non-trashed folder
                // in the corpus, not just those under the path.
                ItemList<GoogleDriveSource.DriveNode> folders = new GoogleDriveSource.ParallelResourceLister(connectionContext.GetConnection(), context, item, null, false, allDrives, driveId).RunQueries();
                tree.AttachChildren(folders);
                // The tree is replaced by the subtree rooted at the folder the path names, already
                // pruned to the requested depth.
                tree = tree.FindFolder(path, depth);
                if(tree == null)
                {
                    throw new MIRORELException("404", "The folder path, " + path + " could not be found.");
                }
                // The ids of the found folder and its subfolders within the depth limit. Files are
                // then fetched for these ids, in batches of 50 per query.
                ItemList<String> parentIds = tree.GetPaths(depth);
                ItemList<GoogleDriveSource.DriveNode> files = new GoogleDriveSource.ParallelResourceLister(connectionContext.GetConnection(), context, item, parentIds, false, allDrives, driveId).RunQueries();
                tree.AttachNodes(files);
            }
            // Shared items are fetched in shared mode, when the found folder is the SharedWithMe
            // pseudo-folder, or when depth is nonzero and that pseudo-folder lies inside the
            // result. SinkContext gives parentless shared items the parent "SharedWithMe", so
            // AttachNodes places them under the pseudo-folder.
            if(folderMode == GoogleDriveSource.DriveFolderMode.GOOGLE_DRIVE_USER_SHARED || StringUtil2.kC("SharedWithMe", tree.GetRoot().GetId()) || 
                depth != 0 && tree.ContainsId("SharedWithMe"))
            {
                ItemList<GoogleDriveSource.DriveNode> shared = new GoogleDriveSource.ParallelResourceLister(connectionContext.GetConnection(), context, item, null, true, false, null).RunQueries();
                tree.AttachNodes(shared);
            }
            tree.ExportNodes(tree.GetRoot(), path, nodes);
            return nodes;
        }

        /// <summary>
        /// Returns the node unchanged when it already has GoogleDriveInternalId, and also Parents
        /// when requireParents is set. Otherwise the node's parent folder is listed at depth 0 and
        /// the entry with a matching path is returned. This costs a full ListFolder, including the
        /// query for all folders.
        /// </summary>
        protected internal StorageItem EnrichNodeInfo(StorageItem node, Boolean requireParents)
        {
            if(!StringUtil2.Tk(node.c("GoogleDriveInternalId")))
            {
                if(!requireParents || !StringUtil2.Tk(node.c("Parents")))
                {
                    return node;
                }
            }
            ConnectionContext.Trace("Updating StorageNode's extra info by listing resources."
                + " GoogleDriveStorageSource.GOOGLE_DRIVE_INTERNAL_ID or"
                + " GoogleDriveResources.PARENTS_EXTRA_INFO is missing."
                + " Ensure that you are using StorageNode(Storage storageSourceType,"
                + " String absolutePath, Hashtable extraInfo) as the"
                + " StorageNode's constructor.");
            // An empty path stands for the root: a synthetic item with the root folder id and
            // empty Parents is returned without any listing.
            if(node.l().Length == 0)
            {
                InitializeFolderMode();
                StorageItem root = new StorageItem(ConnectionType.GoogleDrive, "");
                root.x("GoogleDriveInternalId", rootFolderId);
                root.x("Parents", "");
                return root;
            }
            String parentPath = GetParentPath(node.l());
            String trimmedPath = this.TrimSlashes(node.l());
            using(ItemEnumerator<StorageItem> enumerator = ListFolder(parentPath, 0).a())
            {
                while(enumerator.MoveNext())
                {
                    StorageItem candidate = enumerator.Current;
                    if(StringUtil2.kC(candidate.l(), trimmedPath))
                    {
                        return candidate;
                    }
                }
            }
            // Reached when the parent folder exists but none of its direct children matches the
            // path.
            throw new MIRORELException("[GDrive Storage]", 
                "Unable to find the specified resource: " + node.l());
        }

        /// <summary>
        /// The item path "/json" makes the whole response body one item, and the first item is
        /// returned. The fields argument limits which attributes Drive returns.
        /// </summary>
        protected internal MIRORELItem GetFileMetadata(String fileId, String fields)
        {
            return this.FetchAll("/files/" + fileId + "?fields=" + fields + 
                "&supportsAllDrives=true", "/json").bf(0);
        }

        /// <summary>
        /// Each shared drive becomes a DriveNode whose only parent is parentId. FetchAll follows
        /// nextPageToken, so drives beyond the first 100 are included.
        /// </summary>
        private ItemList<GoogleDriveSource.DriveNode> ListSharedDrives(String parentId)
        {
            ItemList<MIRORELItem> items = this.FetchAll("/drives?pageSize=100", "/json/drives");
            ItemList<GoogleDriveSource.DriveNode> drives = new ItemList<GoogleDriveSource.DriveNode>();
            using(ItemEnumerator<MIRORELItem> enumerator = items.a())
            {
                while(enumerator.MoveNext())
                {
                    MIRORELItem drive = enumerator.Current;
                    drives.Add(new GoogleDriveSource.DriveNode(drive.GetAttr("Id"), 
                        drive.GetAttr("Name"), new String[]
                        {
                        parentId
                        }));
                }
            }
            return drives;
        }

        /// <summary>
        /// Compares the path's first segment with each drive name, and the first match wins. An
        /// empty path, or one that matches no drive, yields null.
        /// </summary>
        private String FindDriveId(String path, ItemList<GoogleDriveSource.DriveNode> drives)
        {
            if(StringUtil2.Tk(path))
            {
                return null;
            }
            String firstSegment = StringUtil2.LN(path, "/") [0];
            using(ItemEnumerator<GoogleDriveSource.DriveNode> enumerator = drives.a())
            {
                while(enumerator.MoveNext())
                {
                    GoogleDriveSource.DriveNode drive = enumerator.Current;
                    if(StringUtil2.kN(firstSegment, drive.GetName()))
                    {
                        return drive.GetId();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Drive GET requests are followed page by page. The header mapping attaches
        /// /json/nextPageToken to the parsed items as the attribute nextPageToken, so the token is
        /// read from the first item of each page. The loop stops when a page has no items or its
        /// token is null.
        /// </summary>
        private ItemList<MIRORELItem> FetchAll(String relativeUrl, String itemPath)
        {
            HttpRequestSettings settings = GoogleDriveProvider.CreateRequest(connectionContext.GetConnection(), relativeUrl, item);
            String url = "https://www.googleapis.com/drive/v3" + relativeUrl;
            HeaderCollection paths = new HeaderCollection();
            paths.t("/json/nextPageToken", "nextPageToken");
            ItemList<MIRORELItem> result = new ItemList<MIRORELItem>();
            String pageToken = null;
            do
            {
                // The separator depends on the existing query. For example, "/drives?pageSize=100"
                // gets "&pageToken=..." appended, while a URL without "?" gets "?pageToken=...".
                settings.SetUrl(pageToken == null ? url : url + (url.Contains("?") ? "&" : "?") + 
                    "pageToken=" + pageToken);
                JsonItemParser parser = new JsonItemParser(context);
                parser.ApplySchemaPath(paths, itemPath, true);
                handler = new HttpRequestHandler(settings, parser);
                handler.Get();
                ItemList<MIRORELItem> items = parser.GetItems();
                result.B(items);
                pageToken = items.yC() > 0 ? items.bf(0).GetAttr("nextPageToken") : null;
            }
            while(pageToken != null);
            return result;
        }

        /// <summary>
        /// Drops one trailing slash, then keeps what comes before the last slash. A path with no
        /// slash returns "", which ListFolder treats as the root.
        /// </summary>
        private String GetParentPath(String path)
        {
            if(path.EndsWith("/"))
            {
                path = StringHelper.S(path, 0, path.Length - 1);
            }
            if(path.Contains("/"))
            {
                path = StringHelper.S(path, 0, path.LastIndexOf("/"));
            }
            else
            {
                path = "";
            }
            return path;
        }

        /// <summary>
        /// Removes at most one trailing and one leading slash; inner slashes are left alone.
        /// </summary>
        private String TrimSlashes(String path)
        {
            if(path.EndsWith("/"))
            {
                path = StringHelper.S(path, 0, path.Length - 1);
            }
            if(path.StartsWith("/"))
            {
                path = StringHelper.S(path, 1);
            }
            return path;
        }

        /// <summary>
        /// Calls Connect on the latest handler, if any. It may belong to a download or to the last
        /// FetchAll page.
        /// </summary>
        protected internal void CloseDownloader()
        {
            if (handler != null)
            {
                handler.Connect();
            }
        }

        /// <summary>
        /// Calls Close on the latest handler; nothing happens if no request has been made yet.
        /// </summary>
        protected internal void StopDownloader()
        {
            if (handler != null)
            {
                handler.Close();
            }
        }

        private sealed partial class ParallelResourceLister : IJobListener
        {
            private readonly IDataConnection connection;

            private readonly MIRORELContext context;

            private readonly MIRORELItem item;

            /// <summary>
            /// Incremented through Interlocked by both OnTaskDone and OnTaskFailed. RunQueries
            /// waits until it reaches the number of queries.
            /// </summary>
            private int completed;

            /// <summary>
            /// Holds the error from the most recent failed task; earlier failures are overwritten.
            /// </summary>
            private System.Exception failure;

            private readonly ItemList<String> parentIds;

            private readonly Boolean sharedWithMe;

            private readonly Boolean includeAllDrives;

            private readonly String driveId;

            /// <summary>
            /// Shared by every QueryPageWorker. Workers add to it only inside lock(nodes).
            /// </summary>
            private readonly ItemList<GoogleDriveSource.DriveNode> nodes = new ItemList<GoogleDriveSource.DriveNode>();

            public ParallelResourceLister(IDataConnection dataConnection, MIRORELContext mirorelContext, MIRORELItem settingsItem, ItemList<String> parents, 
                Boolean onlySharedWithMe, Boolean allDrives, String drive)
            {
                connection = dataConnection;
                this.context = mirorelContext;
                item = settingsItem;
                parentIds = parents;
                sharedWithMe = onlySharedWithMe;
                this.includeAllDrives = allDrives;
                driveId = drive;
            }

            /// <summary>
            /// Turns the parent ids into Drive query strings, runs one QueryPageWorker per query on
            /// a JobQueue, and waits until every worker finishes before returning the combined
            /// nodes. Example: 120 parent ids give batches starting at 0, 50 and 100, so three
            /// queries. The "SharedWithMe" pseudo-id is skipped because it is not a Drive id, and a
            /// batch holding only that id produces no query.
            /// </summary>
            public ItemList<GoogleDriveSource.DriveNode> RunQueries()
            {
                ItemList<String> queries = new ItemList<String>();
                JobQueue queue;
                if(parentIds != null && parentIds.yC() > 0)
                {
                    int batchSize = 50;
                    int start = 0;
                    while(start < parentIds.yC())
                    {
                        TextBuilder2 builder = new TextBuilder2();
                        for(int n = start; n < start + batchSize && n < parentIds.yC(); n++)
                        {
                            if(!StringUtil2.kC(parentIds.bf(n), "SharedWithMe"))
                            {
                                if(builder.t() > 0)
                                {
                                    builder.nwd(" or ");
                                }
                                builder.nwd("'").nwd(parentIds.bf(n)).nwd("' in parents");
                            }
                        }
                        if(builder.t() > 0)
                        {
                            String query = "trashed=false AND mimeType!=" + 
                                "'application/vnd.google-apps.folder' AND (" + builder + ")";
                            queries.Add(query);
                        }
                        start = start + batchSize;
                    }
                }
                else
                {
                    if(sharedWithMe)
                    {
                        queries.Add("trashed=false AND mimeType!=" + 
                            "'application/vnd.google-apps.folder' AND sharedWithMe=true");
                    }
                    else
                    {
                        queries.Add("trashed=false AND mimeType=" + 
                            "'application/vnd.google-apps.folder'");
                    }
                }
                // The worker count comes from the item's MaxThreads attribute, with 5 passed as
                // the fallback.
                queue = new JobQueue(this, StringUtil2.kW(item.GetAttr("MaxThreads"), 5));
                try
                {
                    int total = queries.yC();
                    // "allDrives" is used when all drives are included without a specific drive,
                    // "drive" when a driveId is set (the worker then sends that driveId), and
                    // "user" otherwise.
                    String corpora = this.includeAllDrives ?
                        (StringUtil2.Tk(driveId) ? "allDrives" : "drive") : "user";
                    for (int t = 0; t < queries.yC(); t++)
                    {
                        queue.B(new GoogleDriveSource.ParallelResourceLister.QueryPageWorker(connection, t, queries.bf(t), this.context, item, nodes, corpora, driveId));
                    }
                    // Polls the completion count between calls to StringUtil2.r. With zero
                    // queries, the body runs once and the loop exits because 0 is not less than 0.
                    do
                    {
                        StringUtil2.r(new Object(), 20);
                    }
                    while(completed < total);
                    // A failure is raised only after all workers have finished, and only the last
                    // recorded error is reported.
                    if (failure != null)
                    {
                        throw new MIRORELException("", StringUtil2.wZ(failure));
                    }
                }
                finally
                {
                    // Runs whether or not waiting or the failure check throws.
                    queue.r();
                }
                return nodes;
            }

            public void OnStart(ExecutionContext executionContext)
            {
            }

            public void OnStop(ExecutionContext executionContext)
            {
            }

            public void OnCancel(ExecutionContext executionContext)
            {
            }

            public void OnTaskStart(ExecutionContext executionContext, IRowSourceNamed task)
            {
            }

            public void OnTaskDone(ExecutionContext executionContext, IRowSourceNamed task)
            {
                Interlocked.Increment(ref completed);
            }

            /// <summary>
            /// Counting failed tasks as completed keeps the wait loop in RunQueries from spinning
            /// forever.
            /// </summary>
            public void OnTaskFailed(ExecutionContext executionContext, IRowSourceNamed task, System.Exception error)
            {
                Interlocked.Increment(ref completed);
                failure = error;
            }

            /// <summary>
            /// Runs one Drive files query through all of its pages and turns each file resource
            /// into a DriveNode, added to the shared list.
            /// </summary>
            private sealed class QueryPageWorker : IRowSourceNamed, IContextReceiver
            {
                private readonly int index;

                private readonly String query;

                private readonly MIRORELContext context;

                private readonly MIRORELItem item;

                private readonly ItemList<GoogleDriveSource.DriveNode> nodes;

                private readonly String corpora;

                private readonly String driveId;

                private readonly IDataConnection connection;

                public QueryPageWorker(IDataConnection dataConnection, int workerIndex, String filter, MIRORELContext mirorelContext, MIRORELItem settingsItem, 
                    ItemList<GoogleDriveSource.DriveNode> results, String corporaValue, String drive)
                {
                    connection = dataConnection;
                    index = workerIndex;
                    query = filter;
                    context = mirorelContext;
                    nodes = results;
                    corpora = corporaValue;
                    driveId = drive;
                    // Each worker holds a new item created here rather than the caller's
                    // settingsItem; the two are passed to StringUtil2.Ji.
                    item = ItemFactory.CreateEmptyItem();
                    StringUtil2.Ji(settingsItem, item, false);
                }

                public void ApplyRowSource(ExecutionContext executionContext)
                {
                    ItemList<NameValuePair> parameters = new ItemList<NameValuePair>();
                    parameters.Add(new NameValuePair("supportsAllDrives", "true"));
                    parameters.Add(new NameValuePair("corpora", corpora));
                    parameters.Add(new NameValuePair("fields", 
                        "files(id,name,parents,shared,modifiedTime,createdTime,mimeType),nextPageToken"));
                    // 1000 items per page keeps the number of page requests low.
                    // includeItemsFromAllDrives=true together with supportsAllDrives=true lets
                    // shared-drive items appear.
                    parameters.Add(new NameValuePair("pageSize", "1000"));
                    parameters.Add(new NameValuePair("includeItemsFromAllDrives", "true"));
                    parameters.Add(new NameValuePair("q", query));
                    if(!StringUtil2.Tk(driveId))
                    {
                        parameters.Add(new NameValuePair("driveId", driveId));
                    }
                    String relativeUrl = "/files" + ProviderUtilities.BuildQueryString(parameters);
                    HttpRequestSettings settings = GoogleDriveProvider.CreateRequest(connection, relativeUrl, item);
                    String url = "https://www.googleapis.com/drive/v3" + relativeUrl;
                    String pageToken = null;
                    do
                    {
                        // The first pass uses the URL CreateRequest already put into the settings.
                        // Later passes set the full URL with the escaped token.
                        if(pageToken != null)
                        {
                            settings.SetUrl(url + "&pageToken=" + StringUtil2.Tq(pageToken));
                        }
                        JsonStream stream = new JsonStream(context);
                        stream.SetKeyPrefix("/json/files");
                        stream.SetPageMarker("/json/nextPageToken");
                        stream.SetLoadPages(false);
                        stream.SetItemSink(this);
                        HttpRequestHandler requestHandler = new HttpRequestHandler(settings, stream);
                        requestHandler.Get();
                        pageToken = stream.GetPageValue();
                        // The next page token is read before FinishParsing is called on this
                        // page's stream.
                        stream.FinishParsing();
                    }
                    while(!StringUtil2.Tk(pageToken));
                }

                /// <summary>
                /// Marks an item as a file when its mimeType is not the Drive folder type. A
                /// parentless item that is shared gets the pseudo-parent "SharedWithMe". A
                /// parentless item that is not shared gets an empty parent array and so is never
                /// attached to the tree.
                /// </summary>
                public void SinkContext(MIRORELContext mirorelContext)
                {
                    MIRORELItem output = mirorelContext.GetOutputItem();
                    long modified = !StringUtil2.Tk(output.GetAttr("modifiedTime")) ? 
                        DateParser.F(output.GetAttr("modifiedTime")).Ey() : -1L;
                    long created = !StringUtil2.Tk(output.GetAttr("createdTime")) ? 
                        DateParser.F(output.GetAttr("createdTime")).Ey() : -1L;
                    GoogleDriveSource.DriveNode node = new GoogleDriveSource.DriveNode(output.GetAttr("id"), output.GetAttr("name"), 
                        !StringUtil2.kC(output.GetAttr("mimeType"), "application/vnd.google-apps.folder"), 
                        null, modified, created);
                    Boolean shared = StringUtil2.kd(output.GetAttr("shared"), false);
                    int parentCount = output.GetAttrCount("parents");
                    String[] parents = new String[0];
                    if(parentCount == 0 && shared)
                    {
                        parents = new String[]
                        {
                        "SharedWithMe"
                        };
                    }
                    else
                    {
                        if(parentCount > 0)
                        {
                            parents = new String[parentCount];
                            for(int s = 0; s < parentCount; s++)
                            {
                                parents[s] = output.GetAttr("parents", s);
                            }
                        }
                    }
                    node.SetParentIds(parents);
                    // Several workers call this at once, so adds to the shared list are
                    // serialized.
                    lock(nodes)
                    {
                        nodes.Add(node);
                    }
                    // The output item's attributes are cleared after each resource is copied into
                    // a DriveNode.
                    output.ClearAttrs(null);
                }
                public string GetRowSourceLabel()
                {
                    return "GetGoogleDriveResources-" + index;
                }
            }

        }

        /// <summary>
        /// Holds the folder hierarchy as DriveNode trees. A node with several parents is inserted
        /// once under each matching parent, so the same Drive id can appear in several places.
        /// </summary>
        private sealed class FolderTree
        {
            private readonly GoogleDriveSource.DriveNode root;

            public FolderTree(GoogleDriveSource.DriveNode node)
            {
                root = node;
            }

            public FolderTree(String rootId, ItemList<GoogleDriveSource.DriveNode> children)
            {
                // The synthetic root is named "root", is not a file, and has modified time -1.
                root = new GoogleDriveSource.DriveNode(rootId, "root", -1L);
                if(children != null)
                {
                    root.AddChildren(children);
                }
            }

            /// <summary>
            /// Breadth-first linking: for each queued node, every candidate listing that node's id
            /// as a parent is queued and inserted under every tree node carrying that id. Folders
            /// whose parent chain never reaches a queued id stay out of the tree.
            /// </summary>
            public void AttachChildren(ItemList<GoogleDriveSource.DriveNode> candidates)
            {
                ItemQueue<GoogleDriveSource.DriveNode> queue = new ItemQueue<GoogleDriveSource.DriveNode>();
                queue.Add(root);
                queue.M(root.GetChildren());
                while(queue.H() > 0)
                {
                    GoogleDriveSource.DriveNode current = queue.B(0);
                    using(ItemEnumerator<GoogleDriveSource.DriveNode> enumerator = candidates.a())
                    {
                        while(enumerator.MoveNext())
                        {
                            GoogleDriveSource.DriveNode candidate = enumerator.Current;
                            if(StringUtil2.ki(candidate.GetParentIds(), current.GetId()))
                            {
                                queue.Add(candidate);
                                AddToMatchingParents(root, candidate.GetId(), candidate.GetName(), candidate.IsFolder(), candidate.GetModified(), candidate.GetCreated(), candidate.GetParentIds());
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Single pass with no queueing: each candidate is added under every tree node whose id
            /// appears in its parent ids. The folder structure must already be in place.
            /// </summary>
            public void AttachNodes(ItemList<GoogleDriveSource.DriveNode> candidates)
            {
                using(ItemEnumerator<GoogleDriveSource.DriveNode> enumerator = candidates.a())
                {
                    while(enumerator.MoveNext())
                    {
                        GoogleDriveSource.DriveNode candidate = enumerator.Current;
                        AddToMatchingParents(root, candidate.GetId(), candidate.GetName(), candidate.IsFolder(), candidate.GetModified(), candidate.GetCreated(), candidate.GetParentIds());
                    }
                }
            }

            /// <summary>
            /// Walks the whole tree from node. Each node whose id is among the parents gets a new
            /// copy of the item as a child, and the walk then continues into that node's children.
            /// </summary>
            private void AddToMatchingParents(GoogleDriveSource.DriveNode node, String id, String name, Boolean isFile, long modified, long created, 
                String[] parents)
            {
                if(StringUtil2.ki(parents, node.GetId()))
                {
                    node.AddChild(new GoogleDriveSource.DriveNode(id, name, isFile, parents, modified, created));
                }
                using(ItemEnumerator<GoogleDriveSource.DriveNode> enumerator = node.GetChildren().a())
                {
                    while(enumerator.MoveNext())
                    {
                        GoogleDriveSource.DriveNode child = enumerator.Current;
                        AddToMatchingParents(child, id, name, isFile, modified, created, parents);
                    }
                }
            }

            public ItemList<String> GetPaths(int maxDepth)
            {
                ItemList<String> ids = new ItemList<String>();
                CollectPaths(root, ids, 0, maxDepth);
                return ids;
            }

            /// <summary>
            /// Collects ids down to maxDepth inclusive, or all of them when maxDepth is -1. With
            /// maxDepth 0, only the starting node's id is returned.
            /// </summary>
            private void CollectPaths(GoogleDriveSource.DriveNode node, ItemList<String> ids, int depth, int maxDepth)
            {
                if(!(maxDepth == -1 ? true : depth <= maxDepth))
                {
                    return;
                }
                ids.Add(node.GetId());
                using(ItemEnumerator<GoogleDriveSource.DriveNode> enumerator = node.GetChildren().a())
                {
                    while(enumerator.MoveNext())
                    {
                        GoogleDriveSource.DriveNode child = enumerator.Current;
                        CollectPaths(child, ids, depth + 1, maxDepth);
                    }
                }
            }

            public Boolean ContainsId(String id)
            {
                return ContainsIdIn(root, id);
            }

            /// <summary>
            /// Visits the entire subtree without stopping early and ORs together the result of
            /// every match.
            /// </summary>
            private Boolean ContainsIdIn(GoogleDriveSource.DriveNode node, String id)
            {
                Boolean found = node.GetId().Equals(id);
                using(ItemEnumerator<GoogleDriveSource.DriveNode> enumerator = node.GetChildren().a())
                {
                    while(enumerator.MoveNext())
                    {
                        GoogleDriveSource.DriveNode child = enumerator.Current;
                        found |= ContainsIdIn(child, id);
                    }
                }
                return found;
            }

            public GoogleDriveSource.FolderTree FindFolder(String path, int maxDepth)
            {
                GoogleDriveSource.FolderTree subtree = this.FindSubtree(path);
                if(subtree != null)
                {
                    PruneBelowDepth(subtree.root, 0, maxDepth);
                }
                return subtree;
            }

            /// <summary>
            /// Walks down by name: at each node, the first child whose name matches the next
            /// segment is followed. If two children share a name, only the first is tried. When no
            /// child matches, the queue empties and null is returned. An empty path returns the
            /// root itself.
            /// </summary>
            private GoogleDriveSource.FolderTree FindSubtree(String path)
            {
                GoogleDriveSource.FolderTree result = null;
                String[] segments = StringUtil2.LN(path, "/");
                int matched = 0;
                ItemQueue<GoogleDriveSource.DriveNode> queue = new ItemQueue<GoogleDriveSource.DriveNode>();
                queue.Add(root);
                while(queue.H() > 0)
                {
                    GoogleDriveSource.DriveNode current = queue.B(0);
                    if(matched == segments.Length || StringUtil2.Tk(path))
                    {
                        result = new GoogleDriveSource.FolderTree(current);
                        break;
                    }
                    using(ItemEnumerator<GoogleDriveSource.DriveNode> enumerator = current.GetChildren().a())
                    {
                        while(enumerator.MoveNext())
                        {
                            GoogleDriveSource.DriveNode child = enumerator.Current;
                            if(StringUtil2.kC(child.GetName(), segments[matched]))
                            {
                                queue.Add(child);
                                matched++;
                                break;
                            }
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// Nodes deeper than maxDepth lose their children, while the node itself stays. A
            /// maxDepth of -1 disables pruning.
            /// </summary>
            private void PruneBelowDepth(GoogleDriveSource.DriveNode node, int depth, int maxDepth)
            {
                if(maxDepth == -1 ? false : depth > maxDepth)
                {
                    node.ClearChildren();
                    return;
                }
                using(ItemEnumerator<GoogleDriveSource.DriveNode> enumerator = node.GetChildren().a())
                {
                    while(enumerator.MoveNext())
                    {
                        GoogleDriveSource.DriveNode child = enumerator.Current;
                        PruneBelowDepth(child, depth + 1, maxDepth);
                    }
                }
            }

            /// <summary>
            /// Exports every child of node with its path, Drive id and parent ids, which are joined
            /// through StringUtil2.Lx with ",". Recursion goes only into children for which
            /// IsFolder() is false, meaning folders. Example: path "docs" and folder "a" containing
            /// "b.txt" yield "docs/a" and then "docs/a/b.txt".
            /// </summary>
            public void ExportNodes(GoogleDriveSource.DriveNode node, String path, ItemList<StorageItem> output)
            {
                using(ItemEnumerator<GoogleDriveSource.DriveNode> enumerator = node.GetChildren().a())
                {
                    while(enumerator.MoveNext())
                    {
                        GoogleDriveSource.DriveNode child = enumerator.Current;
                        String childPath = !StringUtil2.Tk(path) ? path + "/" + child.GetName() : child.GetName();
                        StorageItem storageItem = new StorageItem(ConnectionType.GoogleDrive, childPath, child.GetName(), child.IsFolder(), child.GetModified(), child.GetCreated());
                        storageItem.x("GoogleDriveInternalId", child.GetId());
                        storageItem.x("Parents", StringUtil2.Lx(",", child.GetParentIds()));
                        output.Add(storageItem);
                        if(!child.IsFolder())
                        {
                            ExportNodes(child, childPath, output);
                        }
                    }
                }
            }

            public GoogleDriveSource.DriveNode GetRoot()
            {
                return root;
            }
        }

        /// <summary>
        /// One Drive resource, or a pseudo-folder such as a shared drive or "SharedWithMe",
        /// together with its child list.
        /// </summary>
        private sealed class DriveNode
        {
            private readonly String id;

            private readonly String name;

            /// <summary>
            /// Not readonly, because QueryPageWorker sets it after construction, once the parents
            /// have been read.
            /// </summary>
            private String[] parentIds;

            /// <summary>
            /// True for items whose mimeType is not the folder type. IsFolder() returns this flag
            /// unchanged.
            /// </summary>
            private readonly Boolean isFile;

            private long modified = -1L;

            private long created = -1L;

            /// <summary>
            /// ClearChildren replaces this list with a new one rather than emptying it, so other
            /// references to the old list keep their contents.
            /// </summary>
            private ItemList<GoogleDriveSource.DriveNode> children = new ItemList<GoogleDriveSource.DriveNode>();

            /// <summary>
            /// Used for the tree root: not a file, no parents, and only a modified time.
            /// </summary>
            public DriveNode(String nodeId, String nodeName, long modifiedTime)
            {
                this.id = nodeId;
                name = nodeName;
                isFile = false;
                parentIds = null;
                modified = modifiedTime;
            }

            /// <summary>
            /// Used for shared drives and the "SharedWithMe" pseudo-folder: not a file, and both
            /// timestamps stay -1.
            /// </summary>
            public DriveNode(String nodeId, String nodeName, String[] parents)
            {
                this.id = nodeId;
                name = nodeName;
                isFile = false;
                parentIds = parents;
            }

            public DriveNode(String nodeId, String nodeName, Boolean file, String[] parents, long modifiedTime, long createdTime)
            {
                this.id = nodeId;
                name = nodeName;
                isFile = file;
                parentIds = parents;
                modified = modifiedTime;
                created = createdTime;
            }

            public void AddChild(GoogleDriveSource.DriveNode child)
            {
                children.Add(child);
            }

            public void AddChildren(ItemList<GoogleDriveSource.DriveNode> nodes)
            {
                children.B(nodes);
            }

            public ItemList<GoogleDriveSource.DriveNode> GetChildren()
            {
                return children;
            }

            public void ClearChildren()
            {
                children = new ItemList<GoogleDriveSource.DriveNode>();
            }

            public String[] GetParentIds()
            {
                return parentIds;
            }

            public void SetParentIds(String[] parents)
            {
                parentIds = parents;
            }

            public String GetId()
            {
                return this.id;
            }

            public String GetName()
            {
                return name;
            }

            /// <summary>
            /// Returns the isFile flag, which is true for non-folder items; ExportNodes relies on
            /// this value both for StorageItem and for deciding whether to recurse.
            /// </summary>
            public Boolean IsFolder()
            {
                return isFile;
            }

            public long GetModified()
            {
                return modified;
            }

            public long GetCreated()
            {
                return created;
            }
        }
    }
}
