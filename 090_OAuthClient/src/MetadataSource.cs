using System;
using System.IO;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// The scripts of a connection and their runs (the request context of DataAccessBase2, like 087's
	/// MetadataCacheManager): a script is looked up by name (u) on disk in the connection's Location (ith), among the
	/// driver's embedded scripts (l, ResourceProvider: the repo holds none for REST) or on the server (x: a
	/// REST connection has no server-side scripts); the scripts are listed (r), parsed (t), described by their info block
	/// (P), and run in a script context made for a request (CreateContext), which holds the connection, the data access,
	/// the statement, the query and its parameters and the request's inputs, and gives its items to a ResultCollector.
	/// </summary>
	internal sealed partial class MetadataSource
	{
		/// <summary>A script of the connection's Location folder.</summary>
		public static readonly int ith = 1;

		/// <summary>A script embedded in the driver.</summary>
		public static readonly int l = 2;

		/// <summary>A script of the server.</summary>
		public static readonly int x = 4;

		private readonly IDataSession session;
		private readonly IConnection connection;
		private readonly IDataAccess dataAccess;
		private readonly object syncRoot = new object();
		private FeedUrls host;
		private ResourceProvider embedded;

		public MetadataSource(IDataSession session, IDataAccess dataAccess)
		{
			this.session = session;
			this.connection = session.GetSessionLimits();
			this.dataAccess = dataAccess;
		}

		/// <summary>The data connection of the requests.</summary>
		public IConnection F() { return this.connection; }

		/// <summary>A script context for one request: its items go to the collector (none when null).</summary>
		public MIRORELContext CreateContext(MirorelCallBinder request, ResultCollector collector)
		{
			lock (this.syncRoot)
			{
				if (this.host == null)
				{
					this.host = new FeedUrls(this.GetSchemaDirectory(), null);
				}
			}
			MIRORELContext context = this.host.F(collector == null ? null : new ResultSink(collector), null, null, null, 8);
			// Runs of the chain are scripted and keep the items they give out read-only (087's BuildRequest).
			FeatureFlags options = ((ScriptContext)context).GetExecution().jrm;
			options.i = true;
			options.Flag6 = true;
			context.SetObject("connection", this.connection);
			context.SetObject("dataaccess", this.dataAccess);
			context.SetObject("logger", this.connection.GetLogger());
			context.SetObject("statestore", new StateStore());
			HeaderCollection properties = request == null ? null : request.GetProperties();
			properties = properties == null ? new HeaderCollection() : (HeaderCollection)properties.Clone();
			if (request != null)
			{
				SQLQuery query = request.GetQuery();
				context.SetObject("statement", request.GetStatement());
				context.SetObject("query", query == null ? null : query.GetQuery().Clone());
				context.SetObject("parameters", request.GetParameters());
				context.SetObject("behavior", request.GetBehavior());
				context.SetObject("queryid", query == null ? "" : query.GetQueryId());
				switch (request.GetOperation())
				{
					case 0:
						properties.t("@x-http-method", "GET");
						break;
					case 1:
						properties.t("@x-http-method", "POST");
						break;
					case 2:
						properties.t("@x-http-method", "MERGE");
						break;
					case 3:
						properties.t("@x-http-method", "DELETE");
						break;
					case 4:
						properties.t("@x-http-method", "GETDELETED");
						break;
				}
			}
			FeedUrls.Apply(((ScriptContext)context).GetExecution(), properties);
			return context;
		}

		public MIRORELContext D(MirorelCallBinder request, ResultCollector collector) { return this.CreateContext(request, collector); }

		/// <summary>A script by name from every source.</summary>
		public OperationDefinition FindOperation(string name) { return this.u(name, ith | l | x); }

		public OperationDefinition W(string name) { return this.FindOperation(name); }

		public OperationDefinition GetOperation(string name, int sources) { return this.u(name, sources); }

		/// <summary>
		/// A script by name from the given sources, the Location folder first, then the embedded scripts; a relative
		/// name is taken in the Location folder; null when none has it.
		/// </summary>
		public OperationDefinition u(string name, int sources)
		{
			if (StringUtil2.Tk(name))
			{
				return null;
			}
			OperationDefinition found = new OperationDefinition();
			try
			{
				found.FileName = Path.GetFileName(name);
				string folder = Path.GetDirectoryName(name);
				found.Directory = Path.IsPathRooted(name) ? folder : Path.Combine(this.GetSchemaDirectory(), folder ?? "");
			}
			catch (ArgumentException)
			{
				return null;
			}
			// Without a Location (and for a relative name) there is no folder to look in: the process's working folder is not one.
			if ((sources & ith) > 0 && Path.IsPathRooted(found.Directory ?? ""))
			{
				string path = Path.Combine(found.Directory, found.FileName);
				if (File.Exists(path))
				{
					found.d = path;
					found.b = File.ReadAllText(path);
					found.H = ith;
					return found;
				}
			}
			if ((sources & l) > 0)
			{
				string text = this.GetSchemaResolver().x(found.FileName);
				if (!StringUtil2.Tk(text))
				{
					found.b = text;
					found.H = l;
					return found;
				}
			}
			return null;
		}

		/// <summary>The scripts of the connection (mirorel:fullpath, mirorel:filename): those of the Location folder, then the embedded ones of other names.</summary>
		public ItemList<MIRORELItem> r()
		{
			ItemList<MIRORELItem> items = new ItemList<MIRORELItem>();
			System.Collections.Generic.HashSet<string> names = new System.Collections.Generic.HashSet<string>(StringComparer.OrdinalIgnoreCase);
			string folder = this.GetSchemaDirectory();
			if (!StringUtil2.Tk(folder) && Directory.Exists(folder))
			{
				string[] files = Directory.GetFiles(folder);
				Array.Sort(files, StringComparer.OrdinalIgnoreCase);
				foreach (string file in files)
				{
					string name = Path.GetFileName(file);
					if (IsSchemaFile(name) && names.Add(name))
					{
						items.Add(Listed(file, name));
					}
				}
			}
			if (!this.connection.GetBoolOption("ExcludeEmbeddedSchemas", false))
			{
				foreach (string name in this.GetSchemaResolver().D())
				{
					if (IsSchemaFile(name) && names.Add(name))
					{
						items.Add(Listed(null, name));
					}
				}
			}
			return items;
		}

		/// <summary>The description items of a script's info block (summary, data, input and output attributes); none without an info block.</summary>
		public ItemList<MIRORELItem> P(OperationDefinition script)
		{
			MirorelScriptRunner runner = this.t(script);
			CacheInfo info = runner == null || runner.rootBlock == null ? null : runner.rootBlock.g();
			return info == null ? new ItemList<MIRORELItem>() : info.Describe();
		}

		/// <summary>The script parsed, null without one.</summary>
		public MirorelScriptRunner t(OperationDefinition script)
		{
			if (script == null || script.b == null)
			{
				return null;
			}
			MirorelScriptRunner runner = new MirorelScriptRunner(script.d, Path.GetFileNameWithoutExtension(script.FileName));
			runner.ParseSource(Path.GetFileNameWithoutExtension(script.FileName), script.Directory, script.b, null, null);
			return runner;
		}

		/// <summary>Runs a script in a request's context.</summary>
		public void RunOperation(MIRORELContext context, OperationDefinition script)
		{
			this.t(script).Execute(((ScriptContext)context).GetExecution());
		}

		public void W(MIRORELContext context, OperationDefinition script) { this.RunOperation(context, script); }

		/// <summary>Runs a script with more inputs.</summary>
		public void r(MIRORELContext context, OperationDefinition script, HeaderCollection inputs)
		{
			this.AddInputs(context, inputs);
			this.RunOperation(context, script);
		}

		/// <summary>Calls an operation with more inputs.</summary>
		public void j(MIRORELContext context, MIRORELOperation operation, HeaderCollection inputs)
		{
			this.AddInputs(context, inputs);
			context.Call(operation);
		}

		/// <summary>The items of a script's run as they come (an iterator that runs it on its own thread and hands them to the feed).</summary>
		public ItemIterator c(MIRORELContext context, OperationDefinition script, HeaderCollection inputs, ICompilable feed)
		{
			return ItemIterator.Create((ScriptContext)context, this.t(script), null, inputs, feed, true);
		}

		/// <summary>The items of an operation's call as they come.</summary>
		public ItemIterator E(MIRORELContext context, MIRORELOperation operation, HeaderCollection inputs, ICompilable feed)
		{
			return ItemIterator.Create((ScriptContext)context, operation, null, inputs, feed, true);
		}

		private void AddInputs(MIRORELContext context, HeaderCollection inputs)
		{
			if (inputs == null)
			{
				return;
			}
			Item input = ((ScriptContext)context).GetExecution().x("_input");
			foreach (System.Collections.DictionaryEntry entry in inputs)
			{
				if (entry.Value is string)
				{
					input.AppendAttribute((string)entry.Key, (string)entry.Value);
				}
			}
		}

		internal ResourceProvider GetSchemaResolver()
		{
			if (this.embedded == null)
			{
				this.embedded = ResourceProvider.Create(this.connection.GetSchemaName());
			}
			return this.embedded;
		}

		/// <summary>The connection's Location folder, absolute (empty without one).</summary>
		private string GetSchemaDirectory()
		{
			string location = this.connection.gf();
			return StringUtil2.Tk(location) ? "" : Path.GetFullPath(location);
		}

		private static MIRORELItem Listed(string path, string name)
		{
			MIRORELItem item = ItemFactory.CreateEmptyItem();
			item.SetAttr("mirorel:fullpath", path);
			item.SetAttr("mirorel:filename", name);
			return item;
		}

		private static bool IsSchemaFile(string name)
		{
			if (!name.EndsWith(".rsd", StringComparison.OrdinalIgnoreCase) && !name.EndsWith(".mirorel", StringComparison.OrdinalIgnoreCase))
			{
				return false;
			}
			return !TimeConstants.IsSystemTable(name);
		}
	}
}
