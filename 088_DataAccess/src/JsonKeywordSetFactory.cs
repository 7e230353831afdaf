namespace DataAccess
{
	/// <summary>
	/// The script engine that EngineContext runs a statement's scripts and operations with (createDefaultEngineContext;
	/// JsonSchemaParser makes one with no arguments), 089's StandardProvider at the same place of 089's EntityProvider: made
	/// with a name (none), the folder of the script assemblies, the resolver of the operations' types (CoreOperationResolver
	/// or the connection's MIRORELKnownOperations) and the run mode (8: no web host); it keeps a first context (F), which the
	/// thread that makes the engine takes (b) and clears, and makes a new one for every other request (o): a context over a
	/// new run with no receiver yet. The resolver and the folder are kept for the calls of operations by name.
	/// </summary>
	internal sealed class JsonKeywordSetFactory
	{
		private readonly string name;
		private readonly string location;
		private readonly ITypeResolver knownOperations;
		private readonly int mode;

		// 089's ProviderBase2.Connection: the first context
		public CacheContext F;

		// 089's StandardProvider(): an engine of no name and folder
		public JsonKeywordSetFactory() : this(null, null, null, 8) { }

		public JsonKeywordSetFactory(string name, string location, ITypeResolver knownOperations, int mode)
		{
			this.name = name;
			this.location = location;
			this.knownOperations = knownOperations;
			this.mode = mode;
			F = o();
		}

		// 089's StandardProvider.GetConnection
		public CacheContext b() { return F; }

		// 089's StandardProvider.CreateConnection
		public CacheContext o() { return new EngineScriptContext(new ExecutionContext(null, null)); }
	}

	/// <summary>
	/// An operation's context over a script run (the CacheContext that the engine hands out and casts to ListenerHost),
	/// following 090's ScriptContext (OAuthClient.ScriptNodes.cs, 087's OperationContext): the run's current input, output and meta
	/// items when it is made; GetInputAt counts from 0 (AnalyticsRequestHandler reads the date ranges so); PushRow gives a copy
	/// of the output item to the innermost receiver and empties the output; PutFlag and WriteLog push a row titled by the
	/// name with the text as its description (090's PushItem(title, description): OAuthFlow's ERROR row, the file
	/// operations' log rows), Save and FlushResults push the output (090's PushItem()); an operation is run with its input item
	/// pushed (and a receiver of its rows, with paging).
	/// </summary>
	internal sealed class EngineScriptContext : CacheContext, ListenerHost
	{
		private readonly ExecutionContext context;
		private readonly DataItem input;
		private readonly DataItem output;
		private readonly DataItem meta;

		public EngineScriptContext(ExecutionContext context)
		{
			this.context = context;
			this.input = context.l();
			this.output = context.C();
			this.meta = context.D();
		}

		public ExecutionContext Y() { return context; }

		public string GetInput(string name) { return input.GetValue(name, true); }

		public int GetInputCount(string name) { return input.CountValues(name, true); }

		public string GetInputAt(string name, int index) { return input.GetNthValue(name, true, index + 1); }

		public ConnectionProperties2 GetInputItem() { return new MirorelItemView(input); }

		public ConnectionProperties2 GetDefaultItem() { return new MirorelItemView(meta, true); }

		public ConnectionProperties2 GetOutputItem() { return new MirorelItemView(output, true); }

		public ConnectionProperties2 CreateRow() { return new MirorelItemView(new DataItem(), true); }

		public void SetOutput(string name, string value) { output.SetValue(name, value); }

		public void PutFlag(string name, string value)
		{
			output.SetValue("rss:title", name);
			output.SetValue("rss:description", value);
			PushRow();
		}

		public void PushRow()
		{
			try
			{
				context.xF(DataItem.Y(output, false));
			}
			finally
			{
				output.XtL("*");
			}
		}

		public object GetObject(string name) { return context.xl(name); }

		public void SetObject(string name, object value) { context.x(name, value); }

		public void Invoke(CacheHandlerBase handler, ConnectionProperties2 input) { Run(handler, input, null); }

		public void InvokeWithPaging(CacheHandlerBase handler, ConnectionProperties2 input, IPageHandler receiver)
		{
			Run(handler, input, receiver == null ? null : new PageSink(receiver));
		}

		public void WriteLog(string name, string message) { PutFlag(name, message); }

		// 090's MapPath (ResourceHelper.ResolveFilePath): a path made full against the run's folder
		public string ResolvePath(string path) { return path == null ? null : AttributeKeys.ResolveRelativePath(context, context.pp().G, path); }

		public void Save() { PushRow(); }

		public void FlushResults() { PushRow(); }

		// 090's ScriptContext.CallInternal/CallWithCallback: only the engine's items are taken as input
		private void Run(CacheHandlerBase handler, ConnectionProperties2 item, IResultApplier sink)
		{
			if (handler == null)
			{
				throw new ProviderException("mirorel:call", "The operation must be specified.");
			}
			if (item != null && !(item is MirorelItemView))
			{
				throw new ProviderException("mirorel:call", "The input item used with the call is not a valid MelmeTro item.");
			}
			context.xO(item == null ? new DataItem() : ((MirorelItemView)item).GetRow());
			if (sink != null)
			{
				context.xy(sink);
			}
			try
			{
				handler.Execute(new EngineScriptContext(context));
			}
			finally
			{
				if (sink != null)
				{
					context.h();
				}
				context.o();
			}
		}

		/// <summary>The rows of a run handed to a page handler, each a copy (090's CallbackItemSink).</summary>
		internal sealed class PageSink : IResultApplier
		{
			private readonly IPageHandler handler;

			public PageSink(IPageHandler handler) { this.handler = handler; }

			public void ApplyResult(ExecutionContext context, DataItem item) { handler.AddItem(new MirorelItemView(DataItem.Y(item, false))); }
		}
	}

	internal static class CacheContextCalls
	{
		// 090's ScriptContext.Call(name): the operation or script of a name run on the current items (ExecutionContext.a)
		public static void dB(this CacheContext context, string name)
		{
			if (name == null)
			{
				throw new ProviderException("mirorel:call", "The operation must be specified.");
			}
			((ListenerHost)context).Y().a(name, null, null, null, null);
		}
	}
}
