/*
 * Runs resource scripts for the provider through one lazily built StandardProvider engine, and
 * finds those scripts by name across several sources. ExecuteStatement prepares a stream context
 * for each request and passes it the connection, data access, logger, a state store, the query
 * details and an HTTP method header. The Send, Open and Cache methods then run a ResourceLocation
 * against that context. TryResolveLocation fills a ResourceLocation from the connection's name
 * list, its profile settings or the folder on disk, or the schema script manager, and
 * ListResources merges those sources into one listing. The engine, the schema manager and a single
 * cached FileResource are shared across calls and guarded by syncRoot.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    class EntityProvider
    {
        /// <summary>
        /// Built on the first ExecuteStatement call and reused for the life of this object.
        /// </summary>
        private StandardProvider engine = null;
        /// <summary>
        /// Filled lazily by GetSchemaManager. ValidateScriptManager checks registration only while
        /// this is still null.
        /// </summary>
        private SchemaScriptManager scriptManager = null;
        private IDataConnection2 connection = null;
        /// <summary>
        /// Source factory taken from the connection at construction. It supplies options, the
        /// logger, resource names and locations.
        /// </summary>
        private ODataConnection2 metadataConnection = null;
        private EvdeFen.Sql.IDataAccess dataAccess = null;
        /// <summary>
        /// Cached by GetMetadataFolderPath on first use. Relative names in TryResolveLocation are
        /// resolved against it.
        /// </summary>
        private string metadataFolderPath = null;
        private EvdeFen.Sql.ILogger logger = null;
        /// <summary>
        /// One-entry cache for CacheResourceStream: the content text that lastScript was built
        /// from. Both fields change together, and only under syncRoot.
        /// </summary>
        private string lastSourceName = null;
        private FileResource lastScript = null;
        private object syncRoot = new object();

        /// <summary>
        /// Keeps the core connection, which scripts may receive and which holds the validation
        /// option, and takes the source factory from it. The engine and the script manager are left
        /// until first use.
        /// </summary>
        public EntityProvider(IDataConnection2 connection, EvdeFen.Sql.IDataAccess dataAccess)
        {
            this.connection = connection;
            metadataConnection = connection.GetSourceFactory();
            this.dataAccess = dataAccess;
            // The logger stays null when no source factory is returned, and every logging call
            // below checks for that.
            logger = metadataConnection == null ? null : metadataConnection.GetLogger();
        }

        /// <summary>
        /// Returns a stream context prepared for one request; request and client may each be null.
        /// The call that builds the engine hands back the engine's own connection, and every other
        /// call gets a new one from CreateConnection.
        /// </summary>
        public IStreamContext ExecuteStatement(StatementRequest request, PendingChangeSet client)
        {
            IStreamContext engineContext = null;
            // Double-checked lock so that only one thread builds the engine; the outer test skips
            // the lock once the engine exists.
            if (engine == null)
            {
                lock (syncRoot)
                {
                    if (engine == null)
                    {
                        engine = CreateODataJavaEngine(metadataConnection);

                        // Only the call that builds the engine uses the engine's own connection.
                        // Later calls skip this block and fall through to CreateConnection below.
                        engineContext = engine.GetConnection();

                        ((ProviderBase2)engine).Connection = null;
                    }
                }
            }
            // engineContext is still null here on every call except the one that built the engine,
            // including a thread that waited on the lock while another built it.
            if (engineContext == null)
            {
                engineContext = engine.CreateConnection();
            }

            RequestContext context = ((SourceHost)engineContext).N();

            context.I.jnl = true;
            context.I.G = true;

            // With UseICoreConnectionInProvider set, scripts receive the core connection passed to
            // the constructor under "connection"; otherwise they receive the source factory. The
            // option defaults to false.
            if (metadataConnection.GetBoolOption(EvdeFen.Sql.DbOptions.UseICoreConnectionInProvider, false))
            {
                context.N("connection", connection);
            }
            else
            {
                context.N("connection", metadataConnection);
            }
            context.N("dataaccess", dataAccess);

            // Taken from the factory for each request; the same logger is also handed to the new
            // StateStore.
            EvdeFen.Sql.ILogger customLogger = metadataConnection == null ? null : metadataConnection.GetLogger();
            context.N("logger", customLogger);

            // Provide a state store.
            context.N("statestore", new StateStore(customLogger));

            // Provide query information for this request, if any.
            if (request != null)
            {
                context.N("statement", request.GetStatement());
                EvdeFen.Sql.SQLQuery query = request.GetQuery();
                // The same clone is passed under "query" and to ParameterOperation. With no query,
                // both get null and "queryid" is an empty string.
                EvdeFen.Sql.SqlParser queryclone = query == null ? null : (EvdeFen.Sql.SqlParser)query.GetQuery().Clone();
                context.N("query", queryclone);
                context.N("parameters", request.GetParameters());
                context.N("behavior", request.GetBehavior());
                context.N("queryid", query == null ? "" : query.GetQueryId());

                // Registers a connection operation built from the source factory and a parameter
                // operation built from the cloned query, the parameters and the behavior.
                ProviderBase2.RegisterEntries(context, new RequestOperation[] { new ConnectionOperation(GetConnectionContext()), new ParameterOperation(queryclone, request.GetParameters(), request.GetBehavior()) });
            }

            if (client != null)
            {
                // When a PendingChangeSet is given it is wrapped in a PageResultSink for the
                // context; GetResourceMetadata later reads it back with TakePending.
                context.yG(new PageResultSink(client));
            }

            // Provide request headers, for this request, if any.
            ArgumentList rqHeaders = request == null ? null : request.GetHeaders();
            // Headers default to an empty list so that the method header and EventHost.j always
            // get a list, even for a null request.
            if (rqHeaders == null)
            {
                rqHeaders = new ArgumentList();
            }

            // Set the HTTP method for this request.
            if (request != null)
            {
                // Maps the request's method code to the "@x-http-method" header: 0 GET, 1 POST, 2
                // MERGE, 3 DELETE, 4 GETDELETED. Any other code, such as the -1 set by
                // StatementRequest.ForMetadata, adds no header.
                switch (request.GetHttpMethod())
                {
                    case 0:
                        rqHeaders.S("@x-http-method", "GET");
                        break;
                    case 1:
                        rqHeaders.S("@x-http-method", "POST");
                        break;
                    case 2:
                        rqHeaders.S("@x-http-method", "MERGE");
                        break;
                    case 3:
                        rqHeaders.S("@x-http-method", "DELETE");
                        break;
                    case 4:
                        rqHeaders.S("@x-http-method", "GETDELETED");
                        break;
                }
            }
            // EventHost.j receives the headers only after the method header has been added to
            // them.
            EventHost.j(context, rqHeaders);

            return engineContext;
        }

        public ODataConnection2 GetConnectionContext()
        {
            return metadataConnection;
        }

        /// <summary>
        /// Throws ConnectorException when SchemaScriptManager.t rejects the chosen schema name,
        /// unless EnableScriptManagerValidation is turned off (it defaults to true). It does
        /// nothing once GetSchemaManager has filled scriptManager.
        /// </summary>
        public void ValidateScriptManager()
        {
            // The first time we access the processor/script manager, make sure it is available.
            if (scriptManager == null)
            {
                // Same schema choice as GetSchemaManager, and the two must stay in step. With
                // multiple schemas supported the name is always "OData"; otherwise the
                // connection's schema name is used, unless StringUtil.Nm accepts it or
                // StringUtil.TL matches it with the CustomizedDefaultSchemaName property, in which
                // case "OData" is used.
                string schemaName;
                if (metadataConnection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas))
                {
                    schemaName = "OData";
                }
                else
                {
                    schemaName = GetConnectionContext().GetSchemaName();
                    if (StringUtil.Nm(schemaName) || StringUtil.TL(schemaName, GetConnectionContext().GetConnectionProperty("CustomizedDefaultSchemaName")))
                    {
                        schemaName = "OData";
                    }
                }

                // The validation switch is read from the core connection, not from the source
                // factory.
                if (connection.GetBoolOption(EvdeFen.Sql.DbOptions.EnableScriptManagerValidation, true))
                {
                    if (!SchemaScriptManager.t(schemaName))
                    {
                        throw new ConnectorException("CoreEngineContext", StringUtil.rf("Script manager is not registered for schema '{0}'. Please check whether the schema is valid.", schemaName));
                    }
                }
            }
        }

        /// <summary>
        /// Creates the schema script manager once under syncRoot and returns the cached one
        /// afterwards; the schema name is chosen as in ValidateScriptManager.
        /// </summary>
        public SchemaScriptManager GetSchemaManager()
        {
            if (scriptManager != null)
            {
                return scriptManager;
            }

            lock (syncRoot)
            {
                if (scriptManager == null)
                {
                    string schemaName;
                    if (metadataConnection.GetBoolOption(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas))
                    {
                        schemaName = "OData";
                    }
                    else
                    {
                        schemaName = GetConnectionContext().GetSchemaName();
                        if (StringUtil.Nm(schemaName) || StringUtil.TL(schemaName, GetConnectionContext().GetConnectionProperty("CustomizedDefaultSchemaName")))
                        {
                            schemaName = "OData";
                        }
                    }

                    // The result of SchemaScriptManager.u for the chosen name is kept and returned
                    // on every later call.
                    scriptManager = SchemaScriptManager.u(schemaName);
                }

                return scriptManager;
            }
        }

        /// <summary>
        /// Searches all three sources (allow = 0x07).
        /// </summary>
        public ResourceLocation ResolveLocation(string fileOrHandle)
        {
            return TryResolveLocation(fileOrHandle, FlagFileSystem | FlagScriptManager | FlagSearchEngine);
        }

        /// <summary>
        /// Looks a name up in the sources picked by the allow bit mask and returns a filled
        /// ResourceLocation, or null when nothing matches. Whatever the mask, sources are tried in
        /// a fixed order: the name list (FlagSearchEngine), then the profile settings or the disk
        /// (FlagFileSystem), then the schema script manager (FlagScriptManager). For example, allow
        /// = 0x03 skips the name list.
        /// </summary>
        public ResourceLocation TryResolveLocation(string fileOrHandle, int allow)
        {
            if (StringUtil.Nm(fileOrHandle))
            {
                return null;
            }

            ResourceLocation request = new ResourceLocation();
            try
            {
                // For a relative name such as "sub/a.rsd", the file name is "a.rsd" and the folder
                // part "sub" goes to StringUtil.d together with the metadata folder; a rooted name
                // keeps its own folder.
                string dirname = System.IO.Path.GetDirectoryName(fileOrHandle);
                request.FileName = System.IO.Path.GetFileName(fileOrHandle);
                if (System.IO.Path.IsPathRooted(fileOrHandle))
                {
                    request.DirectoryPath = dirname;
                }
                else
                {
                    request.DirectoryPath = StringUtil.d(GetMetadataFolderPath(), dirname, false);
                }
            }
            catch (System.Exception)
            {
                return null;
            }

            // Memory first.
            if ((allow & FlagSearchEngine) > 0)
            {
                // The name list is tried first. The file name alone is the key, and a hit that
                // StringUtil.Nm does not accept becomes inline ContentText with no folder.
                INameList dictionaryProvider = metadataConnection.GetConnectionEvents();
                if (dictionaryProvider != null)
                {
                    try
                    {
                        string content = dictionaryProvider.GetNameAt(request.FileName);
                        if (!StringUtil.Nm(content))
                        {
                            request.DirectoryPath = null;
                            request.SourceKind = FlagSearchEngine;
                            request.ContentText = content;

                            return request;
                        }
                    }
                    catch (System.Exception e)
                    {
                        if (logger != null)
                        {
                            logger.Log(5, LogModules.vc.C("Engine"), LogMessages.Format("Warning: {0}", new object[] {StringUtil.CJ(e)}));
                        }

                        return null;
                    }
                }
            }

            if ((allow & FlagFileSystem) > 0)
            {
                // When profile settings exist, only they are asked, by file name; the disk is
                // checked only when they are absent.
                IConnectionInfo sp = metadataConnection.GetProfileSettings();
                try
                {
                    // Stream next.
                    if (sp != null)
                    {
                        string content = sp.GetConnectionValue(request.FileName, false);
                        if (!StringUtil.Nm(content))
                        {
                            request.ContentPath = null;
                            request.ContentText = content;
                            request.SourceKind = FlagFileSystem;
                            return request;
                        }
                    }
                    else
                    {
                        // On disk the result carries ContentPath instead of text, so
                        // CacheResourceStream and OpenResultStream load it by path.
                        string fdir = StringUtil.A(request.DirectoryPath, request.FileName);
                        if (StringUtil.TN(fdir))
                        {
                            request.ContentPath = fdir;
                            request.ContentText = null;
                            request.SourceKind = FlagFileSystem;
                            return request;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    if (logger != null)
                    {
                        logger.Log(5, LogModules.vc.C("Engine"), LogMessages.Format("Warning: {0}", new object[] {StringUtil.CJ(e)}));
                    }
                }
            }

            if ((allow & FlagScriptManager) > 0)
            {
                // Remote file, at last.
                ValidateScriptManager();
                // The script manager is asked by file name only; the folder part is not used.
                string remote = GetSchemaManager().A(request.FileName);
                if (!StringUtil.Nm(remote))
                {
                    request.ContentPath = null;
                    request.ContentText = remote;
                    request.SourceKind = FlagScriptManager;
                    return request;
                }
            }

            // Nothing matched: logs "Invalid object name" with the name passed through
            // StringUtil.Tf, falling back to the raw name if that throws IOException.
            if (logger != null)
            {
                string filename;
                try
                {
                    filename = StringUtil.Tf(request.FileName);
                }
                catch (System.IO.IOException)
                {
                    filename = request.FileName;
                }
                logger.Log(5, LogModules.vc.C("Engine"), LogMessages.Format("Invalid object name '{0}'", new object[] {filename}));
            }
            return null;
        }

        /// <summary>
        /// Returns a collection of resource descriptors; maps resource names to additional information:
        /// fullpath and filename.
        /// </summary>
        /// <returns>Collection containing the available resources.</returns>
        public ItemList2<DataRow2> ListResources()
        {
            // AddIfAbsent keeps the first entry for each name, so earlier sources win: the name
            // list, then the profile settings, then the disk files, then the embedded schemas.
            KeyedItemSet<DataRow2> resources = new KeyedItemSet<DataRow2>();

            INameList map = metadataConnection.GetConnectionEvents();
            if (map != null)
            {
                ItemEnumerator<string> mapNames = map.GetNames().A();
                try
                {
                    while (mapNames.MoveNext())
                    {
                        string name = mapNames.get_Current();
                        // Every source lists only names that pass IsSupportedFile.
                        if (IsSupportedFile(name))
                        {
                            DataRow2 data = DefaultSourceFactory.CreateDefaultSource();
                            data.Lc("mirorel:fullpath", null);
                            data.Lc("mirorel:filename", name);

                            resources.AddIfAbsent(name, data);
                        }
                    }
                }
                finally
                {
                    // The enumerator is disposed even if a name check throws.
                    if (mapNames != null)
                    {
                        ((System.IDisposable)mapNames).Dispose();
                    }
                }
            }

            string dirpath = null;
            IConnectionInfo callback = metadataConnection.GetProfileSettings();
            // Profile settings and the disk folder are alternatives: the folder is scanned only
            // when no profile settings exist. The folder is the resolved location when an allowed
            // schema name is set, and the location path otherwise.
            if (callback != null)
            {
                ItemEnumerator<string> callbackNames = callback.GetNames().A();
                try
                {
                    while (callbackNames.MoveNext())
                    {
                        string name = callbackNames.get_Current();
                        if (IsSupportedFile(name))
                        {
                            DataRow2 data = DefaultSourceFactory.CreateDefaultSource();
                            data.Lc("mirorel:fullpath", null);
                            data.Lc("mirorel:filename", name);

                            resources.AddIfAbsent(name, data);
                        }
                    }
                }
                finally
                {
                    if (callbackNames != null)
                    {
                        ((System.IDisposable)callbackNames).Dispose();
                    }
                }
            }
            else if (!StringUtil.Nm(metadataConnection.GetAllowedSchemaName()))
            {
                dirpath = StringUtil.Ty(metadataConnection.GetResolvedLocation());
            }
            else
            {
                dirpath = StringUtil.Ty(metadataConnection.GetLocationPath());
            }

            if (!StringUtil.Nm(dirpath))
            {
                System.IO.DirectoryInfo dir = new System.IO.DirectoryInfo(dirpath);
                if (dir.Exists)
                {
                    System.IO.FileInfo[] files = dir.GetFiles("*.*");
                    for (int i = 0; i < files.Length; i++)
                    {
                        string filename = files[i].Name;
                        if (IsSupportedFile(filename))
                        {
                            DataRow2 data = DefaultSourceFactory.CreateDefaultSource();
                            // Only disk entries get a mirorel:fullpath; all other sources store
                            // null.
                            data.Lc("mirorel:fullpath", files[i].FullName);
                            data.Lc("mirorel:filename", filename);

                            resources.AddIfAbsent(filename, data);
                        }
                    }
                }
            }

            // Names from GetSchemaManager().j() are added unless ExcludeEmbeddedSchemas is true;
            // this call creates the schema manager if it does not exist yet.
            if (!metadataConnection.GetBoolProperty("ExcludeEmbeddedSchemas", false))
            {
                foreach (string embeddedName in GetSchemaManager().j())
                {
                    if (IsSupportedFile(embeddedName))
                    {
                        DataRow2 data = DefaultSourceFactory.CreateDefaultSource();
                        data.Lc("mirorel:fullpath", null);
                        data.Lc("mirorel:filename", embeddedName);

                        resources.AddIfAbsent(embeddedName, data);
                    }
                }
            }

            return resources.GetItems();
        }

        public ItemList2<DataRow2> GetResourceMetadata(ResourceLocation doc)
        {
            ArgumentList scriptHeaders = new ArgumentList();
            scriptHeaders.S("@info", "1");

            PendingChangeSet client = new PendingChangeSet();
            IStreamContext context = ExecuteStatement(StatementRequest.ForMetadata(null, scriptHeaders), client);

            CacheResourceStream(context, doc);

            return client.TakePending();
        }

        /// <summary>
        /// Runs a resource on the context. A resource without inline text is handed over by
        /// ContentPath; inline text is built into a FileResource, reusing the last one when its
        /// text is identical.
        /// </summary>
        public void CacheResourceStream(IStreamContext context, ResourceLocation doc)
        {
            if (StringUtil.Nm(doc.ContentText))
            {
                context.Da(doc.ContentPath);
                return;
            }

            RequestContext context2 = ((SourceHost)context).N();

            FileResource script = null;
            try
            {
                lock (syncRoot)
                {
                    // Taking the cached script also clears the slot, so a cached FileResource is
                    // used by one call at a time; a second call with the same text builds its own.
                    if (lastSourceName != null && lastSourceName.Equals(doc.ContentText))
                    {
                        script = lastScript;
                        lastScript = null;
                        lastSourceName = null;
                    }
                }

                if (script == null)
                {
                    script = new FileResource(null);
                    script.R(doc.DirectoryPath, doc.FileName, doc.ContentText, null, null);
                }

                // Prepare and execute the script.
                script.OUp(context2);
            }
            finally
            {
                lock (syncRoot)
                {
                    // Keep the script for reuse unless another one is already cached.
                    if (lastScript == null)
                    {
                        if (script != null)
                        {
                            lastScript = script;
                            lastSourceName = doc.ContentText;
                        }
                        else
                        {
                            lastScript = null;
                            lastSourceName = null;
                        }
                    }
                }
            }
        }

        public void SendErrorResponse(IStreamContext context, CommandBase command)
        {
            context.Da(command);
        }

        /// <summary>
        /// Headers, when given, go to EventHost.j before the resource runs.
        /// </summary>
        public void SendResult(IStreamContext context, ResourceLocation doc, ArgumentList scriptHeaders)
        {
            if (scriptHeaders != null)
            {
                EventHost.j(((SourceHost)context).N(), scriptHeaders);
            }

            CacheResourceStream(context, doc);
        }

        /// <summary>
        /// Headers, when given, go to EventHost.j before the error command is handed to the
        /// context.
        /// </summary>
        public void SendErrorWithHeaders(IStreamContext context, CommandBase command, ArgumentList scriptHeaders)
        {
            if (scriptHeaders != null)
            {
                EventHost.j(((SourceHost)context).N(), scriptHeaders);
            }

            SendErrorResponse(context, command);
        }

        /// <summary>
        /// Builds a FileResource from the path (then calls K on it) when StringUtil.Nm accepts
        /// ContentText, and from the inline text otherwise, then wraps it with PageProvider.S.
        /// Unlike CacheResourceStream, nothing is cached here.
        /// </summary>
        internal PageProvider OpenResultStream(IStreamContext context, ResourceLocation doc, ArgumentList scriptHeaders, IPageLimiter daFactory)
        {
            SourceHost context2 = (SourceHost)context;
            if (StringUtil.Nm(doc.ContentText))
            {
                FileResource command = new FileResource(doc.ContentPath);
                command.K();

                return PageProvider.S(context2, command, null, scriptHeaders, daFactory, true);
            }
            else
            {
                FileResource command = new FileResource(null);
                command.R(doc.DirectoryPath, doc.FileName, doc.ContentText, null, null);

                return PageProvider.S(context2, command, null, scriptHeaders, daFactory, true);
            }
        }

        internal PageProvider OpenErrorStream(IStreamContext context, CommandBase command, ArgumentList scriptHeaders, IPageLimiter daFactory)
        {
            return PageProvider.S((SourceHost)context, command, null, scriptHeaders, daFactory, true);
        }

        /// <summary>
        /// Returns null when doc is null or has neither text nor path; inline text is used before
        /// the path when both are set.
        /// </summary>
        internal FileResource CreateResourceStream(ResourceLocation doc)
        {
            FileResource command = null;
            if (doc != null)
            {
                if (doc.ContentText != null)
                {
                    command = new FileResource(null);
                    command.R(doc.DirectoryPath, doc.FileName, doc.ContentText, null, null);
                    return command;
                }
                else if (doc.ContentPath != null)
                {
                    command = new FileResource(doc.ContentPath);
                    command.K();
                }
            }

            return command;
        }

        /// <summary>
        /// Computed on the first call from the resolved location and kept in metadataFolderPath.
        /// </summary>
        private string GetMetadataFolderPath()
        {
            if (metadataFolderPath == null)
            {
                metadataFolderPath = StringUtil.Id(metadataConnection.GetResolvedLocation(), false);
            }
            return metadataFolderPath;
        }

        /// <summary>
        /// Accepts only .rsd and .mirorel names, compared with the flag set to true. Names that
        /// EdmTypeMapper.wR matches are rejected.
        /// </summary>
        private static bool IsSupportedFile(string filename)
        {
            if (!(StringUtil.Tr(filename, ".rsd", true) || StringUtil.Tr(filename, ".mirorel", true)))
            {
                return false;
            }

            if (EdmTypeMapper.wR(filename))
            {
                return false;
            }

            return true;
        }

        // Create custom engine class
        private static StandardProvider CreateODataJavaEngine(ODataConnection2 connection)
        {
            // Recognised DisableEngineOptimization values pass flag 40
            // ("ITERATOR_SHALLOW_CLONE_RESULTS") or flag 41 ("COMPLEX_RSBSCRIPT") with false to
            // FeatureFlags.N before the engine is built; other values are ignored.
            string[] optimizationConfigVals = connection.GetStringArrayOption(EvdeFen.Sql.DbOptions.DisableEngineOptimization);
            if (optimizationConfigVals != null)
            {
                foreach (string val in optimizationConfigVals)
                {
                    if (val.Equals("ITERATOR_SHALLOW_CLONE_RESULTS"))
                    {
                        FeatureFlags.N(40, false);
                    }
                    else if (val.Equals("COMPLEX_RSBSCRIPT"))
                    {
                        FeatureFlags.N(41, false);
                    }
                }
            }

            // The engine location is the location folder if StringUtil.E finds "*.dll" entries in
            // it, or else its bin subfolder if that passes StringUtil.TE and has such entries.
            // Otherwise, or on any error, it stays null.
            string location = null;
            try
            {
                string jarfolder = StringUtil.Ty(connection.GetLocationPath());
                if (!StringUtil.Nm(jarfolder))
                {
                    string jarfolderbin = StringUtil.A(jarfolder, "bin");
                    if (StringUtil.E(jarfolder, "*.dll").Length > 0)
                    {
                        location = jarfolder;
                    }
                    else if (StringUtil.TE(jarfolderbin) && StringUtil.E(jarfolderbin, "*.dll").Length > 0)
                    {
                        location = jarfolderbin;
                    }
                }
            }
            catch (System.Exception)
            {
            }

            // A type set in the MIRORELKnownOperations option replaces the default TypeResolver
            // instance. It needs a public parameterless constructor and must be an EventCallback;
            // any failure while creating or casting it is rethrown as ConnectorException.
            System.Type custom = (System.Type)connection.GetDbOption(EvdeFen.Sql.DbOptions.MIRORELKnownOperations);
            EventCallback known;
            if (custom != null)
            {
                try
                {
                    known = (EventCallback) System.Activator.CreateInstance(custom);
                }
                catch (System.Exception e)
                {
                    throw new ConnectorException("", StringUtil.CJ(e), e);
                }
            }
            else
            {
                known = CreateKnownOperations();
            }

            // Known operations that implement ISupportConnection are given the source factory.
            if (known is ISupportConnection)
            {
                ((ISupportConnection)known).SetConnection(connection);
            }

            return new StandardProvider(null, location, known, 8);
        }

        private static EventCallback CreateKnownOperations()
        {
            return TypeResolver.GetInstance();
        }

        // File Locations.
        public static readonly int FlagFileSystem = 0x01;
        public static readonly int FlagScriptManager = 0x02;
        public static readonly int FlagSearchEngine = 0x04;

        /// <summary>
        /// Same value as FlagFileSystem.
        /// </summary>
        public static readonly int FlagDefault = 0x01;
    }
}
