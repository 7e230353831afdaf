/*
 * Holds the state that script commands share for one request. This state is a table of named
 * items, separate stacks for current input, output, data and callback, an object table keyed by
 * upper-cased names, and the ResourceSettings that shape the response. The constructor seeds the
 * reserved items "_input", "_output" and "_meta" plus helper items, and pushes them so the
 * GetCurrent methods have values from the start. Execute and RunCommand push caller-supplied
 * items, run the work, and pop in a finally block so the stacks stay balanced when the work
 * throws. ProcessInputParameters turns "@"-prefixed inputs into option settings. The child and
 * clone methods build fresh contexts that copy the object table and listener.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SqlFunctions {
	// This class keeps track of information that is kept for the duration of the
	// request.
	internal sealed class RequestContext {
		/// <summary>
		/// Seeded in the constructor with the request callback; PushCallback and PopCallback change
		/// it around nested executions.
		/// </summary>
		private ObjectStack callbackStack;
		
		private RequestHost host;
		
		internal IRequestListener listener;
		
		private ObjectStack inputStack;
		
		/// <summary>
		/// Table of every named AttributeItem; names starting with '_' are reserved and are created
		/// only through GetOrCreateInput or the constructor.
		/// </summary>
		internal SynchronizedHashtable items;
		
		internal SynchronizedHashtable variables = new SynchronizedHashtable();
		
		/// <summary>
		/// Stays "\n" unless the constructor finds a current HTTP host, in which case it becomes
		/// "&lt;br/&gt;".
		/// </summary>
		internal string newline = "\n";
		
		public ResourceSettings options = new ResourceSettings();
		
		internal SynchronizedHashtable parameters = new SynchronizedHashtable();
		
		internal string defaultValue = "";
		
		internal SynchronizedHashtable localValues = new SynchronizedHashtable();
		
		private SynchronizedHashtable objects = new SynchronizedHashtable();
		
		private ObjectStack outputStack;
		
		private ObjectStack dataStack;
		
		/// <summary>
		/// Written only through SetStage; InfoCommand sets it from its element before notifying the
		/// listener.
		/// </summary>
		internal int stage;
		
		private DataSource dataSource;
		
		/// <summary>
		/// Overwritten by the constructor. Mode 8 skips the HTTP host lookup, and mode 7 alone adds
		/// the "_settings" item.
		/// </summary>
		private int operationMode = 8;

    internal bool isCancelled = false;
    internal ConfigurationSource configuration;
    public DataStream inputStream;
    internal ServiceResolver resolver ;
    public ErrorLogger contextCache;
    /// <summary>
    /// Gets a null entry first, then, outside mode 8, either the application name or a value from
    /// the HTTP host; ExecuteNamed reads it as a string.
    /// </summary>
    internal ObjectStack hostCallbacks;
    /// <summary>
    /// Must be set at construction time of this object
    /// </summary>
    internal DataStream requestStream = null;
    internal EventQueue dispatcher;

    /// <summary>
    /// Order matters here: host services and the data source are set before init runs, and the
    /// reserved items exist before any helper item is built with this context.
    /// </summary>
    public RequestContext(RequestHost instance, IFeedBase callback, DataStream inPayload, DataStream outPayload, DataSource source, int OperationMode) {
      this.host = instance;
      this.dataSource = source;
      operationMode = OperationMode;
      contextCache = instance.GetCache();
      configuration = instance.GetConfiguration();
      dispatcher = instance.GetDispatcher();
      resolver = new ServiceResolver();
      // GetStoredStream and GetInputStream return whatever is stored here, which is the outPayload
      // argument.
      SetRequestStream(outPayload);
      inputStream = inPayload;
      items = new SynchronizedHashtable();
      inputStack = new ObjectStack();
      outputStack = new ObjectStack();
      dataStack = new ObjectStack();
      this.callbackStack = new ObjectStack();
      hostCallbacks = new ObjectStack();
      hostCallbacks.r(null);
      AttributeItem _input = GetOrCreateInput("_input");
      GetItems().Put("_input", _input);
      AttributeItem _meta = GetOrCreateInput("_meta");
      AttributeItem _output = GetOrCreateInput("_output");
      // _output gets _input as its parent, and is then pushed as both current input and current
      // output, while _meta becomes the current data.
      _output.AddParent(_input);
      GetItems().Put("_output", _output);
      PushInput(_output);
      PushOutput(_output);
      PushData(_meta);
      this.callbackStack.r(callback);
      // Outside mode 8, a missing HTTP host adds the application name to hostCallbacks. A present
      // host adds its request items, "_session" only when requestInfo.X() is non-null, and
      // switches newline to "<br/>".
      if (!IsMode(8)) {

        HttpContext requestInfo = HostLocator.GetCurrentHost();
        if (requestInfo == null) {
          hostCallbacks.r(instance.GetApplicationName());
        } else {
          newline = "<br/>";
          GetItems().Put("_httpheaders", requestInfo.K("_httpheaders", this));
          GetItems().Put("_request", requestInfo.K("_request", this));
          GetItems().Put("_response", requestInfo.K("_response", this));
          GetItems().Put("_cookies", requestInfo.K("_cookies", this));
          if (requestInfo.X() != null)
            GetItems().Put("_session", requestInfo.K("_session", this));
          hostCallbacks.r(requestInfo.j("~"));
        }
      }
      {
        // wrap up http headers
        ConnectionItem _httpheaders = new ConnectionItem(this);
        GetItems().Put(ConnectionItem.LogItemName, _httpheaders);
      }
      {
        // wrap up http method
        AboutItem httpMethod = new AboutItem(this);
        GetItems().Put("_about", httpMethod);
      }
      {
        // wrap up context
        ContextItem ctx = new ContextItem(this);
        GetItems().Put("_context", ctx);
      }

      {
        ReportItem hTTP = new ReportItem(this);
        GetItems().Put(ReportItem.ProfileItemName, hTTP);
      }
      {
        MirorelItem mirorel = new MirorelItem(this);
        GetItems().Put("_mirorel", mirorel);
      }
      // Only an exact mode of 7 adds the settings accessor; IsMode compares for equality.
      if (IsMode(7)) {
        // wrap up settings
        SettingsAccessor _Settings = new SettingsAccessor(this);
        GetItems().Put("_settings", _Settings);
      }

      // Builds the library resolver from configuration and dataSource, so it must run after both
      // are assigned above.
      init();
    }

    /// <summary>
    /// Keyed by the prefix with its query string stripped, so two options whose prefixes differ
    /// only in the query string replace each other.
    /// </summary>
    public void AddParameter(FeedOptions dbCon) {
      this.parameters.Put(MirorelUtils.StripQueryString(dbCon.Prefix), dbCon);
    }

    /// <summary>
    /// Removal uses the same stripped key as AddParameter and does nothing when no entry exists.
    /// </summary>
    public void RemoveParameter(FeedOptions dbCon) {
      if (parameters.GetValue(MirorelUtils.StripQueryString(dbCon.Prefix)) != null)
        parameters.Remove(MirorelUtils.StripQueryString(dbCon.Prefix));
    }

    // check if this object was instantiated with the given mode
    public bool IsMode (int option) {
      return operationMode == option;
    }

    public void ExecuteNamed(string commandStr, AttributeItem nameValues, IFeedBase callback, AttributeItem sqlValues, AttributeItem argValues) {
      ICallbackInvoker c = MirorelUtils.ResolveResource(this, (string)hostCallbacks.H(), commandStr);
      Execute(c, nameValues, callback, sqlValues, argValues, commandStr);
    }

    public void ExecuteCallable(OperationBase k, AttributeItem nameValues, IFeedBase callback, AttributeItem sqlValues, AttributeItem argValues) {
      ICallbackInvoker c = new OperationCall(k);
      Execute(c, nameValues, callback, sqlValues, argValues, MirorelUtils.GetTypeName(k));
    }
	 /// <summary>
	 /// Each non-null argument is pushed before the invoker runs and popped in the finally block,
	 /// so a throwing invoker still leaves the stacks as they were. A null argument leaves the
	 /// current entry of that stack in use.
	 /// </summary>
	 private void Execute(ICallbackInvoker invoker, AttributeItem input, IFeedBase callback, AttributeItem output, AttributeItem data, string resourceName) {
		 try {
			 if (input != null) {
				 PushInput(input);
			 }
			 
			 if (output != null) {
				 PushOutput(output);
			 }
			 
			 if (data != null) {
				 PushData(data);
			 }
			 
			 if (callback != null) {
				 PushCallback(callback);
			 }
			 
			 // Set only when still null, so the first executed resource names the context. For
			 // example, running "a" then "b" leaves ResourceName "a".
			 if (options.ResourceName == null) {
				 options.ResourceName = resourceName;
			 }
			 
			 invoker.Execute(this, true);
		 } finally {
			 if (input != null) {
				 PopInput();
			 }
			 
			 if (output != null) {
				 PopOutput();
			 }
			 
			 if (data != null) {
				 PopData();
			 }
			 
			 if (callback != null) {
				 PopCallback();
			 }
		 }
	 }

	 public void Dispatch(string name, AttributeItem input, FeedSink sink, AttributeItem output, AttributeItem data) {
		 // Every dispatched event carries this context's data source along with the given items.
		 dispatcher.EnqueueWithSource(name, input, sink, output, data, dataSource);
	 }
	 
	 public AttributeItem CreateItem()
	 {
		 return new AttributeItem();
	 }
	 
	 /// <summary>
	 /// The collector runs in append mode; an input item makes it skip the header and is pushed
	 /// only for the run.
	 /// </summary>
	 public ObjectList RunCommand(FeedCollector collector, AttributeItem input, AttributeItem values, AttributeItem header) {
		 ObjectList result= new ObjectList();
		 collector.Mode = FeedCollector.ModeAppend;

		 try {
			 if (input != null) {
				 collector.SkipHeader = true;
				 PushInput(input);
			 } else {
				 collector.SkipHeader = false;
			 }
			 
			 if (values == null) {
				 collector.RunEmpty(this);
			 } else {
				 collector.Run(this, values);
			 }
			 ObjectList entries = collector.GetEntries();
			 if (entries != null) {
				 // Entry 0 is treated as a header. It is merged into header only when there are at
				 // least two entries, values is null and header is given, and it is never copied
				 // into the result. For example, entries [h, a, b] give the result [a, b].
				 if (entries.GetCount() > 1 && values == null && header != null) {
					 header.MergeFrom((AttributeItem)entries.Fetch(0), true);
				 }
				 
				 for (int k = 1; k < entries.GetCount(); k++) {
					 result.Add(entries.GetAt(k));
				 }
			 }
		 } finally {
			 if (input != null) {
				 PopInput();
			 }
		 }

		 return result;
	 }

      private void init()
      {
         ILibraryResolver libraryResolver = new ImportedLibraryResolver(new TypeLibraryResolver(configuration,dataSource),configuration);
		 this.options.Handler = libraryResolver;
      }

	 /// <summary>
	 /// Returns null without a data source or when the named value is missing. Byte arrays and
	 /// streams go through StringUtil2 conversions, and any other object through ToString.
	 /// </summary>
	 public string GetStringValue(string name) {
		 string value = null;
		 if (dataSource != null) {
			 object o=dataSource.By(name);
			 if (o is byte[]) {
				 value = StringUtil2.Qh((byte[])o);
			 } else if (o is DataStream) {
				 value = StringUtil2.Qh(StringUtil2.k((DataStream)o));
			 } else if (o is System.IO.Stream) {
				 value = StringUtil2.Qh(StringUtil2.k(new DataStream((System.IO.Stream)o)));
			 } else if (o != null) {
				 value = o.ToString();
			 }
		 }

		 return value;
	 }

    /// <summary>
    /// Wraps byte arrays and System.IO.Stream values, returns a DataStream as is, and passes other
    /// non-null values through their string form; otherwise null.
    /// </summary>
    public DataStream GetStreamValue(string name) {
      if (dataSource!=null) {
        object o=dataSource.By(name);
        if (o is byte[]) {
          return new ByteArrayStream((byte[])o);
        }else if (o is DataStream) {
          return (DataStream)o;
        }else if (o is System.IO.Stream) {
          return new DataStream((System.IO.Stream)o);
        }else if (o != null) {
          return new ByteArrayStream(StringUtil2.QQ(o.ToString()));
        }
      }
      return null;
    }

    /// <summary>
    /// Reserved names starting with '_' are left alone. A removed item also gets an empty Name, and
    /// a ProviderException from name normalization is swallowed.
    /// </summary>
    public void ClearItem(string name) {
      try {
        string unQualName = MirorelUtils.NormalizeItemName(name);

        if (unQualName[0] == '_') {
          return;
        }

        AttributeItem oldId = (AttributeItem)GetItems().GetValue((object)unQualName);
        if (oldId != null) {
          GetItems().Remove(unQualName);
          oldId.Name = "";
        }
      } catch ( ProviderException ) {}
    }
	 /// <summary>
	 /// All three Notify methods do nothing while no listener is set; callers such as
	 /// CreateChildContext copy the listener across.
	 /// </summary>
	 public void NotifyEnter(BaseTag tag) {
		 if (listener != null) {
			 listener.OnEnter(this, tag);
		 }
	 }
	 
	 public void NotifyExit(BaseTag tag) {
		 if (listener != null) {
			 listener.OnExit(this, tag);
		 }
	 }
	 
	 public void NotifyError(BaseTag tag, ProviderException error) {
		 if (listener != null) {
			 listener.OnError(this, tag, error);
		 }
	 }
	 
	 public AttributeItem GetDataAt() {
		 return (AttributeItem)dataStack.G(0);
	 }
	 
	 public SynchronizedHashtable GetItems() {
		 return items;
	 }
	 
	 public Formatter ResolveService(string name) {
		 return resolver.X(name, this);
	 }
	 
	 public TableLoader ResolveTable(string name) {
		 return resolver.Q(name, this);
	 }
	 public object HandleRequest(string name, string value, string[] args) {
		 return null;
	 }
	 
	 public AttributeItem GetItemOrNull(string name) {
		 return TryGetItem(name);
	 }

	 /// <summary>
	 /// Looks up the normalized name and creates an item only when it is missing. A new name
	 /// starting with '_' is refused unless ResourceSettings.GetFlag(0) is set.
	 /// </summary>
	 public AttributeItem GetOrCreateItem(string name) {
		 string unQualName = MirorelUtils.NormalizeItemName(name);
		 AttributeItem idDs = (AttributeItem)GetItems().GetValue((object)unQualName);
		 if (idDs == null) {
			 // Assume all internal variables are defined, and the only variables
			 // the user can define are qualified.
			 if (!ResourceSettings.GetFlag(0) && unQualName[0] == '_') {
				 throw new ProviderException("mirorel:create_item","Item names starting with the character '_' are reserved for internal items." +
					 "Such items cannot be created." +
					 "  Item name \"" + unQualName + "\".");
			 }
			 idDs = new AttributeItem();
			 GetItems().Put(unQualName, idDs);
			 idDs.Name = unQualName;
		 }
		 return idDs;
	 }
	 /// <summary>
	 /// Unlike GetOrCreateItem, no normalization or reserved-name check is done, which is how the
	 /// constructor creates "_input", "_output" and "_meta".
	 /// </summary>
	 public AttributeItem GetOrCreateInput(string name) {
		 AttributeItem item = (AttributeItem)GetItems().GetValue((object)name);
		 if (item == null) {
			 item = new AttributeItem();
			 GetItems().Put(name, item);
			 item.Name = name;
		 }

		 return item;
	 }
	 public FunctionLoader ResolveLoader(string name) {
		 return resolver.d(name, this);
	 }
	 
	 /// <summary>
	 /// Normalization errors become a null result, so callers cannot tell a bad name from an absent
	 /// item.
	 /// </summary>
	 public AttributeItem TryGetItem(string name) {
		 try {
			 string unQualName = MirorelUtils.NormalizeItemName(name);
			 return (AttributeItem)GetItems().GetValue((object)unQualName);
		 } catch ( ProviderException ) {
		 }

		 return null;
	 }
	 
	 /// <summary>
	 /// Uses the name exactly as given, with no normalization.
	 /// </summary>
	 public AttributeItem FindItem(string name) {
		 return (AttributeItem)GetItems().GetValue((object)name);
	 }
	 
	 public ILibraryResolver GetReporter() {
		 return this.options.Handler;
	 }
	 
	 public OperationBase ResolveCallback(string name) {
		 return resolver.j(name, this);
	 }
	 
	 public ContextLoader ResolveContext(string name) {
		 return resolver.n(name, this);
	 }
	 
	 public DataStream GetInputStream() {
		 return GetStoredStream();
	 }
	 
	 /// <summary>
	 /// A null or empty prefix becomes "_default". Counting starts at 1 and skips taken names: with
	 /// "tmp1" and "tmp2" present, "tmp" gives "tmp3". No item is added here.
	 /// </summary>
	 public string CreateUniqueName(string prefix) {
		 if (prefix == null || prefix.Equals("")) {
			 prefix = "_default";
		 }

		 lock(this) {
			 string candidate;
			 int counter = 1;
			 do {
				 candidate = prefix + (counter++);
			 } while (FindItem(candidate) != null);
			 return candidate;
		 }
	 }
	 
	 /// <summary>
	 /// The child is built from the same host, data source and mode, and gets its own reserved
	 /// items. meta is merged into the child's new current data, the object entries are copied one
	 /// by one, and the listener is shared. Parameters are not copied.
	 /// </summary>
	 public RequestContext CreateChildContext(IFeedBase callback, DataStream inPayload, DataStream outPayload, AttributeItem meta) {
		 if (callback == null) {
			 throw new ProviderException("newCleanContext","Callback can't be null.");
		 }

		 RequestContext child = new RequestContext(this.host, callback, inPayload, outPayload, dataSource, operationMode);
		 if (meta != null) {
			 child.GetCurrentData().MergeFrom(meta, true);
		 }
		 
		 ItemEnumerator keys = objects.GetKeyReader();
		 while (keys.lA()) {
			 object key = keys.lV();
			 child.objects.Put(key, objects.GetValue(key));
		 }
		 
		 child.listener = listener;
		 return child;
	 }
	 
	 /// <summary>
	 /// Unlike CreateChildContext, the clone uses the same current data object as this context,
	 /// stored as its "_meta" and swapped in for its own data entry. The parameters table is shared
	 /// too, so AddParameter on either context affects both.
	 /// </summary>
	 public RequestContext CloneContext(IFeedBase callback, DataStream inPayload, DataStream outPayload) {
		 if (callback == null) {
			 throw new ProviderException("newCleanContext","Callback can't be null.");
		 }

		 RequestContext clone = new RequestContext(this.host, callback, inPayload, outPayload, dataSource, operationMode);
		 AttributeItem meta = GetCurrentData();
		 clone.items.Put("_meta", meta);
		 clone.PopData();
		 clone.PushData(meta);
		 clone.parameters = parameters;
		 ItemEnumerator keys = objects.GetKeyReader();
		 while (keys.lA()) {
			 object key = keys.lV();
			 clone.objects.Put(key, objects.GetValue(key));
		 }
		 
		 clone.listener = listener;
		 return clone;
	 }
	 
	 /// <summary>
	 /// A new service object is created on every call; a null or unknown name gives null.
	 /// </summary>
	 public object GetService(string name) {
		 if (name == null) {
			 return null;
		 }
		 
		 if (name.Equals("file.service")) {
			 return new FileServiceRouter(this);
		 } else if (name.Equals("language.service")) {
			 return new ScriptHost(this);
		 } else if (name.Equals("log.service")) {
			 return new ErrorReporter(this);
		 }
		 return null;
	 }
	 
	 public IFeedBase GetCurrentCallback() {
		 return (IFeedBase)this.callbackStack.H();
	 }
	 
	 public AttributeItem GetCurrentInput() {
		 return (AttributeItem)inputStack.H();
	 }
	 
	 public AttributeItem GetCurrentData() {
		 return (AttributeItem)dataStack.H();
	 }
	 
	 public AttributeItem GetCurrentOutput() {
		 return (AttributeItem)outputStack.H();
	 }
	 
	 /// <summary>
	 /// Any exception while popping is swallowed and null is returned, so an empty or mismatched
	 /// pop does not throw.
	 /// </summary>
	 public IFeedBase PopCallback() {
		 try {
			 return (IFeedBase)this.callbackStack.O();
		 } catch ( Exception ) {}
		 
		 return null;
	 }
	 
	 public AttributeItem PopInput() {
		 try {
			 return (AttributeItem)inputStack.O();
		 } catch ( Exception ) {}

		 return null;
	 }
	 
	 public AttributeItem PopData() {
		 try {
			 return (AttributeItem)dataStack.O();
		 } catch ( Exception ) {}
		 
		 return null;
	 }
	 
	 public AttributeItem PopOutput() {
		 try {
			 return (AttributeItem)outputStack.O();
		 } catch ( Exception ) {}

		 return null;
	 }
	 
	 public void ProcessInputParameters() {
		 AttributeItem _input = GetOrCreateInput("_input");
		 
		 AttributeItem _meta = GetCurrentData();
		 ObjectList names = _input.SelectValues("*");
		 bool format = false;
		 
		 // iterate thru all inputs on the MIROREL Api
		 for (int i = 0; i < names.GetCount(); i++) {
			 string cmdname = (string)names.GetAt(i);
			 string val = (string)_input.FindValues(cmdname, true).GetAt(0);
			 
			 // look for commands or options
			 if (cmdname.StartsWith("@")) {
				 if (cmdname.Equals("@format")) {
					 format = true;
					 cmdname = "@" + val;
				 }
				 
				 // set "data:output-format" to specified format
				 if (cmdname.Equals("@html")) {
					 options.Charset = "html";
				 } else if (cmdname.Equals("@html-x")) { // HTML exclusive
					 options.Charset = "html";
					 MirorelUtils.AppendLogLine("ex_non_rss", options);
				 } else if (cmdname.Equals("@info")) {
					 options.ScriptText = "info";
				 } else if (cmdname.Equals("@info-j")) {
					 options.Charset = "info-j";
					 options.ScriptText = "info";
				 } else if (cmdname.Equals("@x-http-method")) {
					// If @x-htpp-method command present, we have to copy it
					// to data:httpmethod. This command is meanet to avoid
					// http method mapping (e.g. POST to PUT or DELETE) in some
					// environments (in Liferay 6.2 at least).

					// If @x-http-method is Post, don't override
					// Note: This commend can't override an actual
					//       POST (at least in Liferay6.2)
					string m = _meta.TryGetValue("", false);
					 if ((m==null)
					   || StringHelper.n(m,"post")
					   || StringHelper.n(m,"get")
					 ) {
					  _meta.ReplaceAttribute("data:httpmethod", val.ToLower());
					 }
				 } else if (cmdname.Equals("@odata")) {
					 options.Charset = "odata";
				 } else if (cmdname.Equals("@odataj")) {
					 options.Charset = "odata_json";
				 } else if (cmdname.Equals("@infoxml")) {
					 options.Charset = "infoxml";
					 options.ScriptText = "info";
				 } else if (cmdname.Equals("@json")) {
					 options.Charset = "json";
				 } else if (cmdname.Equals("@json-x")) {
					 options.Charset = "json";
					 MirorelUtils.AppendLogLine("ex_non_rss", options);
				 } else if (cmdname.Equals("@jsonp")
				   || cmdname.Equals("@callback")) {
					 options.Charset = "jsonp";
					 
					 // The callback name is taken in order from the value, then the first
					 // "callback" input, then the first "jsonp" input, and finally
					 // "jsonpResponse"; it ends up in BaseDirectory.
					 if (MirorelUtils.IsBlank(val)) {
						 ObjectList jsonpArgs = _input.FindValues("callback", true);
						 if (jsonpArgs != null) {
							 val = (string)jsonpArgs.GetAt(0);
						 }
					 }
					 
					 if (MirorelUtils.IsBlank(val)) {
						 ObjectList jsonpArgs = _input.FindValues("jsonp", true);
						 if (jsonpArgs != null) {
							 val = (string)jsonpArgs.GetAt(0);
						 }
					 }
					 
					 if (MirorelUtils.IsBlank(val)) {
						 val = "jsonpResponse";
					 }
					 
					 options.BaseDirectory = val;
				 } else if (cmdname.Equals("@rss")) {
					 options.Charset = "rss";
				 } else if (cmdname.Equals("@csv")) {
					 options.Charset = "csv";
				 } else if (cmdname.Equals("@console")) {
					 options.Charset = "console";
				 } else if (cmdname.Equals("@csv-x")) {
					 options.Charset = "csv";
					 MirorelUtils.AppendLogLine("ex_non_rss", options);
				 } else if (cmdname.Equals("@tsv")) {
					 options.Charset = "tsv";
				 } else if (cmdname.Equals("@tsv-x")) {
					 options.Charset = "tsv";
					 MirorelUtils.AppendLogLine("ex_non_rss", options);
				 } else if (cmdname.Equals("@ctable")) { // enable support for RSSCTable
					 options.IsSecure = true;
				 } else if (cmdname.Equals("@infocon")) {
					 options.ScriptText = "info";
					 options.Charset = "infocon";
				 } else if (cmdname.Equals("@igoogle")) {
					 if (val.Equals("info")) {
						 options.ScriptText = "info";
						 options.Charset = "googlegadgetinfo";
					 } else {
						 options.IsCompressed = true;
					 }
				 } else if (cmdname.Equals("@xls")) {
					 options.Charset = "iqy";
					 options.ScriptText = "info";
				 } else if (cmdname.Equals("@xls-x")) {
					 options.Charset = "iqy";
					 options.ScriptText = "info";
					 MirorelUtils.AppendLogLine("ex_non_rss", options);
				 } else if (cmdname.Equals("@atom")) {
					 options.Charset = "atom";
				 } else if (cmdname.Equals("@csize")) {
					 // size for chunking
					 options.Host = val;
				 } else if (cmdname.Equals("@soap")) {
					 options.Charset = "soap";
				 } else if (cmdname.Equals("@fmtoptions")) {

					 // overWrite all formatting options
					 MirorelUtils.AppendLogLine(val, options);
				 } else if (cmdname.Equals("@wsdl")) {
					 options.ScriptText = "info";
					 options.Charset = "wsdl";
				 } else if (cmdname.StartsWith("@odata")) {
					 options.Charset = "odata";
				 } else if (cmdname.StartsWith("@dsdefault")) {
					 options.Charset = "dsdefault";
				 } else if (cmdname.Equals("@phone")) {
					 options.Charset = "phone";
				 } else if (cmdname.Equals("@phoneinfo")) {
					 options.Charset = "phoneinfo";
					 options.ScriptText = "info";
				 } else if (cmdname.Equals("@" + AuthParameterNames.AuthTokenKey)) {
					 options.Description = val;
				 } else if (format) {
					 options.Charset = val;
				 }else if (cmdname.StartsWith("@ns:")) {
					 XmlNamespaceDeclaration qn = new XmlNamespaceDeclaration();
					 qn.ParseDeclaration("xml"+StringHelper.Y(cmdname,1)+"="+val);
					 if (qn.Prefix!=null)
						 _input.AddNamespace(qn.Prefix,qn.Uri);
				 }else if (cmdname.StartsWith("@xmlns:")) {
					 XmlNamespaceDeclaration qn = new XmlNamespaceDeclaration();
					 qn.ParseDeclaration(StringHelper.Y(cmdname,1)+"="+val);
					 if (qn.Prefix!=null)
						 _input.AddNamespace(qn.Prefix,qn.Uri);
				 }

				 // accept anything
				 else {
					 // Any other "@" name has its values in _input replaced with a null list.
					 _input.ReplaceAttributeValues(cmdname, (ObjectList)null);
				 }
			 }
		 }
	 }
	 
	 public void PushCallback(IFeedBase callback) {
		 this.callbackStack.r(callback);
	 }
	 
	 public void PushInput(AttributeItem item) {
		 inputStack.r(item);
	 }
	 
	 public void InvokeCallback(AttributeItem item) {
		 GetCurrentCallback().xh(this, item);
	 }
	 
	 public void InvokeCurrentCallback(AttributeItem item) {
		 ((IFeedBase)this.callbackStack.G(0)).xh(this, item);
	 }
	 
	 public void PushData(AttributeItem item) {
		 dataStack.r(item);
	 }
	 
	 public void PushOutput(AttributeItem item) {
		 outputStack.r(item);
	 }
	 
	 public void InsertCallback(IFeedBase callback) {
		 this.callbackStack.X(callback, 0);
	 }
	 
	 public void SetStage(int value) {
		 stage = value;
	 }
	 
	 public void SetRequestStream(DataStream stream) {
		 requestStream = stream;
	 }
	 
	 public DataStream GetStoredStream() {
		 return requestStream;
	 }
	 
	 public ResourceSettings GetOptions() {
		 return this.options;
	 }
	 
	 /// <summary>
	 /// Keys set through SetObject are upper-cased, so names come back in upper case.
	 /// </summary>
	 public ObjectList GetObjectNames() {
		 ObjectList names = new ObjectList();
		 ItemEnumerator keys = objects.GetKeyReader();
		 while (keys.lA()) {
			 string key = (string)keys.lV();
			 names.Add(key);
		 }

		 return names;
	 }
	 
	 /// <summary>
	 /// Lookup upper-cases the name, so "Foo" and "FOO" reach the same entry; a null name gives
	 /// null.
	 /// </summary>
	 public object GetObject(string objName) {
		 if (objName != null) {
			 string key = objName.ToUpper();
			 if (objects.ContainsKey(key)) {
				 return objects.GetValue(key);
			 }
		 }
		 return null;
	 }
	 
	 /// <summary>
	 /// A null value removes the entry instead of storing null; a null name throws a
	 /// ProviderException.
	 /// </summary>
	 public void SetObject(string objName, object value) {
		 if (objName != null) {
			 string key = objName.ToUpper();
			 if (value != null) {
				 objects.Put(key, value);
			 } else if (objects.ContainsKey(key)) {
				 objects.Remove(key);
			 }
		 } else {
			 throw new ProviderException("mirorel:setObject", "The 'objName' can not be null.");
		 }
	 }
}
}
