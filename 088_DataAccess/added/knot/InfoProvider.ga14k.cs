namespace DataAccess
{
	/// <summary>
	/// The info keyword (mirorel:info; ScriptElement takes its FeedInfo, MirorelScriptRunner stops printing the text inside
	/// it): ported from 087's InfoCommand (087_SqlFunctions/src/SqlFunctions/InfoCommand.cs), its info read from the element
	/// as 090's CacheInfo reads it; l its definition (Descriptor), f the info (GetOutput). It does nothing when run.
	/// </summary>
	internal sealed class InfoProvider : IQueryHandler
	{
		internal static ElementDefinition l = new ElementDefinition("info", "mirorel:info", "api:info", "arc:info", System.Array.Empty<string>());

		private string name;

		private ParseNode node;

		private FeedInfo info;

		public InfoProvider(ParseNode node)
		{
			this.node = node;
			this.name = l.Y(node);
			ScriptExecutor.b(this.node.x());
			this.info = new FeedInfo(this.GetHandlerName(), AttributeKeys.n(this.node.jvf == null ? "" : this.node.jvf.juv));
			this.info.Read(this.node);
		}

		public FeedInfo f()
		{
			return this.info;
		}

		public void HandleQuery(ExecutionContext context)
		{
			context.xj(this.node.L);
			context.p(this);
			context.C(this);
		}

		public string GetHandlerName()
		{
			return this.name;
		}

		public void HandleCommand(CodeEmitter emitter)
		{
			if (emitter is CodeEmitter2)
			{
				emitter.q("There is nothing to be done when Info Executes").b();
				return;
			}
			emitter.p(this.GetHandlerName());
		}
	}
}
