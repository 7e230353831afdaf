/*
 * Lists, downloads and otherwise handles files on Azure Data Lake Storage Gen2, Azure Files and
 * Box, plus shared connection helpers. AdlsDirectoryLister pages through Data Lake listing
 * responses using the x-ms-continuation header and turns each parsed path into a StorageItem.
 * AzureFileProvider builds an AzureFileClient from connection properties, and BoxStorageProvider
 * calls the Box REST API, resolving paths to Box ids by search and then by browsing folders.
 * ConnectionSettings2 holds the listing-session, proxy, firewall, SSL and redacted-logging helpers
 * the clients share. TempFileCopyProvider wraps another StorageBase and copies by downloading to a
 * local temporary file and uploading it again.
 */
using System;
using System.IO;

using MelmeTro;

namespace OAuthClient {
  /// <summary>
  /// Lists one Data Lake directory by requesting pages and receiving each parsed path back through
  /// SinkContext, which appends to the shared results list.
  /// </summary>
  internal sealed class AdlsDirectoryLister : IContextReceiver {
    private readonly DataLakeRequest request;
    private readonly ConnectionContext context;
    /// <summary>
    /// Replaced at the start of every ListDirectory call and filled by SinkContext while pages are
    /// parsed, so overlapping listings on one instance would share and mix this list.
    /// </summary>
    private FilteredNodeList results;
    private readonly string rootPath;

    public AdlsDirectoryLister(DataLakeRequest request, ConnectionContext context, string rootPath) {
      this.request = request;
      this.context = context;
      this.rootPath = rootPath;
    }

    /// <summary>
    /// Each pass of the loop sends one GET, reads the next continuation token from the response
    /// headers and parses the body. The loop ends when a response carries no x-ms-continuation
    /// header.
    /// </summary>
    public FilteredNodeList ListDirectory(string directory) {
      this.results = UriParser.BuildFileFilter(context);
      string continuation = null;
      // No extra segment and no forced leading slash are requested, so the file system setting is
      // used as configured.
      string fileSystem = AdlsUrlHelper.BuildPath(this.context.GetUriSetting("ADLGen2FileSystem"), "", false);
      do
      {
          string url = this.context.GetUriSetting("ADLGen2Domain") + fileSystem + this.BuildQuery(directory, continuation, StringUtil2.kd(this.context.GetAttribute("IncludeSubDirectories"), false));
          string response = request.c(this.context.GetConnection(), this.context.GetItem(), url, this.context.GetUriSetting("ADLGen2Account"), "GET", null);

          // Cleared before the headers are read, so a response without the header ends the loop
          // instead of repeating the previous token.
          continuation = null;
          HeaderCollection headers = this.request.GetHeaders();
          if (headers != null && headers.ContainsKey("x-ms-continuation"))
          {
              continuation = (string)headers.k("x-ms-continuation");
          }
          // A new JsonStream is built for every page, with this lister as its item sink, so
          // entries under /json/paths/ are added to results as they are parsed.
          JsonStream stream = new JsonStream(context.GetContext());
          stream.SetItemSink(this);

          stream.k(response, "/json/paths/");
      }
      while (continuation != null);

      // When the results pass the yC, bf(0).g() and bf(0).l() checks against the requested
      // directory, a new list from BuildFileFilter is returned in place of the one collected.
      if (this.results.yC() == 1 && !this.results.bf(0).g() && StringUtil2.kC(this.results.bf(0).l(), directory)) {
        return UriParser.BuildFileFilter(context);
      }
      return this.results;
    }

    /// <summary>
    /// Builds the query string for one listing call. recursive comes from IncludeSubDirectories,
    /// with false as the default handed to kd, and resource and timeout are sent on every call.
    /// </summary>
    private string BuildQuery(string directory, string continuation, bool recursive) {
      // A directory of "/" becomes an empty string, so the root is listed without a directory
      // parameter.
      if (directory.Equals("/")) {
        directory = "";
      }
      ItemList<NameValuePair> parameters = new ItemList<NameValuePair>();
      parameters.Add(new NameValuePair("recursive", StringUtil2.Tc(recursive).ToLower()));
      parameters.Add(new NameValuePair("resource", "filesystem"));
      parameters.Add(new NameValuePair("timeout", "901"));
      // Only the branch with no continuation passes the directory through TrimTrailingSlash.
      // Follow-up pages send the directory as given, together with the token.
      if (!StringUtil2.Tk(directory) && !StringUtil2.Tk(continuation)) {
        parameters.Add(new NameValuePair("continuation", continuation));
        parameters.Add(new NameValuePair("directory", directory));
      }
      else if (!StringUtil2.Tk(directory)) {
        parameters.Add(new NameValuePair("directory", AdlsUrlHelper.TrimTrailingSlash(directory)));
      }
      else if (!StringUtil2.Tk(continuation)) {
        parameters.Add(new NameValuePair("continuation", continuation));
      }
      return ProviderUtilities.BuildQueryString(parameters);
    }

    /// <summary>
    /// Receives one parsed path entry. The entry's name is shortened using rootPath.Length and its
    /// leading separator is trimmed, so stored paths are relative to rootPath.
    /// </summary>
    public void SinkContext(MIRORELContext outputContext) {
      MIRORELItem item = outputContext.GetOutputItem();
      bool isDirectory = StringUtil2.kd(item.GetAttr("isDirectory"), false);
      string path = item.GetAttr("name");
      path = StringHelper.S(path, this.rootPath.Length);
      path = PathResolver.TrimLeadingSeparator(path);
      // The last element of segments becomes the display name, while path keeps the full relative
      // location.
      string[] segments = StringUtil2.EY(path, true, "/");
      string name = segments[segments.Length - 1];
      long modified = this.ParseTimestamp(item.GetAttr("lastmodified"));
      long created = this.ParseTimestamp(item.GetAttr("creationtime"));
      // Directories get a trailing "/" on their path and are flagged with !isDirectory, so files
      // and folders can be told apart later.
      this.results.Add(new StorageItem(ConnectionType.AdlsGen2, string.Concat(path, (isDirectory ? "/" : "")), name, !isDirectory, modified, created));
    }

    /// <summary>
    /// Returns -1 when the attribute value fails the Tk check, the same marker the other providers
    /// here use for a missing time.
    /// </summary>
    private long ParseTimestamp(string value) {
      if (!StringUtil2.Tk(value)) {
        return DateParser.F(value).Ey();
      }
      return -1;
    }
  }

  /// <summary>
  /// Stateless path and endpoint helpers for Data Lake URLs.
  /// </summary>
  internal sealed class AdlsUrlHelper {
    /// <summary>
    /// Only one trailing "/" or "\" is looked at, and any other path is returned unchanged.
    /// </summary>
    public static string TrimTrailingSlash(string path) {
      if (path.EndsWith("/") || path.EndsWith("\\")) {
        return StringHelper.S(path, 0, path.Length - 1);
      }
      return path;
    }

    /// <summary>
    /// Assembles three pieces before passing them to TZ. A "/" goes in front of path only when
    /// needsLeadingSlash is set and path does not already start with one. A separator goes before
    /// extra only when extra is non-empty and lacks its own leading "/". For example, path "fs" and
    /// extra "" give the pieces "fs", "", "".
    /// </summary>
    public static string BuildPath(string path, string extra, bool needsLeadingSlash) {
      return StringUtil2.TZ(StringUtil2.ut("{0}{1}{2}", new string[] { (needsLeadingSlash && !path.StartsWith("/") ? "/" : "") + path, extra.StartsWith("/") || extra.Length == 0 ? "" : "/", extra }));
    }

    public static string BuildEndpointUrl(string scheme, string account, string environment) {
      return StringUtil2.ut("http{0}://{1}.{2}/", new string[] { scheme.StartsWith("abfss://") ? "s" : "", account, AdlsUrlHelper.GetEndpoint(environment) });
    }

    /// <summary>
    /// Only USGOVT picks the government domain; every other environment value falls back to the
    /// global domain.
    /// </summary>
    private static string GetEndpoint(string environment) {
      if (StringUtil2.kC(environment, "USGOVT")) {
        return "dfs.core.usgovcloudapi.net";
      }
      return "dfs.core.windows.net";
    }
  }

  internal partial class AzureFileProvider : StorageBase, IStorage {
    /// <summary>
    /// Created in Configure, which the constructor calls, so every other method assumes it exists.
    /// </summary>
    private AzureFileClient client;
    private readonly ConnectionContext context;
    private readonly HttpResponseHandler handler;
    /// <summary>
    /// context is assigned before Configure runs, so inside Configure this.context and the
    /// connection argument are the same object.
    /// </summary>
    public AzureFileProvider(ConnectionContext context, HttpResponseHandler handler) {
      this.context = context;
      this.handler = handler;
      this.Configure(context);
    }

    /// <summary>
    /// The first path segment names the file share and the rest is the resource path inside it.
    /// Either part failing the Tk check stops the download with an exception before the client is
    /// touched.
    /// </summary>
    public void DownloadFile(StorageItem item) {
      string path = item.l();
      string share = PathResolver.GetFirstSegment(path, this.context.GetConnection());
      if (StringUtil2.Tk(share)) {
        throw new TimeParseException("Could not find Azure file share!");
      }
      string resourcePath = StringUtil2.uB(StringHelper.S(path, share.Length), '/');
      if (StringUtil2.Tk(resourcePath)) {
        throw new TimeParseException("Could not find resource path!");
      }
      // The share is set first, then the response handler is attached as the client's notice sink,
      // and only then is the resource requested.
      this.client.Y(share);
      this.client.SetInnerClient(this.handler);
      this.client.E(resourcePath);
    }

    /// <summary>
    /// Lists one folder of an Azure file share. It splits the path into share and relative path the
    /// same way DownloadFile does, but it does not require the relative path to be present.
    /// </summary>
    public FilteredNodeList ListFiles(StorageItem item) {
      string path = item.l();
      string share = PathResolver.GetFirstSegment(path, this.context.GetConnection());
      if (StringUtil2.Tk(share)) {
        throw new TimeParseException("Could not find Azure file share!");
      }
      string relativePath = StringUtil2.uB(StringHelper.S(path, share.Length), '/');
      this.client.Y(share);
      // folder is forced to end with "/" so child names can be appended directly to build their
      // full paths.
      string folder = path;
      if (!folder.EndsWith("/")) {
        folder = string.Concat(folder, "/");
      }
      FilteredNodeList nodes = UriParser.BuildFileFilter(this.context);
      try {
        // Repeats the client.u request for as long as client.V() passes the !Tk test, adding that
        // round's entries each time. Names that fail the Tk check are skipped, and a time that
        // fails it is stored as -1.
        do {
          this.client.u(relativePath);
          for (int i = 0; i < this.client.Y(); i++) {
            string name = this.client.a(i);
            if (!StringUtil2.Tk(name)) {
              long modified = (!StringUtil2.Tk(this.client.i(i)) ? DateParser.F(this.client.i(i)).Ey() : -1);
              nodes.Add(new StorageItem(this.context.GetConnectionType(), string.Concat(folder, name), name, this.client.V(i) == 0, modified));
            }
          }
        }
        while (!StringUtil2.Tk(this.client.V()));
      }
      catch (Exception exception) {
        // Every failure is logged. One whose wZ text contains "ResourceNotFound" is swallowed, so
        // the nodes gathered so far are returned, possibly none, and any other failure is rethrown
        // as TimeParseException.
        UriParser.LogError(this.context.GetLogger(), exception);
        if (!StringUtil2.wZ(exception).Contains("ResourceNotFound")) {
          throw new TimeParseException(exception);
        }
      }
      return nodes;
    }

    public static ConnectionType[] GetSupportedNodeTypes() {
      return new ConnectionType[] { ConnectionType.AzureFile };
    }

    /// <summary>
    /// The handler is optional, but the client is always expected to exist because the constructor
    /// created it.
    /// </summary>
    public void Disconnect() {
      if (this.handler != null) {
        this.handler.j();
      }
      this.client.l();
    }

    public bool CanDelete(StorageItem item) {
      return false;
    }

    public void CopyFile(StorageItem source, StorageItem target) {
      throw new TimeParseException("The 'COPY' operation is not supported for this storage.");
    }

    public void MoveFile(StorageItem source, StorageItem target) {
      throw new TimeParseException("The 'MOVE' operation is not supported for this storage.");
    }

    public void UploadFile(StorageItem target, BinaryValue data) {
      throw new TimeParseException("The 'UPLOAD' operation is not supported for this storage.");
    }

    public void Release() {
      if (this.handler != null) {
        this.handler.GetCapturedHeaders();
      }
      this.client.Dispose();
    }

    /// <summary>
    /// Sets the client's transport options, then account and credentials, then endpoint, security,
    /// proxy, firewall and SSL. A missing account throws before any credential is applied.
    /// </summary>
    private void Configure(ConnectionContext connection) {
      this.client = new AzureFileClient(connection);
      this.client.AddOption("FollowRedirects=1");
      // Timeout defaults to 60 when the property is absent or unusable, and HTTP keep-alive
      // defaults to true.
      this.client.S(StringUtil2.kW(this.context.GetConnectionProperty("Timeout"), 60));
      this.client.AddOption("KeepAlive=" + StringUtil2.Tc(StringUtil2.kd(connection.GetConnectionProperty("UseHTTPKeepAlive"), true)));
      this.client.AddOption("TransferredDataLimit=10000000");
      string authScheme = context.GetConnectionProperty("");
      string account = context.GetConnectionProperty("AzureStorageAccount");
      string accessKey = context.GetConnectionProperty("AzureAccessKey");
      string signature = context.GetConnectionProperty("AzureSharedAccessSignature");
      bool hasAuthScheme = StringUtil2.ET(new string[] { "AzureStorageSAS", "AccessKey" }, authScheme, true);
      if (StringUtil2.Tk(account)) {
        throw new TimeParseException("AzureStorageAccount is required to connect to Azure File Storage.");
      }
      this.client.t(account);
      // The access-key branch is taken when the first IsConsentNeeded check passes. Otherwise the
      // shared access signature branch is tried, and when neither check passes, connecting fails
      // with an error naming both properties.
      if (!AuthEndpoints.IsConsentNeeded(hasAuthScheme, "AccessKey", authScheme, accessKey)) {
        if (!AuthEndpoints.IsConsentNeeded(hasAuthScheme, "AzureStorageSAS", authScheme, signature)) {
          throw new TimeParseException("One of the following properties is required to authenticate with Azure Blob Storage: \r\nAzureAccessKey\r\nAzureSharedAccessSignature");
        }
        AuthEndpoints.RequireValue(signature, "AzureSharedAccessSignature");
        this.client.AddOption("SharedAccessSignature=" + signature);
      }
      else {
        AuthEndpoints.RequireValue(accessKey, "AzureAccessKey");
        // The key is checked with EG before it is applied, and any exception from that check is
        // reported as an invalid Base-64 key.
        try {
          StringUtil2.EG(accessKey);
        }
        catch (Exception) {
          throw new TimeParseException("The provided AzureAccessKey is not a valid Base-64 string.");
        }
        this.client.P(accessKey);
      }
      // The endpoint suffix is added after the credentials, and the shared ConnectionSettings2
      // setup runs last on the same client.
      SetEndpoint(this.client, connection);
      ConnectionSettings2.ConfigureSecurity(this.client, connection);
      ConnectionSettings2.ConfigureProxy(this.client, connection);
      ConnectionSettings2.ConfigureFirewall(this.client, connection);
      ConnectionSettings2.ConfigureSsl(this.client, connection);
    }

    private static void SetEndpoint(AzureFileClient client, ConnectionContext connection) {
      // The environment defaults to GLOBAL when the AzureEnvironment attribute gives nothing
      // through kq.
      string environment = StringUtil2.kq(connection.GetAttribute("AzureEnvironment"), "GLOBAL");

      string endpointSetting = ".core.windows.net";
      // USGOVT and USGOVTDOD share one suffix. GERMANY and CHINA each have their own, and any
      // other value keeps the global suffix.
      if (StringUtil2.kC(environment, "USGOVT") || StringUtil2.kC(environment, "USGOVTDOD")) {
        endpointSetting = ".core.usgovcloudapi.net";
      } else if (StringUtil2.kC(environment, "GERMANY")) {
        endpointSetting = ".core.cloudapi.de";
      }
      else if (StringUtil2.kC(environment, "CHINA")) {
        endpointSetting = ".core.chinacloudapi.cn";
      }
      client.AddOption("Endpoint=" + endpointSetting);
    }
  }

  /// <summary>
  /// HTTP client for Azure Files that also accepts the option, proxy, firewall and SSL settings
  /// from ConnectionSettings2 and sends certificate checks to CertificateChecker.
  /// </summary>
  internal sealed class AzureFileClient : ApiClientBase, ConnectionSettings2.IFirewallOptions, ConnectionSettings2.IProxyOptions, ConnectionSettings2.IOptionSink, ConnectionSettings2.ISslOptions {
    private readonly EvdeFen.Sql.ILogger logger;
    private readonly ConnectionContext context;
    private readonly ItemList<string> sensitiveParams;
    private readonly CertificateChecker certificateChecker;
    private INoticeSink noticeSink;
    public AzureFileClient(ConnectionContext context) {
      this.context = context;
      this.logger = context.GetLogger();
      this.certificateChecker = new CertificateChecker(this, context);
      // The list of sensitive URL parameters is read once here and reused by every OnLog call that
      // goes through LogRequest.
      this.sensitiveParams = ConnectionSettings2.GetSensitiveParams(context);
    }

    /// <summary>
    /// The cast throws InvalidCastException when the object is not an INoticeSink. Once this is
    /// set, OnLog sends messages to the sink and no longer to the logger.
    /// </summary>
    public void SetInnerClient(object sink) {
      this.noticeSink = (INoticeSink)sink;
      this.W(this.noticeSink);
    }

    /// <summary>
    /// With no notice sink attached, messages go through LogRequest, which can hide bodies and
    /// redact sensitive values before writing.
    /// </summary>
    public override void OnLog(int level, string message, string section) {
      if (this.noticeSink != null) {
        this.noticeSink.Ub(level, message, section);
        return;
      }
      ConnectionSettings2.LogRequest(this.context, this.sensitiveParams, this.logger, level, message, section);
    }

    public override void VerifyCertificate(byte[] certificate, string host, string subject, string issuer, bool[] accepted) {
      this.certificateChecker.ValidateCertificate(certificate, host, subject, issuer, accepted);
    }
  }

  internal partial class BoxStorageProvider : StorageBase, IStorage {
    private readonly ConnectionContext context;
    private readonly HttpResponseHandler handler;
    /// <summary>
    /// Replaced by every Execute call, so Disconnect and Release act only on the most recent
    /// processor.
    /// </summary>
    private HttpRequestProcessor processor;
    public BoxStorageProvider(ConnectionContext context, HttpResponseHandler handler) {
      this.context = context;
      this.handler = handler;
    }

    /// <summary>
    /// After resolution, content is fetched only when item.N() holds, the test FindBySearch pairs
    /// with the "file" type. The response goes to the shared handler.
    /// </summary>
    public void DownloadFile(StorageItem item) {
      item = this.ResolveItem(item);
      if (item != null && item.N()) {
        SendRequest(string.Concat("https://api.box.com/2.0/files/", item.c("Id"), "/content"), this.handler, "GET");
      }
    }

    /// <summary>
    /// Lists a folder by its Box id. An item that cannot be resolved, or that fails the g() test
    /// (paired with "folder"), yields a new list from BuildFileFilter instead.
    /// </summary>
    public FilteredNodeList ListFiles(StorageItem item) {
      item = this.ResolveItem(item);
      if (item == null || !item.g()) {
        return UriParser.BuildFileFilter(this.context);
      }
      BoxStorageProvider.BoxItemCollector collector = new BoxStorageProvider.BoxItemCollector(item.l(), this.context);
      // allPages is true, so every marker page is fetched into the same collector, and children
      // get the folder's path as their prefix.
      this.ListFolder(item.c("Id"), null, collector, true);
      return collector.GetResults();
    }

    public static ConnectionType[] GetSupportedNodeTypes() {
      return new ConnectionType[] { ConnectionType.Box };
    }

    public void Disconnect() {
      if (this.handler != null) {
        this.handler.j();
      }
      if (this.processor != null) {
        this.processor.j();
      }
    }

    /// <summary>
    /// Resolves the item and sends a DELETE to the files or folders endpoint based on item.N(). It
    /// returns true when that request raises no MIRORELException, and a MIRORELException is logged
    /// and turned into false.
    /// </summary>
    public bool CanDelete(StorageItem item) {
      try {
        item = this.ResolveItem(item);
        if (item != null) {
          this.SendRequest((item.N() ? "https://api.box.com/2.0/files" : "https://api.box.com/2.0/folders") + "/" + item.c("Id"), "DELETE");
          return true;
        }
      }
      catch (MIRORELException exception) {
        UriParser.LogError(this.context.GetLogger(), exception);
      }
      return false;
    }

    public void CopyFile(StorageItem source, StorageItem target) {
      throw new TimeParseException("The 'COPY' operation is not supported for this storage.");
    }

    public void MoveFile(StorageItem source, StorageItem target) {
      throw new TimeParseException("The 'MOVE' operation is not supported for this storage.");
    }

    public void UploadFile(StorageItem target, BinaryValue data) {
      throw new TimeParseException("The 'UPLOAD' operation is not supported for this storage.");
    }

    public void Release() {
      if (this.handler != null) {
        this.handler.GetCapturedHeaders();
      }
      if (this.processor != null) {
        this.processor.Y();
      }
    }

    /// <summary>
    /// Ensures the item carries a Box Id. Returns null when no lookup finds a match.
    /// </summary>
    private StorageItem ResolveItem(StorageItem item) {
      // An item whose path fails the Tk check is taken as the Box root and gets Id "0" without any
      // request.
      if (StringUtil2.Tk(item.l())) {
        item = new StorageItem(ConnectionType.Box, "", "", false);
        item.x("Id", "0");
        return item;
      }
      // An item that already has an Id is kept, and when it passes neither g() nor N(), its kind
      // is set to Unknown.
      if (!StringUtil2.Tk(item.c("Id"))) {
        if (!item.g() && !item.N()) {
          item.E(StorageItem.EntryKind.Unknown);
        }
      }
      else {
        ConnectionContext.Trace("Updating StorageNode's extra info by listing resources. BoxStorageSource.ID_EXTRA_INFO is missing. Ensure that you are using StorageNode(Storage storageSourceType, String absolutePath, Hashtable extraInfo) as the StorageNode's constructor.");
        // Without an Id, the item is found by search. The caller's path is copied onto the found
        // entry through D, because entries from the collector carry only the name.
        StorageItem found = this.FindBySearch(item);
        if (found != null) {
          found.D(item.l());
          item = found;
        }
        else {
          item = null;
        }
      }
      // The resolved item's path is given a trailing "/" before it is handed back.
      if (item != null) {
        string path = item.l();
        path = (path.EndsWith("/") ? path : string.Concat(path, "/"));
        item.D(path);
      }
      return item;
    }

    /// <summary>
    /// Finds an item by searching Box for its name, 200 results per page, and checks each hit's
    /// ancestor chain against the path segments. The deepest matching ancestor id found so far is
    /// kept in parentId and used to narrow later searches.
    /// </summary>
    private StorageItem FindBySearch(StorageItem item) {
      string parentId = null;
      string[] segments = StringUtil2.EY(item.l(), true, "/");
      ItemList<NameValuePair> query = new ItemList<NameValuePair>();
      // The search is limited to files or folders only when the item already passes N() or g().
      // Otherwise both types are searched.
      string type = (item.N() ? "file" : (item.g() ? "folder" : null));
      if (!StringUtil2.Tk(type)) {
        query.Add(new NameValuePair("type", type));
      }
      query.Add(new NameValuePair("fields", "id,name,type,created_at,modified_at,path_collection"));
      query.Add(new NameValuePair("content_types", "name"));
      query.Add(new NameValuePair("query", string.Concat("\"", item.V(), "\"")));
      query.Add(new NameValuePair("limit", StringUtil2.TE(200)));
      // offset and ancestor are single objects that stay in the query, so changing their h values
      // changes the next request without rebuilding the list.
      NameValuePair offset = new NameValuePair("offset", "0");
      query.Add(offset);
      NameValuePair ancestor = new NameValuePair("ancestor_folder_ids", parentId);
      try {
        FilteredNodeList found;
        do
        {
          // The ancestor filter is added only once a parent id is known, and it is added a single
          // time.
          if (!StringUtil2.Tk(parentId) && !query.Contains(ancestor)) {
            query.Add(ancestor);
          }
          BoxStorageProvider.BoxItemCollector collector = new BoxStorageProvider.BoxItemCollector(null, context);
          this.Execute(string.Concat("https://api.box.com/2.0/search", ProviderUtilities.BuildQueryString(query)), "/json/entries", collector, null, "GET");
          found = collector.GetResults();
          using (ItemEnumerator<StorageItem> entries = found.a()) {
            while (entries.MoveNext()) {
              StorageItem entry = entries.Current;
              // PathCollectionEntries is set by BoxItemCollector, and its positions line up with
              // the path segments, index 0 holding the top-level folder.
              ItemList<BoxStorageProvider.BoxPathEntry> pathEntries = (ItemList<BoxStorageProvider.BoxPathEntry>)entry.P().k("PathCollectionEntries");
              BoxStorageProvider.BoxPathEntry parent = new BoxStorageProvider.BoxPathEntry(parentId);
              int parentIndex = pathEntries.IndexOf(parent);
              // Once a parent id is known, hits that do not have it in their ancestor chain are
              // skipped. BoxPathEntry equality compares ids only, which lets an id-only entry
              // stand in for the lookup.
              if (!StringUtil2.Tk(parentId) && parentIndex == -1) {
                continue;
              }
              // Matching starts just below the known parent, or at the top when there is none. For
              // segments a, b, c.txt with parentId set to a's id, idx starts at 1 and compares b,
              // then c.txt.
              int idx = (parentIndex != -1 ? parentIndex + 1 : 0);
              while (idx < pathEntries.yC())
              {
                BoxStorageProvider.BoxPathEntry pathEntry = pathEntries.bf(idx);
                if (!StringUtil2.kC(segments[idx], pathEntry.name)) {
                  break;
                }
                // A match on the last segment means the whole path agrees, so this hit is the
                // answer. A shorter match only moves parentId deeper.
                if (idx == segments.Length - 1) {
                  return entry;
                }
                parentId = pathEntry.id;
                idx = idx + 1;
              }
            }
          }
          // If the ancestor filter already used the current parentId, the next page is requested
          // by adding 200 to the offset. If parentId went deeper, the search restarts at offset 0
          // under the new ancestor.
          if (StringUtil2.kC(ancestor.h, parentId)) {
            offset.h = StringUtil2.TE(StringUtil2.nc(offset.h) + 200);
          }
          else {
            offset.h = "0";
            ancestor.h = parentId;
          }
        }
        while (found.yC() >= 200);
      }
      catch (FilterCondition exception) {
        // A FilterCondition with code 429 ends the search quietly and moves on to browsing. Any
        // other code is rethrown.
        if (!StringUtil2.kC("429", exception.GetCode())) {
          throw;
        }
      }
      // Reached when the search pages run out or the search stops on code 429. Browsing starts
      // from the deepest ancestor found, or from the root.
      return this.FindByBrowsing(parentId, item);
    }

    /// <summary>
    /// Walks the path one segment at a time from folderId, reading a folder's pages until a child's
    /// name matches the segment. That child's Id becomes the folder for the next segment.
    /// </summary>
    private StorageItem FindByBrowsing(string parentId, StorageItem item) {
      string folderId = StringUtil2.kq(parentId, "0");
      string[] segments = StringUtil2.EY(item.l(), true, "/");
      StorageItem match;
      int depth = 0;
      do {
        string marker = null;
        match = null;
        do {
          BoxStorageProvider.BoxItemCollector collector = new BoxStorageProvider.BoxItemCollector(null, this.context);
          marker = this.ListFolder(folderId, marker, collector, false);
          using (ItemEnumerator<StorageItem> entries = collector.GetResults().a()) {
            while (entries.MoveNext()) {
              StorageItem entry = entries.Current;
              // Only the name is compared, so the first child with a matching name is taken
              // whether it is a file or a folder.
              if (!StringUtil2.kC(segments[depth], entry.V())) {
                continue;
              }
              folderId = entry.c("Id");
              match = entry;
              break;
            }
          }
        }
        while (!StringUtil2.Tk(marker) && match == null);
        // The walk stops at the last segment or at the first segment with no match, in which case
        // null is returned.
        depth++;
      }
      while (depth < segments.Length && match != null);
      return match;
    }

    /// <summary>
    /// Requests up to 1000 children per page using Box marker paging and returns the last marker
    /// seen. With allPages false, one page is fetched and the marker lets the caller continue.
    /// </summary>
    private string ListFolder(string folderId, string marker, IContextReceiver receiver, bool allPages) {
      do {
        ItemList<NameValuePair> parameters = new ItemList<NameValuePair>();
        parameters.Add(new NameValuePair("usemarker", "true"));
        parameters.Add(new NameValuePair("fields", "id,name,type,created_at,modified_at"));
        parameters.Add(new NameValuePair("limit", "1000"));
        if (!StringUtil2.Tk(marker)) {
          parameters.Add(new NameValuePair("marker", marker));
        }
        string url = string.Concat(new string[] { "https://api.box.com/2.0/folders/", folderId, "/items", ProviderUtilities.BuildQueryString(parameters) });
        marker = this.Execute(url, "/json/entries", receiver, null, "GET");
      }
      while (allPages && !StringUtil2.Tk(marker));
      return marker;
    }

    private string SendRequest(string url, string method) {
      return this.SendRequest(url, null, method);
    }

    private string SendRequest(string url, HttpResponseHandler responseHandler, string method) {
      return this.Execute(url, null, null, responseHandler, method);
    }

    /// <summary>
    /// Builds a fresh request with the bearer token from the "token" attribute and error paths for
    /// retry handling. With a receiver, the JSON response is parsed and its next_marker value
    /// returned; without one, the request is sent with method and null is returned.
    /// </summary>
    private string Execute(string url, string structure, IContextReceiver receiver, HttpResponseHandler responseHandler, string method) {
      HttpRequestSettings settings = new HttpRequestSettings(this.context.GetItem(), this.context.GetLogger());
      settings.SetUrl(url);
      settings.SetAuthorization(string.Concat("Bearer ", this.context.GetAttribute("token")));
      settings.SetAccept("application/json");
      VariableDictionary<string, string[]> errorPaths = new VariableDictionary<string, string[]>();
      errorPaths.S("errorcodepath", new string[] { "/json/code" });
      errorPaths.S("errormessagepath", new string[] { "/json/message" });
      settings.ConfigureRetryFromMap(errorPaths);
      // Kept in the field so Disconnect and Release can reach it. Here it is released in the
      // finally block after every call.
      this.processor = new HttpRequestProcessor(settings);
      try {
        if (responseHandler != null) {
          this.processor.B(responseHandler);
        }
        if (receiver != null) {
          // This branch always issues GET through EventAdapter, whatever method was passed.
          string response = (new EventAdapter()).c(this.processor, "GET");
          JsonStream stream = new JsonStream(this.context.GetContext());
          stream.SetPageMarker("/json/next_marker");
          // Automatic page loading is turned off so that callers drive paging through the returned
          // marker.
          stream.SetLoadPages(false);
          stream.SetKeyPrefix(structure);
          stream.SetItemSink(receiver);
          stream.ParseText(response);
          return stream.GetPageValue();
        }
        this.processor.V(method);
      }
      finally {
        this.processor.Y();
      }
      return null;
    }

    /// <summary>
    /// Turns parsed Box entries of type file or folder into StorageItems under a fixed parent path.
    /// Other types are ignored.
    /// </summary>
    private sealed class BoxItemCollector : IContextReceiver {
      private readonly string parentPath;
      private readonly FilteredNodeList results;

      public BoxItemCollector(string parentPath, ConnectionContext context) {
        // A null parent path becomes "" through kq, so search results carry only the bare name
        // until ResolveItem copies the caller's path on.
        this.parentPath = StringUtil2.kq(parentPath, "");
        this.results = UriParser.BuildFileFilter(context);
      }

      public FilteredNodeList GetResults() {
        return this.results;
      }

      public void SinkContext(MIRORELContext outputContext) {
        MIRORELItem item = outputContext.GetOutputItem();

        if (StringUtil2.kC(item.GetAttr("type"), "file") || StringUtil2.kC(item.GetAttr("type"), "folder")) {
          string id = item.GetAttr("Id");
          string name = item.GetAttr("name");
          string path = this.parentPath + name;

          long modified = !StringUtil2.Tk(item.GetAttr("modified_at")) ? DateParser.F(item.GetAttr("modified_at")).Ey() : -1L;
          long created = !StringUtil2.Tk(item.GetAttr("created_at")) ? DateParser.F(item.GetAttr("created_at")).Ey() : -1L;

          ItemList<BoxStorageProvider.BoxPathEntry> pathEntries = null;
          string totalCount = item.GetAttr("path_collection.total_count");
          if (!StringUtil2.Tk(totalCount)) {
            string prefix = "path_collection.entries.";
            int count = StringUtil2.nc(totalCount);
            pathEntries = new ItemList<BoxStorageProvider.BoxPathEntry>();
            // Reads path_collection entries at indexes 1 through total_count minus one, then
            // appends the item itself, so the list ends with the item's own id and name.
            for (int i = 1; i < count; i++)
            {
                pathEntries.Add(new BoxStorageProvider.BoxPathEntry(item.GetAttr(string.Concat(prefix, "id"), i), item.GetAttr(string.Concat(prefix, "name"), i)));
            }
            pathEntries.Add(new BoxStorageProvider.BoxPathEntry(id, name));
          }

          StorageItem entry = new StorageItem(ConnectionType.Box, path, name, StringUtil2.kC(item.GetAttr("type"), "file"), modified, created);
          entry.x("Id", id);
          if (pathEntries != null) {
            entry.P().t("PathCollectionEntries", pathEntries);
          }
          this.results.Add(entry);
        }
      }
    }

    /// <summary>
    /// One step of a Box ancestor chain. name can be null when an entry is built only to look up an
    /// id.
    /// </summary>
    private sealed class BoxPathEntry {
      public readonly string id;
      public string name;

      public BoxPathEntry(string id) {
        this.id = id;
      }

      public BoxPathEntry(string id, string name) {
        this.id = id;
        this.name = name;
      }

      /// <summary>
      /// Two entries are equal when their ids pass kC, and names are ignored, so lookups by an
      /// id-only entry work.
      /// </summary>
      public override bool Equals(object other) {
        if (!(other is BoxStorageProvider.BoxPathEntry)) {
          return false;
        }
        BoxStorageProvider.BoxPathEntry entry = (BoxStorageProvider.BoxPathEntry)other;
        return StringUtil2.kC(this.id, entry.id);
      }
    }
  }

  internal sealed class ConnectionSettings2 {
    /// <summary>
    /// Lists one directory through a listing session. directory is normalized to end in "/", and
    /// the session gets the same value with a leading "/" added. Child paths use the normalized
    /// value without the leading slash: "docs" lists "/docs/" and yields "docs/a.txt" and
    /// "docs/sub/".
    /// </summary>
    public static FilteredNodeList ListDirectory(ConnectionSettings2.IFileListingSession session, ConnectionContext context, HttpResponseHandler handler, string directory) {
      // The progress sink is detached while listing and always given back to the handler in
      // finally, even when the listing throws.
      session.SetProgressSink(null);
      FilteredNodeList nodes;
      try {
        nodes = UriParser.BuildFileFilter(context);
        directory = (directory.EndsWith("/") ? directory : string.Concat(directory, "/"));
        session.ChangeDirectory((directory.StartsWith("/") ? directory : string.Concat("/", directory)));
        session.BeginListing();
        int count = session.GetEntryCount();
        for (int i = 0; i < count; i++) {
          string name = session.GetEntryName(i);
          bool isDirectory = session.IsDirectory(i);
          string path = directory + name;
          if (isDirectory) {
            path = string.Concat(path, "/");
          }
          long modified = (!StringUtil2.Tk(session.GetModifiedTime(i)) ? DateParser.F(session.GetModifiedTime(i)).Ey() : -1);
          long created = (!StringUtil2.Tk(session.GetCreatedTime(i)) ? DateParser.F(session.GetCreatedTime(i)).Ey() : -1);
          nodes.Add(new StorageItem(context.GetConnectionType(), path, name, !isDirectory, modified, created));
        }
      }
      finally {
        session.SetProgressSink(handler);
      }
      return nodes;
    }

    /// <summary>
    /// Points the session at the item's folder and file name, attaches the progress handler and
    /// calls Finish. Every failure comes out as a MIRORELException.
    /// </summary>
    public static void UploadFile(ConnectionSettings2.IFileListingSession session, HttpResponseHandler handler, StorageItem item) {
      try {
        ConnectionSettings2.ChangeDirectory(session, ConnectionSettings2.RemoveTrailingSlash(item.l()));
        session.SetProgressSink(handler);
        session.Finish();
      }
      catch (Exception exception) {
        // Text containing "please specify a remote file" is reported as a missing remote file. Any
        // other failure keeps its own text.
        if (StringUtil2.wZ(exception).ToLower().Contains("please specify a remote file")) {
          throw new MIRORELException("", "Remote file was not found.");
        }
        throw new MIRORELException("", StringUtil2.wZ(exception));
      }
    }

    /// <summary>
    /// Splits a path at its last "/" into folder and file name. A path with no "/" goes to folder
    /// "/" with the whole path as the file name. A path ending in "/" sets the file name to "". The
    /// folder always reaches the session with a leading "/".
    /// </summary>
    public static void ChangeDirectory(ConnectionSettings2.IFileListingSession session, string path) {
      string folder = "/";
      string fileName = path;
      if (path.Contains("/")) {
        int index = path.LastIndexOf("/");
        folder = StringHelper.S(path, 0, index);
        fileName = (index + 1 != path.Length ? StringHelper.S(path, index + 1) : "");
      }
      if (!folder.StartsWith("/")) {
        folder = string.Concat("/", folder);
      }
      session.ChangeDirectory(folder);
      session.SetFileName(fileName);
    }

    /// <summary>
    /// Nothing is changed unless firewall_server is set. The port defaults to 0, and a password is
    /// applied only together with a user.
    /// </summary>
    public static void ConfigureFirewall(ConnectionSettings2.IFirewallOptions options, ConnectionContext context) {
      string server = context.GetAttribute("firewall_server");
      if (!StringUtil2.Tk(server)) {
        int port = context.GetIntAttribute("firewall_port", 0);
        string user = context.GetAttribute("firewall_user");
        string password = context.GetAttribute("firewall_password");
        string type = context.GetAttributeOrDefault("firewall_type", "");
        options.ClearFirewall();
        options.SetFirewallHost(server);
        options.SetFirewallPort(port);
        if (!StringUtil2.Tk(user)) {
          options.SetFirewallUser(user);
          options.SetFirewallPassword(password);
        }
        // The names none, tunnel, socks4 and socks5 map to types 0 through 3. A firewall_type
        // matching none of them leaves the type unset.
        if (StringHelper.i(type, "none")) {
          options.SetFirewallType(0);
          return;
        }
        if (StringHelper.i(type, "tunnel")) {
          options.SetFirewallType(1);
          return;
        }
        if (StringHelper.i(type, "socks4")) {
          options.SetFirewallType(2);
          return;
        }
        if (StringHelper.i(type, "socks5")) {
          options.SetFirewallType(3);
        }
      }
    }

    /// <summary>
    /// UseInternalSecurityAPI wins over UseManagedSecurityAPI when both are set.
    /// </summary>
    public static void ConfigureSecurity(ConnectionSettings2.IOptionSink options, ConnectionContext context) {
      if (StringUtil2.kd(context.GetAttribute("UseInternalSecurityAPI"), false)) {
        options.AddOption("UseInternalSecurityAPI=true");
      }
      else if (StringUtil2.kd(context.GetAttribute("UseManagedSecurityAPI"), false)) {
        options.AddOption("UseManagedSecurityAPI=true");
      }
      // -1 means Verbosity was not given, and then no LogLevel option is added.
      int verbosity = StringUtil2.kW(context.GetAttribute("Verbosity"), -1);
      if (verbosity > -1) {
        options.AddOption("LogLevel=" + ConnectionSettings2.MapToLogLevel(verbosity));
      }
    }

    /// <summary>
    /// SSLIncludeCertChain is always set. The server certificate value comes from SSLServerCert and
    /// SSLCert through kq, and "*" accepts any server certificate instead of loading one.
    /// </summary>
    public static void ConfigureSsl(ConnectionSettings2.ISslOptions options, ConnectionContext context) {
      options.AddOption("SSLIncludeCertChain=true");
      string serverCert = StringUtil2.kq(context.GetAttribute("SSLServerCert"), context.GetAttribute("SSLCert"));
      if (!StringUtil2.Tk(serverCert)) {
        if (serverCert.Equals("*")) {
          options.AddOption("AcceptAnyServerCert=true");
        }
        else {
          // loaded starts true, so SetServerCertificate is tried only when the cT check passed and
          // loading it as a file then threw.
          bool loaded = true;
          if (StringUtil2.cT(serverCert)) {
            try {
              options.LoadCertificateFile(serverCert);
            }
            catch (Exception exception) {
              loaded = false;
              if (context.GetLogger() != null) {
                context.GetLogger().Log(4, LogCategory.SslCertificate, "[FTP] SSLServerCert File: " + StringUtil2.wZ(exception), new object[0]);
              }
            }
          }
          if (!loaded) {
            try {
              options.SetServerCertificate(9, StringUtil2.kL(serverCert, false), "", "*");
            }
            catch (Exception exception1) {
              if (context.GetLogger() != null) {
                context.GetLogger().Log(4, "[FTP]", string.Concat("[SSL |Certif] SSLServerCert Encoded: ", StringUtil2.wZ(exception1)), "SSL ", "Certif");
              }
            }
          }
          // The CA option is tried for every value other than "*". Like the steps above, a failure
          // here is only logged at level 4 when a logger exists, never thrown.
          try {
            options.AddOption("SSLServerCACerts=" + StringUtil2.kL(serverCert, false));
          }
          catch (Exception exception2) {
            if (context.GetLogger() != null) {
              context.GetLogger().Log(4, "[FTP]", string.Concat("[SSL |Certif] SSLServerCACert: ", StringUtil2.wZ(exception2)), "SSL ", "Certif");
            }
          }
        }
      }
      if (!StringUtil2.Tk(context.GetAttribute("SSLClientCert"))) {
        int certType = StringUtil2.Ix(context.GetAttribute("SSLClientCertType"));
        string clientCert = context.GetAttribute("SSLClientCert");
        string password = context.GetAttributeOrDefault("SSLClientCertPassword", "");
        string subject = context.GetAttributeOrDefault("SSLClientCertSubject", "*");
        // An SSLClientCertType that Ix turns into -1 stops the connection with an error quoting
        // the given value.
        if (certType == -1) {
          throw new MIRORELException("", string.Concat("The SSLClientCertType value '", context.GetAttribute("SSLClientCertType"), "' is invalid."));
        }
        options.SetClientCertificate(certType, clientCert, password, subject);
      }
    }

    /// <summary>
    /// The proxy is configured only when proxy_server is set and proxy_auto is not "true", in any
    /// letter case. The port defaults to 0, and SetProxyAutoDetect is never called here.
    /// </summary>
    public static void ConfigureProxy(ConnectionSettings2.IProxyOptions options, ConnectionContext context) {
      string sslType = "auto";
      string server = context.GetAttribute("proxy_server");
      string autoDetect = context.GetAttributeOrDefault("proxy_auto", "false").ToLower();
      if (!StringUtil2.Tk(server) && !autoDetect.Equals("true")) {
        string user = context.GetAttribute("proxy_user");
        string password = context.GetAttribute("proxy_password");
        string authToken = context.GetAttribute("proxy_authtoken");
        string authScheme = context.GetAttribute("");
        string configuredSslType = context.GetAttribute("proxy_ssltype");
        if (configuredSslType != null) {
          sslType = configuredSslType;
        }
        options.SetProxy(server, context.GetIntAttribute("proxy_port", 0));
        if (!StringUtil2.Tk(authScheme)) {
          options.SetProxyAuthScheme(authScheme.ToUpper());
        }
        if (!StringUtil2.Tk(user)) {
          options.SetProxyUser(user);
        }
        if (!StringUtil2.Tk(password)) {
          options.SetProxyPassword(password);
        }
        if (!StringUtil2.Tk(authToken)) {
          options.AddOption(string.Concat("ProxyAuthorization=", authToken));
        }
        options.SetProxyType(ConnectionSettings2.ParseProxySslType(sslType));
      }
    }

    /// <summary>
    /// Maps the verbosity setting onto the client's log levels: 0 or 1 gives 0, 2 gives 1, and 3 or
    /// more gives 3.
    /// </summary>
    public static int MapToLogLevel(int verbosity) {
      if (verbosity <= 1) {
        return 0;
      }
      if (verbosity != 2) {
        return 3;
      }
      return 1;
    }

    /// <summary>
    /// Maps client levels back to logger levels: 0 or less gives 1, 1 gives 2, anything else 3. For
    /// example, verbosity 2 becomes LogLevel 1, and messages at level 1 are logged at level 2.
    /// </summary>
    public static int MapFromLogLevel(int level) {
      if (level <= 0) {
        return 1;
      }
      if (level != 1) {
        return 3;
      }
      return 2;
    }

    /// <summary>
    /// direction is not used, and every message is logged at level 3 under the Ftp category.
    /// </summary>
    public static void LogMessage(EvdeFen.Sql.ILogger logger, int direction, string message) {
      if (logger != null) {
        logger.Log(3, LogCategory.Ftp, message, new object[0]);
      }
    }

    /// <summary>
    /// Writes one client log message, dropping request or response bodies when the matching hiding
    /// flag is set. A MIRORELException raised while logging is swallowed, so logging never throws
    /// that type.
    /// </summary>
    public static void LogRequest(ConnectionContext context, ItemList<string> sensitiveParams, EvdeFen.Sql.ILogger logger, int level, string message, string section) {
      if (logger == null) {
        return;
      }

      try {
        bool hideRequest = StringUtil2.kd(context.GetConnectionProperty("hidingrequest"), false);
        bool hideResponse = StringUtil2.kd(context.GetConnectionProperty("hidingresponse"), false);
        if ((!hideRequest || !StringUtil2.kC(section, "RequestBody")) && (!hideResponse || !StringUtil2.kC(section, "ResponseBody"))){

          bool encodeAttributes = StringUtil2.kd(context.GetConnectionProperty("encodingsensitiveattributes"), false);
          bool encodePostData = StringUtil2.kd(context.GetConnectionProperty("encodingsensitivepostdata"), false);
          // Info and header sections are always redacted. The request body is redacted only with
          // encodingsensitivepostdata, and the response body only with
          // encodingsensitiveattributes.
          if (StringUtil2.kC(section, "Info") || StringUtil2.kC(section, "RequestHeaders") || StringUtil2.kC(section, "ResponseHeaders") || StringUtil2.kC(section, "RequestBody") && encodePostData || StringUtil2.kC(section, "ResponseBody") && encodeAttributes) {
            Redactor redactor = new Redactor();
            redactor.AddKeys(sensitiveParams);
            message = redactor.RedactWith(message, null, Redactor.SensitiveHeaders);
          }
          logger.Log(ConnectionSettings2.MapFromLogLevel(level), LogCategory.Http, message, new object[0]);
        }
      }
      catch (MIRORELException) {
      }
    }

    /// <summary>
    /// The list is built from the comma-separated sensitiveurlparams attribute, and an empty list
    /// is returned when the attribute is not set.
    /// </summary>
    public static ItemList<string> GetSensitiveParams(ConnectionContext context) {
      if (!StringUtil2.Tk(context.GetAttribute("sensitiveurlparams"))) {
        return StringUtil2.Uq(StringUtil2.LN(context.GetAttribute("sensitiveurlparams"), ","));
      }
      return new ItemList<string>();
    }

    /// <summary>
    /// The names auto, always, never and tunnel map to 0 through 3, in any letter case, and an
    /// unknown name falls back to 0, the same as auto.
    /// </summary>
    private static int ParseProxySslType(string sslType) {
      sslType = sslType.ToLower();
      if (sslType.Equals("auto")) {
        return 0;
      }
      if (sslType.Equals("always")) {
        return 1;
      }
      if (sslType.Equals("never")) {
        return 2;
      }
      if (sslType.Equals("tunnel")) {
        return 3;
      }
      return 0;
    }

    /// <summary>
    /// Only a single trailing "/" is considered.
    /// </summary>
    public static string RemoveTrailingSlash(string path) {
      if (!path.EndsWith("/")) {
        return path;
      }
      return StringHelper.S(path, 0, path.Length - 1);
    }

    /// <summary>
    /// Base for the proxy and SSL option interfaces, so ConfigureSecurity can accept any client
    /// that takes string options.
    /// </summary>
    internal interface IOptionSink {
      string AddOption(string option);
    }

    internal interface IProxyOptions : ConnectionSettings2.IOptionSink {
      void SetProxy(string server, int port);
      void SetProxyAuthScheme(string scheme);
      void SetProxyUser(string user);
      void SetProxyPassword(string password);
      void SetProxyType(int type);
      void SetProxyAutoDetect(bool autoDetect);
    }

    /// <summary>
    /// Per-session listing and transfer operations. ListDirectory calls ChangeDirectory, then
    /// BeginListing, and only then reads entries by index.
    /// </summary>
    internal interface IFileListingSession {
      void Finish();
      void Reset();
      void SetDownloadSink(BinaryValue sink);
      void SetUploadSink(BinaryValue sink);
      void SetProgressSink(object sink);
      void BeginListing();
      int GetEntryCount();
      bool IsDirectory(int index);
      string GetEntryName(int index);
      string GetModifiedTime(int index);
      string GetCreatedTime(int index);
      void ChangeDirectory(string path);
      void SetFileName(string fileName);
      void Abort();
      void Dispose();
    }

    internal interface ISslOptions : ConnectionSettings2.IOptionSink {
      void SetClientCertificate(int type, string store, string password, string subject);
      void LoadCertificateBytes(byte[] certificate);
      void LoadCertificateFile(string path);
      void SetServerCertificate(int type, string store, string password, string subject);
      void SetSslMode(int mode);
    }

    internal interface IFirewallOptions {
      void ClearFirewall();
      void SetFirewallHost(string host);
      void SetFirewallPort(int port);
      void SetFirewallUser(string user);
      void SetFirewallPassword(string password);
      void SetFirewallType(int type);
    }
  }

  /// <summary>
  /// Checks server certificates against the SSLServerCert or SSLCert value read once at
  /// construction, then hands the result to the thread's log writer.
  /// </summary>
  internal sealed class CertificateChecker {
    private ConnectionSettings2.IOptionSink options;
    private EvdeFen.Sql.ILogger logger;
    private ILogWriter logWriter;
    private string serverCert;

    public CertificateChecker(ConnectionSettings2.IOptionSink options, ConnectionContext context) {
      this.options = options;
      this.logger = context.GetLogger();
      this.logWriter = context.GetThreadSettings();
      this.serverCert = StringUtil2.kq(context.GetAttribute("SSLServerCert"), context.GetAttribute("SSLCert"));
    }

    /// <summary>
    /// accepted works as an in-and-out flag, and only its first element is read or written.
    /// </summary>
    public void ValidateCertificate(byte[] certificate, string host, string subject, string issuer, bool[] accepted) {
      // Validation is skipped when the log writer reports an open log or the certificate is
      // already accepted. A MIRORELException during validation leaves accepted[0] as it was.
      if (!this.logWriter.IsLogOpen() && !accepted[0]) {
        try
        {
            accepted[0] = CertificateValidator.ValidateWithConfig(this.serverCert, this.logger, certificate, false);
        }
        catch (MIRORELException) {
        }
      }
      // Runs on every call, whether or not validation took place.
      this.logWriter.WriteLog(this.logger, certificate, this.options, accepted);
    }
  }

  internal partial class TempFileCopyProvider : StorageBase, IStorage {
    /// <summary>
    /// Every operation except CopyFile is passed straight to this inner storage.
    /// </summary>
    private readonly StorageBase inner;
    private readonly HttpResponseHandler handler;
    private readonly ConnectionContext context;
    public TempFileCopyProvider(StorageBase inner, HttpResponseHandler handler, ConnectionContext context) {
      this.inner = inner;
      this.handler = handler;
      this.context = context;
    }

    public void DownloadFile(StorageItem item) {
      this.inner.DownloadFile(item);
    }

    public FilteredNodeList ListFiles(StorageItem item) {
      return this.inner.ListFiles(item);
    }

    public void Disconnect() {
      this.inner.Disconnect();
    }

    public bool CanDelete(StorageItem item) {
      return this.inner.CanDelete(item);
    }

    /// <summary>
    /// Copies in two steps: the source is downloaded into a local temporary file, then that file is
    /// uploaded under the target. A failure in either step is logged and rethrown as
    /// TimeParseException.
    /// </summary>
    public void CopyFile(StorageItem source, StorageItem target) {
      // Built from the c() and q() pieces and the source's last name segment, so separators in the
      // source name cannot add folders to the local path.
      string tempFile = string.Concat(StringUtil2.c(), "\\", StringUtil2.q(), "_", TempFileCopyProvider.GetLocalFileName(source.V()));
      IDataStream previousStream = this.handler.GetCookieValues();
      BinaryValue input = null;
      OutputStreamSink output = null;
      try {
        output = new OutputStreamSink(tempFile);
        this.handler.W(output);
        this.DownloadFile(source);
      }
      catch (Exception exception) {
        UriParser.LogError(this.context.GetLogger(), exception);
        throw new TimeParseException(StringUtil2.wZ(exception));
      }
      finally {
        // The handler's earlier value from GetCookieValues is handed back through W even when the
        // download fails, and the temporary output is then closed. A close failure is only logged.
        this.handler.W(previousStream);
        try {
          if (output != null) {
            output.CloseSource();
          }
        }
        catch (IOException ioException) {
          UriParser.LogError(this.context.GetLogger(), ioException);
        }
      }
      try {
        // The source name is joined onto the target's path with "/" before uploading. The upload
        // goes through this class's UploadFile, which passes it to the inner storage.
        target.D(string.Concat(target.l(), "/", source.V()));
        input = new BinaryInputStream(tempFile);
        this.UploadFile(target, input);
      }
      catch (Exception exception1) {
        UriParser.LogError(this.context.GetLogger(), exception1);
        throw new TimeParseException(StringUtil2.wZ(exception1));
      }
      finally {
        try {
          if (input != null) {
            input.nyK();
          }
        }
        catch (IOException ioException1) {
          UriParser.LogError(this.context.GetLogger(), ioException1);
        }
        StringUtil2.ch(tempFile);
      }
    }

    public void MoveFile(StorageItem source, StorageItem target) {
      this.inner.MoveFile(source, target);
    }

    /// <summary>
    /// Returns the part after the last "/", "\" or ":", so "a/b:c.txt" gives "c.txt". Null or empty
    /// names are returned unchanged.
    /// </summary>
    private static string GetLocalFileName(string name) {
      if (string.IsNullOrEmpty(name)) {
        return name;
      }
      int index = name.LastIndexOfAny(new char[] { '/', '\\', ':' });
      return index >= 0 ? name.Substring(index + 1) : name;
    }

    public void UploadFile(StorageItem target, BinaryValue data) {
      this.inner.UploadFile(target, data);
    }

    public void Release() {
      this.inner.Release();
    }
  }
}
