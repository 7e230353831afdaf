/*
 * Maps command names to their types for the provider through a lazily created singleton. A lookup
 * tries AppConfig.I first, then a fixed table of built-in command types, then FormatterRegistry.
 */
using System;
namespace ODataProvider
{
	internal sealed class TypeResolver : EventCallback
	{
		private static EventCallback instance;

		private static KeyValueMap<string, Type> knownTypes;

		private TypeResolver()
		{
		}

		public static EventCallback GetInstance()
		{
			if (TypeResolver.instance == null)
			{
				TypeResolver.instance = new TypeResolver();
			}
			return TypeResolver.instance;
		}

		/// <summary>
		/// Unless StringUtil.TN matches the name against "MELMETRO.", the prefixed form is tried
		/// first: "COREOPS.LISTINDEXES" becomes "MELMETRO.COREOPS.LISTINDEXES" and resolves to
		/// ListIndexesProcedure. The bare name is the fallback.
		/// </summary>
		public Type ResolveType(string name)
		{
			if (TypeResolver.knownTypes == null)
			{
				// Checked again under the lock so the table is filled only once.
				lock (TypeResolver.instance)
				{
					if (TypeResolver.knownTypes == null)
					{
						TypeResolver.knownTypes = new KeyValueMap<string, Type>();
						TypeResolver.knownTypes.N("MELMETRO.COREOPS.PSEUDOTABLESELECT", typeof(SelectQueryCommand));
						TypeResolver.knownTypes.N("MELMETRO.COREOPS.PSEUDOTABLEINSERT", typeof(DmlCommand));
						TypeResolver.knownTypes.N("MELMETRO.COREOPS.PSEUDOTABLEUPDATE", typeof(UpdateCommand2));
						TypeResolver.knownTypes.N("MELMETRO.COREOPS.PSEUDOTABLEDELETE", typeof(DeleteCommand));
						TypeResolver.knownTypes.N("MELMETRO.COREOPS.EXECOPERATION", typeof(PagedQueryOperation));
						TypeResolver.knownTypes.N("MELMETRO.COREOPS.INSTALLLICENSE", typeof(PfB));
						TypeResolver.knownTypes.N("MELMETRO.COREOPS.CLEARMETADATACACHE", typeof(PSj));
						TypeResolver.knownTypes.N("MELMETRO.COREOPS.LISTINDEXES", typeof(ListIndexesProcedure));
					}
				}
			}
			Type type = null;
			if (!StringUtil.TN(name, "MELMETRO.", true))
			{
				type = TypeResolver.LookupType("MELMETRO." + name);
			}
			if (type == null)
			{
				type = TypeResolver.LookupType(name);
			}
			return type;
		}

		private static Type LookupType(string name)
		{
			Type result;
			if (AppConfig.I.ContainsKey(name))
			{
				result = AppConfig.I.N(name);
			}
			else if (TypeResolver.knownTypes.ContainsKey(name))
			{
				result = TypeResolver.knownTypes.N(name);
			}
			else
			{
				result = FormatterRegistry.ResolveType(name);
			}
			return result;
		}

		/// <summary>
		/// No values are resolved; every name gives null.
		/// </summary>
		public object ResolveValue(string name)
		{
			return null;
		}
	}
}
