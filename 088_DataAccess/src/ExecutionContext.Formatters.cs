using System;

namespace DataAccess
{
	/// <summary>
	/// The script run's lookups that FormatterCall (Values.cs) makes: a value formatter (h) or an item formatter (xx) by
	/// name, like 090's OperationLoader (LoadFormatter, LoadItemFormatter) over 088's resolver of the engine's types
	/// (CoreOperationResolver: "MELMETRO." + name, the name, then the core operations and FunctionTypeResolver's
	/// MELMETRO.FORMATTERS.* table, whose keys are upper case); jxv, the run's variables (087's RequestContext.variables, the
	/// feeds a call saved by URL); T, a static function of a class (087's RequestContext.HandleRequest, FormatterEvaluator's
	/// CallStatic at the same place).
	/// </summary>
	internal partial class ExecutionContext
	{
		// 087's RequestContext.variables: nothing of 088 fills it (087's CallKeyword saves its feeds there)
		internal readonly VariableTable jxv = new VariableTable();

		// 090's OperationLoader.LoadFormatter
		public IFormatter h(string name) { return LoadFormatter<IFormatter>(name, "FORMATTERS."); }

		// 090's OperationLoader.LoadItemFormatter: the item formatters' namespace after the formatters'
		public IItemFormatter xx(string name) { return LoadFormatter<IItemFormatter>(name, "FORMATTERS.", "ITEMFORMATTERS."); }

		// 087's RequestContext.HandleRequest: it calls no static function and gives null, which FormatterCall passes on as null
		public object T(string className, string name, string[] arguments) { return null; }

		private static T LoadFormatter<T>(string name, params string[] namespaces) where T : class
		{
			CoreOperationResolver resolver = (CoreOperationResolver)CoreOperationResolver.GetInstance();
			string upper = name.ToUpperInvariant();
			System.Collections.Generic.List<string> candidates = new System.Collections.Generic.List<string> { name, upper };
			foreach (string space in namespaces)
			{
				candidates.Add(space + upper);
			}
			foreach (string candidate in candidates)
			{
				Type type = resolver.ResolveType(candidate);
				if (type != null && typeof(T).IsAssignableFrom(type))
				{
					return (T)Activator.CreateInstance(type);
				}
			}
			throw new ProviderException("mirorel:load_formatter", "The formatter '" + name + "' could not be found.");
		}

		/// <summary>The run's variables by name: T a value or null.</summary>
		internal sealed class VariableTable : System.Collections.Hashtable
		{
			public object T(object key) { return key == null ? null : this[key]; }
		}
	}
}
