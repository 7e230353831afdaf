/*
 * Maps operation names to the types that implement them, through a lazily created singleton. A
 * fixed table of core operations is filled on the first lookup. Each lookup then tries the name
 * with the core prefix added, then the name as given, searching the factory's registered types,
 * the core table and the operation registry in that order.
 */
using System;

namespace OAuthClient
{
	internal sealed class CoreOperationResolver : OperationResolverBase
	{
		private static OperationResolverBase instance;

		private static VariableDictionary<string, System.Type> coreOperations;

		private CoreOperationResolver() : base()
		{
		}

		/// <summary>
		/// Lazy singleton created without a lock; GetOperationType locks on this instance, so the
		/// instance must be obtained here first.
		/// </summary>
		public static OperationResolverBase GetInstance()
		{
			if (instance == null)
			{
				instance = new CoreOperationResolver();
			}
			return instance;
		}

		public System.Type GetOperationType(string name)
		{
			// Double-checked initialization, so concurrent first lookups fill the table only once.
			if (coreOperations == null)
			{
				lock (instance)
				{
					if (coreOperations == null)
					{
						coreOperations = new VariableDictionary<string, System.Type>();
						coreOperations.Set("MELMETRO.COREOPS.PSEUDOTABLESELECT", typeof(PseudoTableSelectOperation));
						coreOperations.Set("MELMETRO.COREOPS.PSEUDOTABLEINSERT", typeof(PseudoTableInsertOperation));
						coreOperations.Set("MELMETRO.COREOPS.PSEUDOTABLEUPDATE", typeof(PseudoTableUpdateOperation));
						coreOperations.Set("MELMETRO.COREOPS.PSEUDOTABLEDELETE", typeof(PseudoTableDeleteOperation));
						coreOperations.Set("MELMETRO.COREOPS.EXECOPERATION", typeof(QueryOperation));
						coreOperations.Set("MELMETRO.COREOPS.INSTALLLICENSE", typeof(InstallLicenseOperation));
						coreOperations.Set("MELMETRO.COREOPS.CLEARMETADATACACHE", typeof(ClearMetadataCacheOperation));
						coreOperations.Set("MELMETRO.COREOPS.LISTINDEXES", typeof(ListIndexesOperation));
					}
				}
			}
			Type type = null;
			// Case-insensitive prefix check. Example: "COREOPS.LISTINDEXES" is tried as
			// "MELMETRO.COREOPS.LISTINDEXES" and resolves to ListIndexesOperation; names already
			// carrying the prefix go straight to the plain lookup.
			if (!StringUtil2.StartsWith(name, "MELMETRO.", true))
			{
				type = LookupType("MELMETRO." + name);
			}
			if (type == null)
			{
				type = LookupType(name);
			}
			return type;
		}

		/// <summary>
		/// Factory-registered types are checked before the core table, so a registration under the
		/// same full name takes precedence; when neither has it, the registry decides.
		/// </summary>
		private static System.Type LookupType(string name)
		{
			if (DataAccessFactory.OperationTypes.ContainsKey(name))
			{
				return DataAccessFactory.OperationTypes.Get(name);
			}
			if (coreOperations.ContainsKey(name))
			{
				return coreOperations.Get(name);
			}
			return OperationRegistry.FindType(name);
		}

		public object GetDefaultValue(string name)
		{
			return null;
		}
	}
}
