namespace DataAccess
{
	internal partial class ExecutionContext
	{
		// 090's OperationLoader.LoadFeedFormatter (ForNode's format, FormatterCall's feed formatter): the engine's types (CoreOperationResolver:
		// "MELMETRO." + name, the name), then the formatters' and feed formatters' namespaces, as h/xx look up the other formatters
		public IFeedFormatter a(string name)
		{
			CoreOperationResolver resolver = (CoreOperationResolver)CoreOperationResolver.GetInstance();
			string upper = name.ToUpperInvariant();
			foreach (string candidate in new string[] { name, upper, "FORMATTERS." + upper, "FEEDFORMATTERS." + upper })
			{
				System.Type type = resolver.ResolveType(candidate);
				if (type != null && typeof(IFeedFormatter).IsAssignableFrom(type))
				{
					return (IFeedFormatter)System.Activator.CreateInstance(type);
				}
			}
			throw new ProviderException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
		}

		// 087's RequestContext.ExecuteNamed (SettingsStore, ScriptElement, MirorelIterator): the operation of a name run with the items given (null: the current ones)
		public void a(string name, DataItem input, IResultApplier receiver, DataItem output, DataItem meta)
		{
			Run(AttributeKeys.i(this, null, name), input, receiver, output, meta);
		}

		// 087's RequestContext.ExecuteCallable (MirorelIterator's command): an operation object run so, through its feed (StreamItemSource, 087's OperationCall)
		public void g(CacheHandlerBase operation, DataItem input, IResultApplier receiver, DataItem output, DataItem meta)
		{
			Run(new StreamItemSource(operation), input, receiver, output, meta);
		}

		// 087's RequestContext.Execute: the items and the receiver pushed while the source runs
		private void Run(IFeedSource source, DataItem input, IResultApplier receiver, DataItem output, DataItem meta)
		{
			if (input != null) { this.xO(input); }
			if (output != null) { this.xd(output); }
			if (meta != null) { this.xK(meta); }
			if (receiver != null) { this.xy(receiver); }
			try
			{
				source.Load(this, true);
			}
			finally
			{
				if (input != null) { this.o(); }
				if (output != null) { this.a(); }
				if (meta != null) { this.f(); }
				if (receiver != null) { this.h(); }
			}
		}
	}
}
