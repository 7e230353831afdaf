/*
 * Prepares script request contexts, locates schema files (.rsd and .mirorel) and runs them for one
 * connection and data access. BuildRequest lazily creates one shared script host and fills each
 * request context with the connection, data access, logger, query details and a method name.
 * ResolveFile tries the server auth options, then the API profile or disk, then the embedded
 * script registry, and returns the first match as a SchemaLocation. ExecuteFileLoad,
 * CreateFileRequest or CreateFileLoader turn that location into a ScriptRunner. syncRoot guards
 * the lazy host and registry, plus the single cached runner that ExecuteFileLoad reuses when the
 * same content runs again.
 */
using System;
using System.Threading;

using EvdeFen.Sql;
using EvdeFen.Sql.Core.Type;
using EvdeFen.Sql.Core.IO;
using System.IO;
using EvdeFen.Sql.Core.Collection;

namespace SqlFunctions
{
	/// <summary>A class to manage the rowset descriptor cache and lazy operations for a virtual database server.</summary>
	internal class MetadataCacheManager
	{

		/// <summary>
		/// connection comes from the context's GetEngineMode, and logger is null when that is null.
		/// </summary>
		public MetadataCacheManager(IDataContext provider, EvdeFen.Sql.IDataAccess dataAccess)
		{
			dataContext = provider;
			connection = provider.GetEngineMode();
			this.dataAccess = dataAccess;
			logger = connection == null ? null : connection.GetLogger();
		}

		/// <summary>
		/// Returns a context ready for one script run; the caller still chooses and executes the
		/// script.
		/// </summary>
		public ConnectionProperties BuildRequest(RequestOptions request, StatementCollector buffer)
		{
			ConnectionProperties context = null;
			// Double-checked so that only one host is built. The thread that builds it takes its
			// first context from G. Every other call, including one that lost the race inside the
			// lock, takes its context from r.
			if (scriptHost == null)
			{
				lock (syncRoot)
				{
					if (scriptHost == null)
					{
						scriptHost = CreateScriptHost(connection);
						context = scriptHost.G();
						scriptHost.f = null;
					}
				}
			}
			if (context == null)
			{
				context = scriptHost.r();
			}
			var obj = context;
			var operationContext = (OperationContext) obj;
			var requestContext = operationContext.n();
			requestContext.options.IsScripted = true;
			requestContext.options.IsReadOnly = true;
			// Scripts see either the IDataContext or the ProviderConnection2 under "connection",
			// depending on the UseICoreConnectionInProvider option.
			if (connection.GetBoolOptionFor(EvdeFen.Sql.DbOptions.UseICoreConnectionInProvider, false))
			{
				requestContext.SetObject("connection", dataContext);
			}
			else
			{
				requestContext.SetObject("connection", connection);
			}
			requestContext.SetObject("dataaccess", dataAccess);
			EvdeFen.Sql.ILogger iLogger = connection == null ? null : connection.GetLogger();
			requestContext.SetObject("logger", iLogger);
			requestContext.SetObject("statestore", new StatementCache(iLogger));
			// Statement, query, parameters, behavior and query id are published only for a
			// non-null request; with a null request none of these keys are set.
			if (request != null)
			{
				requestContext.SetObject("statement", request.GetStatement());
				var sqlQuery = request.GetQuery();

				var query = (sqlQuery == null ? null : (EvdeFen.Sql.SqlParser) sqlQuery.GetQuery().Clone());
				requestContext.SetObject("query", query);
				requestContext.SetObject("parameters", request.GetParameters());
				requestContext.SetObject("behavior", request.GetBehavior());
				requestContext.SetObject("queryid", (sqlQuery == null) ? "" : sqlQuery.GetQueryId());


				var contextValues = new IContextValue[]
				{
					new ConnectionContextValue(this.GetDataConnection()),
					new QueryContextValue(query, request.GetParameters(), request.GetBehavior())
				};

				NullMarker.a(requestContext, contextValues);
			}

			// When a collector is given, rows emitted by the script are routed into it through an
			// ItemCollector callback.
			if (buffer != null)
			{
				requestContext.InsertCallback(new ItemCollector(buffer));
			}
			// The request's own properties table is used when present, so the method key below is
			// written into the caller's table.
			var properties = request == null ? null : request.GetProperties();
			if (properties == null)
			{
				properties = new SynchronizedHashtable();
			}

			if (request != null)
			{
				// Maps the operation to a method: 0 GET, 1 POST, 2 MERGE, 3 DELETE, 4 GETDELETED.
				// Any other value, such as the -1 from CreateForName, adds no method.
				switch (request.GetOperation())
				{
				    case 0:
				        properties.Put("@x-http-method", "GET");
				        break;
				    case 1:
				        properties.Put("@x-http-method", "POST");
				        break;
				    case 2:
				        properties.Put("@x-http-method", "MERGE");
				        break;
				    case 3:
				        properties.Put("@x-http-method", "DELETE");
				        break;
				    case 4:
				        properties.Put("@x-http-method", "GETDELETED");
				        break;
				}
			}
			RequestHost.PopulateInput(requestContext, properties);
			return context;
		}

		public ProviderConnection2 GetDataConnection()
		{
			return connection;
		}

		/// <summary>
		/// Picks one registry per manager, once. "Connect" is used when multiple schemas are
		/// supported, or when the schema name is flagged by ge or passes the ch check against
		/// Lv(connection). Otherwise the schema name itself is used, for example "Sales".
		/// </summary>
		public ScriptRegistry GetSchemaInfo()
		{
			if (scriptRegistry != null)
			{
				return scriptRegistry;
			}
			
			lock (syncRoot)
			{
				if (scriptRegistry == null)
				{
					string pString;
					if (connection.IsOptionEnabled(EvdeFen.Sql.DbOptions.SupportsMultipleSchemas))
					{
						pString = "Connect";
					}
					else
					{
						pString = this.GetDataConnection().GetSchemaName();

						if (StringUtil2.ge(pString) || StringUtil2.ch(pString, QueryRewriter.Lv(connection)))
						{
							pString = "Connect";
						}
					}
					scriptRegistry = ScriptRegistry.ForConnection(pString);
				}

				return scriptRegistry;
			}
		}

		/// <summary>
		/// Searches all three sources: 1 | 2 | 4 = 7.
		/// </summary>
		public SchemaLocation FindFile(string pRowsetPath)
		{
			return ResolveFile(pRowsetPath, CacheFlag | EngineFlag | ServerFlag);
		}

		/// <summary>
		/// pFlags selects the sources, but the order is fixed: server, then cache, then engine.
		/// SourceKind on the result records which flag matched.
		/// </summary>
		public SchemaLocation ResolveFile(string pRowsetPath, int pFlags)
		{
			if (StringUtil2.ge(pRowsetPath))
			{
				return null;
			}

			var location = new SchemaLocation();

			try
			{
				var directoryName = Path.GetDirectoryName(pRowsetPath);
				location.FileName = Path.GetFileName(pRowsetPath);
				// Rooted paths keep their own directory, while relative ones are placed under the
				// schema directory. Any path exception returns null.
				if (Path.IsPathRooted(pRowsetPath))
				{
					location.Directory = directoryName;
				}
				else
				{
					location.Directory = StringUtil2.a(GetSchemaDirectory(), directoryName, false);
				}
			}
			catch (Exception)
			{
				return null;
			}

			// A name from the auth options that ge does not flag wins, with Directory cleared. An
			// exception here returns null at once, whereas a cache exception below is only logged
			// and the engine lookup still runs.
			if ((pFlags & ServerFlag) > 0)
			{
				var authOptions = connection.GetAuthOptions();
				if (authOptions != null)
				{
					try
					{
						var pname = authOptions.Normalize(location.FileName);
						if (!StringUtil2.ge(pname))
						{
							location.Directory = null;
							location.Content = pname;
							location.SourceKind = ServerFlag;
							return location;
						}
					}
					catch (Exception ex)
					{
						if (logger != null)
						{
							logger.Log(5, "[ |Q-Id]\t[META|Schema] Engine ", LocalizedMessages2.Format("Warning: {0}", new object[] { StringUtil2.QA(ex) }), "META", "Schema");
						}
						return null;
					}
				}
			}
			if ((pFlags & CacheFlag) > 0)
			{
				// With an API profile, only its content is tried and the disk is not checked.
				// Without one, the path built by k is accepted when it passes e, with Content null
				// and FilePath set.
				var apiProfile = connection.GetApiProfile();
				try
				{
					if (apiProfile != null)
					{
						string profileContent = apiProfile.Format(location.FileName, false);

						if (!StringUtil2.ge(profileContent))
						{
							location.FilePath = null;
							location.Content = profileContent;							
							location.SourceKind = CacheFlag;
							return location;
						}
					}
					else
					{
						string fS = StringUtil2.k(location.Directory, location.FileName);

						if (StringUtil2.e(fS))
						{
							location.FilePath = fS;
							location.Content = null;
							location.SourceKind = CacheFlag;
							return location;
						}
					}
				}
				catch (Exception ex2)
				{
					if (logger != null)
					{
						logger.Log(5, "[ |Q-Id]\t[META|Schema] Engine ", LocalizedMessages2.Format("Warning: {0}", new object[] { StringUtil2.QA(ex2) }), "META", "Schema");
					}
				}
			}
			// Embedded scripts are looked up by file name alone, without the directory.
			if ((pFlags & EngineFlag) > 0)
			{
				var script = GetSchemaInfo().GetScript(location.FileName);
				if (!StringUtil2.ge(script))
				{
					location.FilePath = null;
					location.Content = script;
					location.SourceKind = EngineFlag;
					return location;
				}
			}
			// When no source matched, the miss is logged as an invalid object name if a logger
			// exists, and null is returned.
			if (logger != null)
			{
				string gV;
				try
				{
					gV = StringUtil2.gv(location.FileName);
				}
				catch (IOException ex3)
				{
					gV = location.FileName;
				}
				logger.Log(5, "[ |Q-Id]\t[META|Schema] Engine ", LocalizedMessages2.Format("Invalid object name '{0}'", new object[]
				{
					gV
				}), "META", "Schema");
			}
			return null;
		}

		/// <summary>
		/// Collects schema file names from auth tokens, then from API profile keys or a directory,
		/// then from embedded scripts unless ExcludeEmbeddedSchemas is set. AddIfAbsent keeps the
		/// first row per name, so earlier sources win: "Orders.rsd" found both on disk and embedded
		/// keeps the disk row with its full path.
		/// </summary>
		public ItemList<DataRow2> ListAllObjects()
		{
			var items = new KeyedList<DataRow2>();
			var authOptions = connection.GetAuthOptions();

			if (authOptions != null)
			{
				using (var tokens = authOptions.GetTokens().i())
				{
					while (tokens.MoveNext())
					{
						var name = tokens.Current;
						if (IsSchemaFile(name))
						{
							DataRow2 row = SessionFactory.CreateSession();
							row.pU("mirorel:fullpath", (string)null);
							row.pU("mirorel:filename", name);
							items.AddIfAbsent(name, row);
						}
					}
				}
			}
			string pString = null;
			var apiProfile = connection.GetApiProfile();
			if (apiProfile != null)
			{
				using (var keys = apiProfile.GetKeys().i())
				{
					while (keys.MoveNext())
					{
						string name = keys.Current;
						if (IsSchemaFile(name))
						{
							var row = SessionFactory.CreateSession();
							row.pU("mirorel:fullpath", (string)null);
							row.pU("mirorel:filename", name);
							items.AddIfAbsent(name, row);
						}
					}
				}
			}
			else if (!StringUtil2.ge(connection.GetProfileSchema()))
			{
				// Without a profile, the directory is the schema location when a profile schema is
				// set, and the connection location otherwise; only these rows carry a full path.
				pString = StringUtil2.gQ(connection.GetSchemaLocation());
			}
			else
			{
				pString = StringUtil2.gQ(connection.GetLocation());
			}
			if (!StringUtil2.ge(pString))
			{
				var directoryInfo = new DirectoryInfo(pString);
				if (directoryInfo.Exists)
				{
					var files = directoryInfo.GetFiles("*.*");

					for (int i3 = 0; i3 < files.Length; i3++)
					{
						var fileInfo = files[i3];
						var name = fileInfo.Name;
						if (IsSchemaFile(name))
						{
							var row = SessionFactory.CreateSession();
							row.pU("mirorel:fullpath", fileInfo.FullName);
							row.pU("mirorel:filename", name);
							items.AddIfAbsent(name, row);
						}
					}
				}
			}
			if (!connection.GetBoolOption("ExcludeEmbeddedSchemas", false))
			{
				string[] scriptNames = GetSchemaInfo().ListScriptNames();
				string[] array = scriptNames;

				for (int i4 = 0; i4 < array.Length; i4++)
				{
					string name = array[i4];
					if (IsSchemaFile(name))
					{
						var row = SessionFactory.CreateSession();
						row.pU("mirorel:fullpath", (string)null);
						row.pU("mirorel:filename", name);
						items.AddIfAbsent(name, row);
					}
				}
			}
			return items.GetItems();
		}

		public ItemList<DataRow2> LoadFileObjects(SchemaLocation rowsetLocation)
		{
			var attribs = new SynchronizedHashtable();
			attribs.Put("@info", "1");
			var buffer = new StatementCollector();
			var context = BuildRequest(RequestOptions.CreateForName(null, attribs), buffer);
			ExecuteFileLoad(context, rowsetLocation);
			return buffer.TakeStatements();
		}

		/// <summary>
		/// When ge(Content) holds, only FilePath is passed to NV, and nothing is parsed or cached.
		/// </summary>
		public void ExecuteFileLoad(ConnectionProperties evalcontext, SchemaLocation rowsetLocation)
		{
			if (StringUtil2.ge(rowsetLocation.Content))
			{
				evalcontext.NV(rowsetLocation.FilePath);
				return;
			}

			var operationContext = (OperationContext) evalcontext;
			var requestContext = operationContext.n();
			ScriptRunner runner = null;
			object obj;
			bool flag;
			try
			{
				obj = this.syncRoot;
				flag = false;
				try
				{
					System.Threading.Monitor.Enter(obj, ref flag);

					// The cached runner is taken only for identical content, and the slot is
					// emptied, so two threads never run the same runner at once. Any other call
					// parses a new runner.
					if (this.cachedContent != null && this.cachedContent.Equals(rowsetLocation.Content))
					{
						runner = this.cachedRunner;
						this.cachedRunner = null;
						this.cachedContent = null;
					}
				}
				finally
				{
					if (flag)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
				if (runner == null)
				{
					runner = new ScriptRunner((string)null);
					runner.ParseScript(rowsetLocation.Directory, rowsetLocation.FileName, rowsetLocation.Content, null, null);
				}
				runner.Execute(requestContext);
			}
			finally
			{

				// Runs in finally, so the runner is offered back whether Execute returned or
				// threw. It is stored only if the slot is still empty, which keeps a runner
				// another thread cached meanwhile. Example: two loads of the same content in
				// sequence parse once, and the second reuses the runner.
				obj = this.syncRoot;
				flag = false;
				try
				{
					System.Threading.Monitor.Enter(obj, ref flag);

					if (this.cachedRunner == null)
					{
						if (runner != null)
						{
							this.cachedRunner = runner;
							this.cachedContent = rowsetLocation.Content;
						}
						else
						{
							this.cachedRunner = null;
							this.cachedContent = null;
						}
					}
				}
				finally
				{
					if (flag)
					{
						System.Threading.Monitor.Exit(obj);
					}
				}
			}
		}

		public void SubmitResult(ConnectionProperties evalcontext, OperationBase uri)
		{
			evalcontext.NV(uri);
		}

		/// <summary>
		/// Both WithOptions methods add attribs to the context's input before delegating; null
		/// attribs add nothing.
		/// </summary>
		public void ExecuteFileLoadWithOptions(ConnectionProperties evalcontext, SchemaLocation rowsetLocation, SynchronizedHashtable attribs)
		{
			if (attribs != null)
			{
				RequestHost.PopulateInput(((OperationContext) evalcontext).n(), attribs);
			}
			ExecuteFileLoad(evalcontext, rowsetLocation);
		}

		public void SubmitResultWithOptions(ConnectionProperties evalcontext, OperationBase uri, SynchronizedHashtable attribs)
		{
			if (attribs != null)
			{
				RequestHost.PopulateInput(((OperationContext) evalcontext).n(), attribs);
			}
			this.SubmitResult(evalcontext, uri);
		}

		/// <summary>
		/// Builds an iterator instead of running the script at once. When ge(Content) holds, the
		/// runner is built from FilePath and Run is called; otherwise the content is parsed with
		/// Directory and FileName.
		/// </summary>
		internal MirorelIterator CreateFileRequest(ConnectionProperties evalcontext, SchemaLocation rowsetLocation, SynchronizedHashtable attribs, IFeedBase feed)
		{
			var operationContext = (OperationContext) evalcontext;
			if (StringUtil2.ge(rowsetLocation.Content))
			{
				var runner = new ScriptRunner(rowsetLocation.FilePath);
				runner.Run();
				return MirorelIterator.Create(operationContext, runner, null, attribs, feed, true);
			}

			var runner2 = new ScriptRunner((string)null);
			runner2.ParseScript(rowsetLocation.Directory, rowsetLocation.FileName, rowsetLocation.Content, null, null);
			return MirorelIterator.Create(operationContext, runner2, null, attribs, feed, true);
		}

		internal MirorelIterator CreateResultRequest(ConnectionProperties evalcontext, OperationBase uri, SynchronizedHashtable attribs, IFeedBase feed)
		{
			return MirorelIterator.Create((OperationContext) evalcontext, uri, null, attribs, feed, true);
		}

		/// <summary>
		/// Returns null for a null location, or when both Content and FilePath are null. Any
		/// non-null Content, even an empty one, is parsed in preference to the path, unlike
		/// CreateFileRequest, which tests ge.
		/// </summary>
		internal ScriptRunner CreateFileLoader(SchemaLocation rowsetLocation)
		{
			ScriptRunner runner = null;
			if (rowsetLocation != null)
			{
				if (rowsetLocation.Content != null)
				{
					runner = new ScriptRunner((string)null);
					runner.ParseScript(rowsetLocation.Directory, rowsetLocation.FileName, rowsetLocation.Content, null, null);
					return runner;
				}
				if (rowsetLocation.FilePath != null)
				{
					runner = new ScriptRunner(rowsetLocation.FilePath);
					runner.Run();
				}
			}
			return runner;
		}

		/// <summary>
		/// Cached on first use without locking, so the schema location is read once per manager.
		/// </summary>
		private string GetSchemaDirectory()
		{
			if (schemaDirectory == null)
			{
				schemaDirectory = StringUtil2.QD(connection.GetSchemaLocation(), false);
			}
			return schemaDirectory;
		}

		/// <summary>
		/// Accepts names matched by k against ".rsd" or ".mirorel", then drops those that
		/// IsSystemTable reports.
		/// </summary>
		private static bool IsSchemaFile(string pFileName)
		{
			if (!StringUtil2.k(pFileName, ".rsd", true) && !StringUtil2.k(pFileName, ".mirorel", true))
			{
				return false;
			}
			return !SqlMetadataHelpers.IsSystemTable(pFileName);
		}

		/// <summary>
		/// Builds the shared script host. The DisableEngineOptimization names listed clear
		/// ResourceSettings flags 40 and 41, and other names are ignored.
		/// </summary>
		private static AppConstants CreateScriptHost(ProviderConnection2 pConnection)
		{
			var disabledOptimizations = pConnection.GetOptionStringArray(EvdeFen.Sql.DbOptions.DisableEngineOptimization);
			if (disabledOptimizations != null)
			{
				foreach (string pValue in disabledOptimizations)
				{
					if (pValue.Equals("ITERATOR_SHALLOW_CLONE_RESULTS"))
					{
						ResourceSettings.SetFlag(40, false);
					}
					else if (pValue.Equals("COMPLEX_RSBSCRIPT"))
					{
						ResourceSettings.SetFlag(41, false);
					}
				}
			}
			string path;
			// The host path is the connection location if P finds "*.dll" there. Otherwise it is
			// its "bin" subfolder when that passes go and holds dlls, and null in every other
			// case, including any exception.
			try
			{
				string text = StringUtil2.gQ(pConnection.GetLocation());
				if (StringUtil2.ge(text))
				{
					path = null;
				}
				else
				{
					var binPath = StringUtil2.k(text, "bin");
					if (StringUtil2.P(text, "*.dll").Length != 0)
					{
						path = text;
					}
					else if (StringUtil2.go(binPath) && StringUtil2.P(binPath, "*.dll").Length != 0)
					{
						path = binPath;
					}
					else
					{
						path = null;
					}
				}
			}
			catch (Exception)
			{
				path = null;
			}
			// A type given by the MIRORELKnownOperations option is created through its
			// parameterless constructor, and failures are wrapped in ProviderException. Without
			// that option, the default resolver instance is used.
			var type = (Type)pConnection.GetDbOption(EvdeFen.Sql.DbOptions.MIRORELKnownOperations);
			DataSource dataSource;
			if (type != null)
			{
				try
				{
					dataSource = (DataSource)Activator.CreateInstance(type);
				}
				catch (Exception ex2)
				{
					throw new ProviderException("", StringUtil2.QA(ex2), ex2);
				}
			}
			else
			{
				dataSource = CreateDefaultDataSource();
			}
			if (dataSource is EvdeFen.Sql.ISupportConnection)
			{
				((EvdeFen.Sql.ISupportConnection) dataSource).SetConnection(pConnection);
			}
			return new AppConstants((string)null, path, dataSource, 8);
		}

		private static DataSource CreateDefaultDataSource()
		{
			return CoreOpTypeResolver.GetInstance();
		}

		/// <summary>
		/// Source bits for ResolveFile; DefaultFlag equals CacheFlag.
		/// </summary>
		public static readonly int CacheFlag					= 1;
		public static readonly int EngineFlag					= 2;
		public static readonly int ServerFlag					= 4;
		public static readonly int DefaultFlag					= 1;
		private AppConstants scriptHost;
		private ScriptRegistry scriptRegistry;
		private readonly IDataContext dataContext;
		private readonly ProviderConnection2 connection;
		private readonly EvdeFen.Sql.IDataAccess dataAccess;
		private string schemaDirectory;
		private EvdeFen.Sql.ILogger logger;
		/// <summary>
		/// The single cached parsed runner and the content it was parsed from; both are read and
		/// written only under syncRoot.
		/// </summary>
		private string cachedContent;
		private ScriptRunner cachedRunner;
		private readonly object syncRoot						= new object();
	}
}
