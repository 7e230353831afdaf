/*
 * Indexes connector types from scanned assemblies into five TypeIndex tables, one for each kind
 * from 1 to 5. A type's kind comes from the base type it is assignable to. ScanAssembly caches a
 * ConnectorAssemblyScanner under the assembly's lowercased full name, guarded by syncRoot. It then
 * reflects the exported types and registers each concrete one in the index for every kind it
 * matches, recording it in the scanner as well. GetScanned reads that cache. FindType picks the
 * index for a kind and returns the first reference stored under the name. Each index has its own
 * lock, which Register and FindIn take.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace SqlFunctions
{
	internal sealed class AssemblyRegistry
	{
		/// <summary>
		/// Maps lookup names to lists of references of one kind. It does no locking itself; callers
		/// lock SyncRoot().
		/// </summary>
		private sealed class TypeIndex
		{
			private int kind;

			private Object syncRoot = new object();

			private Hashtable entries = new Hashtable();

			public object SyncRoot()
			{
				return this.syncRoot;
			}
			
			public TypeIndex(int kind)
			{
				this.kind = kind;
			}

			/// <summary>
			/// A type is stored under its FullName and under a normalized namespace.Name. A
			/// reference with Key and Info is also stored under a resource-derived key and its
			/// normalized form. When normalization leaves a key unchanged, the same reference is
			/// appended twice to one list.
			/// </summary>
			public void Add(TypeReference reference)
			{
				if (reference.SystemType != null)
				{
					string fullName = reference.SystemType.FullName;
					string @namespace = reference.SystemType.Namespace;
					Append(fullName, reference);
					string key = MirorelUtils.NormalizeFormatterName(@namespace + "." + reference.SystemType.Name, this.kind);
					Append(key, reference);
				}
				if (reference.Key != null && reference.Info != null)
				{
					string key = MirorelUtils.ChangeResourceExtension(reference.Info, reference.Key);
					Append(key, reference);
					string key2 = MirorelUtils.NormalizeFormatterName(key, this.kind);
					Append(key2, reference);
				}
			}

			public IList<TypeReference> Get(string name)
			{
				return this.Lookup(name);
			}

			/// <summary>
			/// Lists are created on first use and keep insertion order, so the earliest
			/// registration stays at index 0.
			/// </summary>
			private void Append(string name, TypeReference reference)
			{
				IList<TypeReference> list = this.Lookup(name);
				if (list == null)
				{
					list = new List<TypeReference>();
					this.entries[name] = list;
				}
				list.Add(reference);
			}

			private IList<TypeReference> Lookup(string name)
			{
				return (IList<TypeReference>)this.entries[name];
			}
		}
		
		private ErrorLogger logger;

		/// <summary>
		/// Keyed by the lowercased assembly full name, so names that differ only in case share one
		/// scanner.
		/// </summary>
		private Hashtable scanners = new Hashtable();

		private Object syncRoot = new object();

		private TypeIndex operationIndex;

		private TypeIndex tableIndex;

		private TypeIndex functionIndex;

		private TypeIndex formatterIndex;

		private TypeIndex contextIndex;

		public AssemblyRegistry(ErrorLogger errorLogger)
		{
			logger = errorLogger;
			operationIndex = new TypeIndex(1);
			tableIndex = new TypeIndex(2);
			functionIndex = new TypeIndex(3);
			formatterIndex = new TypeIndex(4);
			contextIndex = new TypeIndex(5);
		}

		public ConnectorAssemblyScanner ScanAssembly(Assembly assembly)
		{
			object obj = syncRoot;
			ConnectorAssemblyScanner scanner;
			lock (obj)
			{
				// A repeat call returns the existing scanner without rescanning, so each
				// assembly's types are registered once.
				scanner = (ConnectorAssemblyScanner)scanners[assembly.FullName.ToLowerInvariant()];
				if (scanner != null)
				{
					return scanner;
				}
				scanner = new ConnectorAssemblyScanner(assembly);
				scanners[assembly.FullName.ToLowerInvariant()] = scanner;
			}
			Type operationType = typeof(OperationBase);
			Type tableType = typeof(TableLoader);
			Type functionType = typeof(FunctionLoader);
			Type formatterType = typeof(Formatter);
			Type contextType = typeof(ContextLoader);
			Type[] array = new Type[0];
			try
			{
				// On a partial load failure, ReflectionTypeLoadException.Types holds null entries
				// for the types that failed; the null check below skips them.
				array = assembly.GetExportedTypes();
			}
			catch (ReflectionTypeLoadException ex)
			{
				array = ex.Types;
			}
			Type[] array2 = array;
			foreach (Type type in array2)
			{
				if (type != null)
				{
					Type type2 = type;
					// Abstract types and interfaces are skipped. A type deriving from several base
					// types is registered in each matching index and added to the scanner once per
					// kind.
					if (!type2.IsAbstract && !type2.IsInterface)
					{
						if (operationType.IsAssignableFrom(type))
						{
							Register(type, operationIndex);
							scanner.AddConnector(type, 1);
						}
						if (tableType.IsAssignableFrom(type))
						{
							Register(type, tableIndex);
							scanner.AddConnector(type, 2);
						}
						if (functionType.IsAssignableFrom(type))
						{
							Register(type, functionIndex);
							scanner.AddConnector(type, 3);
						}
						if (formatterType.IsAssignableFrom(type))
						{
							Register(type, formatterIndex);
							scanner.AddConnector(type, 4);
						}
						if (contextType.IsAssignableFrom(type))
						{
							Register(type, contextIndex);
							scanner.AddConnector(type, 5);
						}
					}
				}
			}
			return scanner;
		}

		public ConnectorAssemblyScanner GetScanned(AssemblyName assemblyName)
		{
			if (assemblyName == null)
			{
				return null;
			}
			object obj = syncRoot;
			ConnectorAssemblyScanner result;
			lock (obj)
			{
				result = (ConnectorAssemblyScanner)scanners[assemblyName.FullName.ToLowerInvariant()];
			}
			return result;
		}

		/// <summary>
		/// Kinds outside 1 to 5 return null.
		/// </summary>
		public TypeReference FindType(string name, int kind)
		{
			switch (kind)
			{
			case 1:
				return FindIn(name, operationIndex);
			case 2:
				return FindIn(name, tableIndex);
			case 3:
				return FindIn(name, functionIndex);
			case 4:
				return FindIn(name, formatterIndex);
			case 5:
				return FindIn(name, contextIndex);
			default:
				return null;
			}
		}

		private TypeReference FindIn(string name, TypeIndex index)
		{
			object obj = index.SyncRoot();
			TypeReference result;
			lock (obj)
			{
				IList<TypeReference> list = index.Get(name);
				if (list == null || list.Count == 0)
				{
					return null;
				}
				// With several types under one name, the first one registered wins.
				result = list[0];
			}
			return result;
		}

		private void Register(Type type, TypeIndex index)
		{
			object obj = index.SyncRoot();
			lock (obj)
			{
				// Failures while building keys are swallowed, so one bad type does not stop the
				// scan. Keys appended before the failure remain.
				try
				{
					TypeReference reference = new TypeReference();
					reference.SystemType = type;
					index.Add(reference);
				}
				catch
				{
				}
			}
		}
	}
}
