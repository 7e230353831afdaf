namespace DataAccess
{
	internal partial class ExecutionContext
	{
		// 090's ExecutionContext2.i (OperationLoader.LoadFeedFormatter): the feed formatter of a type name, "MelmeTro." + name first
		public IFeedFormatter a(string name)
		{
			foreach (string typeName in new string[] { "MelmeTro." + name, name })
			{
				System.Type type = typeof(ExecutionContext).Assembly.GetType(typeName, false, true);
				if (type != null && typeof(IFeedFormatter).IsAssignableFrom(type))
				{
					return (IFeedFormatter)System.Activator.CreateInstance(type);
				}
			}
			throw new ProviderException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
		}

		// 087's RequestContext.ExecuteNamed/Execute: the operation of a name run with the items given pushed (null: the current ones)
		public void a(string name, DataItem input, IResultApplier receiver, DataItem output, DataItem meta)
		{
			IFeedSource source = AttributeKeys.i(this, null, name);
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
