using System;

namespace SqlFunctions
{
	/// <summary>RequestContext's lookups of a script's components by name (ResolveService, ResolveTable, ResolveLoader,
	/// ResolveCallback, ResolveContext), following 090's OperationLoader (System.Data.EvdeFen.REST.dll.cs), which its
	/// ExecutionContext2 calls at the same places: the type found under the name in the request's library resolver
	/// (GetReporter), made with its parameterless constructor and kept only when it is of the kind asked for (the kinds of
	/// AssemblyRegistry: 1 OperationBase, 2 TableLoader, 3 FunctionLoader, 4 Formatter, 5 ContextLoader).</summary>
	internal static class ServiceResolverLoads
	{
		public static Formatter X(this ServiceResolver resolver, string name, RequestContext context)
		{
			object instance = FindInstance(name, 4, context);
			if (instance == null)
			{
				throw new ProviderException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (Formatter)instance;
		}

		public static TableLoader Q(this ServiceResolver resolver, string name, RequestContext context)
		{
			object instance = FindInstance(name, 2, context);
			if (instance == null)
			{
				throw new ProviderException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (TableLoader)instance;
		}

		public static FunctionLoader d(this ServiceResolver resolver, string name, RequestContext context)
		{
			object instance = FindInstance(name, 3, context);
			if (instance == null)
			{
				throw new ProviderException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
			}
			return (FunctionLoader)instance;
		}

		public static OperationBase j(this ServiceResolver resolver, string name, RequestContext context)
		{
			object instance = FindInstance(name, 1, context);
			if (instance == null)
			{
				throw new ProviderException("mirorel:load_operation", "The operation '" + name + "' could not be found.");
			}
			return (OperationBase)instance;
		}

		/// <summary>A compiled script is looked up by its exact name only.</summary>
		public static ContextLoader n(this ServiceResolver resolver, string name, RequestContext context)
		{
			TypeReference entry = context.GetReporter().FindType(name, 5);
			if (entry == null || entry.SystemType == null)
			{
				throw new ProviderException("mirorel:load_compiled_script", "The compiled script type '" + name + "' could not be found.");
			}
			return (ContextLoader)CreateInstance(entry, 5);
		}

		/// <summary>The "MelmeTro."-prefixed name first, then the bare name (the ops name of a lower-case name, else the name
		/// itself), then for the formatter kinds the Formatters namespace and the kind's own one (TableLoader none,
		/// FunctionLoader ItemFormatters, Formatter FeedFormatters), each as given and in lower case.</summary>
		private static object FindInstance(string name, int kind, RequestContext context)
		{
			ILibraryResolver registry = context.GetReporter();
			string typeName = MirorelUtils.ToOpsName(name);
			if (typeName == null)
			{
				typeName = name;
			}
			object instance = CreateInstance(registry.FindType("MelmeTro." + typeName, kind), kind);
			if (instance == null)
			{
				instance = CreateInstance(registry.FindType(typeName, kind), kind);
			}
			if (instance == null && (kind == 2 || kind == 3 || kind == 4))
			{
				instance = FindIn(registry, "MelmeTro.Formatters.", typeName, name, kind);
				if (instance == null && kind == 3)
				{
					instance = FindIn(registry, "MelmeTro.ItemFormatters.", typeName, name, kind);
				}
				else if (instance == null && kind == 4)
				{
					instance = FindIn(registry, "MelmeTro.FeedFormatters.", typeName, name, kind);
				}
			}
			return instance;
		}

		private static object FindIn(ILibraryResolver registry, string prefix, string typeName, string name, int kind)
		{
			object instance = CreateInstance(registry.FindType(prefix + typeName, kind), kind);
			if (instance == null)
			{
				instance = CreateInstance(registry.FindType(prefix + typeName.ToLowerInvariant(), kind), kind);
			}
			if (instance == null)
			{
				instance = CreateInstance(registry.FindType(prefix + name.ToLowerInvariant(), kind), kind);
			}
			return instance;
		}

		/// <summary>An instance of another kind than asked for is dropped (null), so the lookup goes on.</summary>
		private static object CreateInstance(TypeReference entry, int kind)
		{
			if (entry == null || entry.SystemType == null)
			{
				return null;
			}
			object instance = Activator.CreateInstance(entry.SystemType);
			return instance != null && GetKind(instance) == kind ? instance : null;
		}

		/// <summary>The first kind that matches, in 090's order (an object of several kinds counts as the first).</summary>
		private static int GetKind(object instance)
		{
			if (instance is OperationBase) return 1;
			if (instance is TableLoader) return 2;
			if (instance is Formatter) return 4;
			if (instance is FunctionLoader) return 3;
			if (instance is ContextLoader) return 5;
			return -1;
		}
	}
}
