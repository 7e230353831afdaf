/*
 * Provides Google Cloud Storage operations over the JSON API at storage.googleapis.com:
 * downloading, paged listing, existence checks, copying through rewriteTo, and uploading through
 * GoogleCloudUploader. Every request builds its own HttpRequestSettings from the shared
 * ConnectionContext and sends a Bearer token from the connection's "token" value. Download,
 * existence check and rewrite store their HttpRequestProcessor in the processor field, so
 * CloseStreams and FlushStreams act on whichever of those ran last, together with the response
 * handler given at construction. Listing runs one GET per page through the static FetchPage, which
 * streams each returned object into an ObjectListCollector that turns object names into
 * StorageItems.
 */
namespace OAuthClient
{
    using System;

    using MelmeTro;

    internal partial class GCloudStorageSource : StorageBase, IStorage
    {
        /// <summary>
        /// Source of the HTTP settings item, the logger, the bearer token and the ProjectId
        /// attribute used in every request below.
        /// </summary>
        private readonly ConnectionContext context;

        /// <summary>
        /// Receives the downloaded bytes in DownloadObject; CloseStreams and FlushStreams also act
        /// on it.
        /// </summary>
        private readonly HttpResponseHandler responseHandler;

        /// <summary>
        /// Read once from the "BucketName" URI setting and placed into every request URL, so one
        /// instance always targets a single bucket.
        /// </summary>
        private readonly String bucketName;

        /// <summary>
        /// Replaced by every download, existence check and rewrite, so it only ever holds the most
        /// recent of those processors; list requests in FetchPage never set it.
        /// </summary>
        private HttpRequestProcessor processor;

        public GCloudStorageSource(ConnectionContext connectionContext, HttpResponseHandler handler)
        {
            context = connectionContext;
            responseHandler = handler;
            bucketName = connectionContext.GetUriSetting("BucketName");
            // Passes the JSON paths of the API's error message and error code, with the connection
            // item, to StringUtil2.EB before any request is made.
            StringUtil2.EB(context.GetItem(), new String[] { "/json/error/message" }, new String[] { "/json/error/code" });
        }

        public void DownloadObject(StorageItem item)
        {
            // The alt=media query asks the JSON API for the object's content rather than its
            // metadata resource.
            String url = "https://storage.googleapis.com/storage/v1/b/" + 
                StringUtil2.TZ(bucketName) + "/o/" + StringUtil2.TZ(item.l()) + "?alt=media";
            HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
            // Stored in the field before the request runs, so CloseStreams or FlushStreams called
            // from elsewhere can reach this processor during the download.
            processor = new HttpRequestProcessor(settings);
            settings.SetAuthorization("Bearer " + context.GetAttribute("token"));
            // Caps the transfer at 10000000 bytes for this request.
            settings.SetTransferDataLimitBytes(10000000);
            settings.SetUrl(url);
            processor.B((IOutputStream)responseHandler);
            processor.k();
        }

        /// <summary>
        /// Normalizes the folder path into a prefix, then pages through the bucket listing until
        /// the API stops returning a page token. Example: "docs" becomes the prefix "docs/", which
        /// keeps objects such as "docs2/x" out of the result. An empty path stays empty. No
        /// delimiter is sent, so objects nested at any depth under the prefix are returned.
        /// </summary>
        public FilteredNodeList ListObjects(StorageItem item)
        {
            String path = item.l();
            if (path.Length > 0 && !path.EndsWith("/"))
            {
                path = path + "/";
            }
            String prefix = path;
            GCloudStorageSource.ObjectListCollector collector = new GCloudStorageSource.ObjectListCollector(context);
            // Null on the first pass, so the first request carries no pageToken parameter.
            String pageToken = null;
            do
            {
                ItemList<NameValuePair> parameters = new ItemList<NameValuePair>();
                parameters.Add(new NameValuePair("prettyPrint", "false"));
                // Restricts the response to the three fields ObjectListCollector reads, plus the
                // nextPageToken that FetchPage returns.
                parameters.Add(new NameValuePair("fields", 
                    "items(name,updated,timeCreated),nextPageToken"));
                parameters.Add(new NameValuePair("project", context.GetAttribute("ProjectId")));
                if (!StringUtil2.Tk(prefix))
                {
                    parameters.Add(new NameValuePair("prefix", prefix));
                }
                if (pageToken != null)
                {
                    parameters.Add(new NameValuePair("pageToken", pageToken));
                }
                String url = "https://storage.googleapis.com/storage/v1/b/" + 
                    StringUtil2.TZ(bucketName) + "/o" + ProviderUtilities.BuildQueryString(parameters);
                // The token returned here is sent with the next request. The same collector
                // receives items from every page.
                pageToken = FetchPage(context, url, "/json/items", (IContextReceiver)collector);
            }
            while (!StringUtil2.Tk(pageToken));
            return collector.GetNodes();
        }

        /// <summary>
        /// Acts on the response handler and then on the last stored processor. Either may be null:
        /// the handler because the constructor accepts whatever it is given, the processor when no
        /// download, existence check or rewrite has run yet.
        /// </summary>
        public void CloseStreams()
        {
            if (responseHandler != null)
            {
                responseHandler.j();
            }
            if (processor != null)
            {
                processor.j();
            }
        }

        /// <summary>
        /// Issues a metadata request for the object (no alt=media) and maps a success status to
        /// true. Any exception is logged and turned into false, so a failed request and an absent
        /// object look the same to callers.
        /// </summary>
        public Boolean ObjectExists(StorageItem item)
        {
            try
            {
                String url = "https://storage.googleapis.com/storage/v1/b/" + 
                    StringUtil2.TZ(bucketName) + "/o/" + StringUtil2.TZ(item.l()) + 
                    "?project=" + context.GetAttribute("ProjectId");
                HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
                processor = new HttpRequestProcessor(settings);
                settings.SetAuthorization("Bearer " + context.GetAttribute("token"));
                settings.SetUrl(url);
                processor.E();
                return UriParser.IsSuccessStatus(processor.ka());
            }
            catch (Exception ex)
            {
                UriParser.LogError(context.GetLogger(), ex);
                return false;
            }
        }

        /// <summary>
        /// When source.g() holds, every object listed under the source folder is rewritten to the
        /// destination folder, keeping its path relative to the source. Otherwise the single object
        /// is rewritten directly. One rewrite request sequence runs per object; nothing is deleted
        /// from the source.
        /// </summary>
        public void CopyFolder(StorageItem source, StorageItem destination)
        {
            if (source.g())
            {
                if (destination.N())
                {
                    // Raised when destination.N() holds, before any listing or rewrite takes
                    // place.
                    throw new TimeParseException(
                        "[GCloud Storage][COPY] The " + destination.l()
                        + " destination path must point to a folder.");
                }
                // Because ListObjects sends no delimiter, this returns objects in all subfolders
                // of the source, not just its direct children.
                FilteredNodeList nodes = ListObjects(source);
                String sourcePath = source.l();
                // The target folder is the destination path plus source.V(), passed to
                // StringUtil2.EL with the pattern \/+ and the replacement "/". The same pattern is
                // applied to every composed path below.
                String targetFolder = StringUtil2.EL(destination.l() + "/" + source.V() + "/", "\\/+", "/");
                using (ItemEnumerator<StorageItem> enumerator = nodes.a())
                {
                    while (enumerator.MoveNext())
                    {
                        StorageItem node = enumerator.Current;
                        // Only nodes for which N() holds are copied. The other nodes from the
                        // listing are skipped.
                        if (node.N())
                        {
                            // The node path and the source path's length go to StringHelper.S, and
                            // the result is appended to the target folder.
                            String relative = StringHelper.S(node.l(), sourcePath.Length);
                            String targetPath = StringUtil2.EL(targetFolder + relative, "\\/+", "/");
                            RewriteObject(node, new StorageItem(ConnectionType.GoogleCloudStorage, targetPath, node.V(), true));
                        }
                    }
                }
            }
            else
            {
                // The single-object branch places the copy directly under the destination path,
                // using source.V() as its name.
                RewriteObject(source, new StorageItem(ConnectionType.GoogleCloudStorage, StringUtil2.EL(destination.l() + "/" + source.V(), "\\/+", "/"), source.V(), true));
            }
        }

        /// <summary>
        /// Always throws; no request is made.
        /// </summary>
        public void MoveObject(StorageItem source, StorageItem destination)
        {
            throw new TimeParseException("The 'MOVE' operation is not supported for this storage.");
        }

        public void UploadObject(StorageItem item, BinaryValue content)
        {
            // A new GoogleCloudUploader is created per call, with the bucket, the item's l()
            // value, the content and item.P().
            new GoogleCloudUploader(context).Upload(bucketName, item.l(), content, item.P());
        }

        /// <summary>
        /// Calls GetCapturedHeaders on the handler and ignores its result, then calls Y() on the
        /// last stored processor; both steps are skipped when the reference is null.
        /// </summary>
        public void FlushStreams()
        {
            if (responseHandler != null)
            {
                responseHandler.GetCapturedHeaders();
            }
            if (processor != null)
            {
                processor.Y();
            }
        }

        public static ConnectionType[] GetNodeKinds()
        {
            return new ConnectionType[]
            {
            ConnectionType.GoogleCloudStorage
            };
        }

        /// <summary>
        /// Copies one object within the bucket through the JSON API's rewriteTo call. The API may
        /// answer with done=false and a rewriteToken, so the request is repeated with the latest
        /// token until the response reports done. The request body sets temporaryHold and
        /// eventBasedHold to false on the destination object.
        /// </summary>
        private void RewriteObject(StorageItem source, StorageItem destination)
        {
            String url = "https://storage.googleapis.com/storage/v1/b/" + 
                StringUtil2.TZ(bucketName) + "/o/" + StringUtil2.TZ(source.l()) + "/rewriteTo/b/" + 
                StringUtil2.TZ(bucketName) + "/o/" + StringUtil2.TZ(destination.l()) + 
                "?project=" + context.GetAttribute("ProjectId");
            HttpRequestSettings settings = new HttpRequestSettings(context.GetItem(), context.GetLogger());
            processor = new HttpRequestProcessor(settings);
            settings.SetAuthorization("Bearer " + context.GetAttribute("token"));
            settings.SetContentType("application/json");
            JsonPathWriter writer = new JsonPathWriter();
            writer.AddPathWithType("/json/temporaryHold", "false", JsonNodeKind<EmptyMarker>.m);
            writer.AddPathWithType("/json/eventBasedHold", "false", JsonNodeKind<EmptyMarker>.m);
            // The JSON body is handed to the processor once. Each loop pass reuses the same
            // processor and settings, changing only the URL.
            processor.P(writer.ToString());
            String rewriteToken = null;
            Boolean done;
            do
            {
                String requestUrl = url;
                // The first pass has no token, so it sends the bare URL. Later passes append the
                // escaped token from the previous response.
                if (!StringUtil2.Tk(rewriteToken))
                {
                    requestUrl = url + "&rewriteToken=" + StringUtil2.Tq(rewriteToken);
                }
                settings.SetUrl(requestUrl);
                String response = new EventAdapter().Y(processor);
                FormattedFileParser parser = new FormattedFileParser();
                parser.u(true);
                parser.E(response);
                parser.x();
                parser.OU("/json/done");
                // The loop ends once the /json/done value from this response evaluates true.
                done = StringUtil2.kd(StringUtil2.LV(parser.dp(), true), false);
                // The token is replaced only when the response carries one; otherwise the previous
                // token is sent again on the next pass.
                if (parser.OT("/json/rewriteToken"))
                {
                    parser.OU("/json/rewriteToken");
                    rewriteToken = StringUtil2.LV(parser.dp(), true);
                }
            }
            while (!done);
        }

        /// <summary>
        /// Runs one GET and streams the array found at itemPath into the receiver, one item at a
        /// time. It then returns the value at /json/nextPageToken. Loading of further pages is
        /// turned off, so the caller's loop drives paging. A new processor is built per page and
        /// never stored, so CloseStreams cannot reach list requests.
        /// </summary>
        private static String FetchPage(ConnectionContext connectionContext, String url, String itemPath, IContextReceiver receiver)
        {
            HttpRequestSettings settings = new HttpRequestSettings(connectionContext.GetItem(), connectionContext.GetLogger());
            settings.SetUrl(url);
            settings.SetAuthorization("Bearer " + connectionContext.GetItem().GetAttr("token"));
            settings.SetAccept("application/json");
            settings.SetContentType("application/json");
            String response = new EventAdapter().c(new HttpRequestProcessor(settings), "GET");
            JsonStream stream = new JsonStream(connectionContext.GetContext());
            stream.SetPageMarker("/json/nextPageToken");
            stream.SetLoadPages(false);
            stream.SetKeyPrefix(itemPath);
            stream.SetItemSink(receiver);
            stream.ParseText(response);
            return stream.GetPageValue();
        }

        /// <summary>
        /// Collects listing results: each object the JSON stream delivers becomes a StorageItem
        /// added to a list created from the connection's file filter.
        /// </summary>
        private sealed class ObjectListCollector : IContextReceiver
        {
            private readonly FilteredNodeList nodes;

            public ObjectListCollector(ConnectionContext connectionContext)
            {
                this.nodes = UriParser.BuildFileFilter(connectionContext);
            }

            public void SinkContext(MIRORELContext mirorelContext)
            {
                MIRORELItem output = mirorelContext.GetOutputItem();
                String name = output.GetAttr("name");
                // Example: for "a/b/c.txt", LastIndexOf gives 3 and the short name is taken from
                // index 4. A name with no slash is used whole.
                int slash = name.LastIndexOf("/");
                // Object names ending in "/" are treated as folder entries and all others as
                // files.
                Boolean isFile = !name.EndsWith("/");
                String shortName = slash != -1 ? StringHelper.S(name, slash + 1) : name;
                // A missing updated or timeCreated value is recorded as -1 rather than parsed.
                long updated = !StringUtil2.Tk(output.GetAttr("updated")) 
                    ? DateParser.F(output.GetAttr("updated")).Ey() : -1L;
                long created = !StringUtil2.Tk(output.GetAttr("timeCreated")) 
                    ? DateParser.F(output.GetAttr("timeCreated")).Ey() : -1L;
                this.nodes.Add(new StorageItem(ConnectionType.GoogleCloudStorage, name, shortName, isFile, updated, created));
            }

            public FilteredNodeList GetNodes()
            {
                return this.nodes;
            }
        }
    }
}
