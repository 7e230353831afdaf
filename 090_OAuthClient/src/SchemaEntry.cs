/*
 * Caches one schema's tables, columns and procedures. Tables are split into TypeGroup objects, one
 * per table or view type from the settings' TableTypeProvider, keyed in upper case; columns and
 * procedures live in their own maps with their own CacheScope. AddItem fills these, SetFilter
 * invalidates them, SetState records completeness without lowering Complete, and Fetch answers
 * only when that completeness allows, returning null otherwise.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class SchemaEntry
	{
		internal SchemaEntry(SchemaInfo schemaInfo, ConnectionSettings settings)
		{
			this.schemaInfo = schemaInfo;
			this.settings = settings;
			this.columnState = CacheScope.None;
			this.procedureState = CacheScope.None;
			this.columns = new OrderedMap();
			this.procedures = new OrderedMap();
			this.typeGroups = new OrderedMap();
			ITableTypeExtension schemaTypeExtension = this.settings.TableTypeProvider;
			// Type names are upper-cased so lookups from AddItem, GetTypeGroups and GetTables,
			// which upper-case too, match; a name listed twice would make AddEntry throw, since
			// OrderedDictionary rejects duplicate keys.
			foreach (string text in schemaTypeExtension.GetTableTypes())
			{
				this.typeGroups.AddEntry(text.ToUpper(), new TypeGroup(text, this.settings));
			}
			foreach (string text2 in schemaTypeExtension.GetViewTypes())
			{
				this.typeGroups.AddEntry(text2.ToUpper(), new TypeGroup(text2, this.settings));
			}
		}

		private static ItemList<object> Collect(CacheScope state, string name, OrderedMap map)
		{
			ItemList<object> items = new ItemList<object>();
			// A null name asks for every cached object, which is answered only when the scope is
			// Complete.
			if (name == null)
			{
				lock (map)
				{
					System.Collections.IDictionaryEnumerator enumerator = map.GetEnumerator();
					while (enumerator.MoveNext())
					{
						items.Add(enumerator.Value);
					}
				}
			}
			else
			{
				string text = MetadataContainer.Y(name);
				if (map.ContainsKey(text))
				{
					items.Add(map.GetValue(text));
				}
			}
			// Example: with state Partial, a named object that is cached is returned, while a
			// missing one or a request for all gives null; with Complete an empty list is a valid
			// answer.
			if (name == null && state != CacheScope.Complete)
			{
				return null;
			}
			if (items.yC() == 0 && state != CacheScope.Complete)
			{
				return null;
			}
			return items;
		}

		public SchemaInfo GetSchemaInfo()
		{
			return this.schemaInfo;
		}

		public void SetFilter(ObjectKind kind, string name)
		{
			if (kind == ObjectKind.Table)
			{
				// GetValue gives null for a missing key, so a schema without a TABLE or VIEW group
				// ignores the invalidation.
				TypeGroup group = (TypeGroup)this.typeGroups.GetValue("TABLE");
				if (group != null)
				{
					group.SetFilter(name);
				}
			}
			else if (kind == ObjectKind.View)
			{
				TypeGroup group = (TypeGroup)this.typeGroups.GetValue("VIEW");
				if (group != null)
				{
					group.SetFilter(name);
				}
			}
			else if (kind == ObjectKind.Column)
			{
				// A null name clears all columns and resets to None; a single name is removed from
				// a copy that replaces the map, and the scope becomes Partial even if that name
				// was not cached.
				if (name == null)
				{
					this.columns = new OrderedMap();
					this.columnState = CacheScope.None;
					return;
				}
				string text = MetadataContainer.Y(name);
				OrderedMap map = this.columns.Clone();
				map.RemoveKey(text);
				this.columns = map;
				this.columnState = CacheScope.Partial;
			}
			else if (kind == ObjectKind.Procedure)
			{
				if (name == null)
				{
					this.procedures = new OrderedMap();
					this.procedureState = CacheScope.None;
					return;
				}
				string text2 = MetadataContainer.Y(name);
				OrderedMap map2 = this.procedures.Clone();
				map2.RemoveKey(text2);
				this.procedures = map2;
				this.procedureState = CacheScope.Partial;
			}
		}

		public void SetState(ObjectKind kind, CacheScope state, string[] types)
		{
			if (kind == ObjectKind.Table)
			{
				using (ItemEnumerator<TypeGroup> enumerator = this.GetTypeGroups(types).a())
				{
					while (enumerator.MoveNext())
					{
						TypeGroup group = enumerator.Current;
						// SetState does not replace Complete, so a later Partial or None does not
						// lower a fully loaded group.
						if (group.State != CacheScope.Complete)
						{
							group.State = state;
						}
					}
					return;
				}
			}
			if (kind == ObjectKind.Column)
			{
				if (this.columnState != CacheScope.Complete)
				{
					this.columnState = state;
					return;
				}
			}
			else if (kind == ObjectKind.Procedure && this.procedureState != CacheScope.Complete)
			{
				this.procedureState = state;
			}
		}

		public void AddItem(ObjectKind kind, string name, object value)
		{
			if (kind == ObjectKind.Table)
			{
				TypeGroup group = null;
				string text = ((TableInfo)value).GetTableType();
				// Tables without a type are filed under TABLE.
				if (text == null)
				{
					text = "TABLE";
				}
				else
				{
					text = text.ToUpper();
				}
				if (this.typeGroups.ContainsKey(text))
				{
					group = (TypeGroup)this.typeGroups.GetValue(text);
				}
				else
				{
					// A type not set up by the TableTypeProvider is refused rather than stored.
					throw new ArgumentException("The table type '" + text + "' is not supported!");
				}
				group.AddItem(name, value);
				return;
			}
			if (kind == ObjectKind.Column)
			{
				string text2 = MetadataContainer.Y(name);
				// Replacing removes first, so the column moves to the end of the map's order;
				// unlike SetFilter this changes the current map in place.
				if (this.columns.ContainsKey(text2))
				{
					this.columns.RemoveKey(text2);
					this.columns.AddEntry(text2, value);
				}
				else
				{
					this.columns.AddEntry(text2, value);
				}
			}
			else if (kind == ObjectKind.Procedure)
			{
				string text3 = MetadataContainer.Y(name);
				if (this.procedures.ContainsKey(text3))
				{
					this.procedures.RemoveKey(text3);
					this.procedures.AddEntry(text3, value);
					return;
				}
				this.procedures.AddEntry(text3, value);
			}
		}

		public ItemList<object> Fetch(ObjectKind kind, string name, string[] types)
		{
			ItemList<object> result;
			if (kind == ObjectKind.Column)
			{
				result = this.GetColumns(name);
			}
			else if (kind == ObjectKind.Procedure)
			{
				result = this.GetProcedures(name);
			}
			else if (kind == ObjectKind.Table)
			{
				result = this.GetTables(name, types);
			}
			else
			{
				// Only Column, Procedure and Table are cached here; other kinds get null.
				result = null;
			}
			return result;
		}

		private ItemList<TypeGroup> GetTypeGroups(string[] types)
		{
			ItemList<TypeGroup> groups = new ItemList<TypeGroup>();
			// A null array or a null first element selects all groups; otherwise the names are
			// upper-cased and types with no group are skipped.
			if (types == null || types[0] == null)
			{
				lock (this.typeGroups)
				{
					System.Collections.IDictionaryEnumerator enumerator = this.typeGroups.GetEnumerator();
					while (enumerator.MoveNext())
					{
						groups.Add((TypeGroup)enumerator.Value);
					}
				}
			}
			else
			{
				for (int i = 0; i < types.Length; i++)
				{
					string text = types[i].ToUpper();
					if (this.typeGroups.ContainsKey(text))
					{
						groups.Add((TypeGroup)this.typeGroups.GetValue(text));
					}
				}
			}
			return groups;
		}

		private ItemList<object> GetColumns(string name)
		{
			return SchemaEntry.Collect(this.columnState, name, this.columns);
		}

		private ItemList<object> GetProcedures(string name)
		{
			return SchemaEntry.Collect(this.procedureState, name, this.procedures);
		}

		private ItemList<object> GetTables(string name, string[] types)
		{
			ItemList<object> items = new ItemList<object>();
			ItemList<string> typeNames = new ItemList<string>();
			// A null array or a null first element lists every type here, as in GetTypeGroups.
			if (types == null || (types.Length > 0 && types[0] == null))
			{
				lock (this.typeGroups)
				{
					System.Collections.IDictionaryEnumerator enumerator = this.typeGroups.GetEnumerator();
					while (enumerator.MoveNext())
					{
						typeNames.Add((string)enumerator.Key);
					}
				}
			}
			else
			{
				for (int i = 0; i < types.Length; i++)
				{
					typeNames.Add(types[i].ToUpper());
				}
			}
			// Types with no group add nothing, but any known group that cannot answer makes the
			// whole result null. Example: types {"table","view"} reads the TABLE and VIEW groups.
			for (int j = 0; j < typeNames.yC(); j++)
			{
				string text = typeNames.bf(j);
				if (this.typeGroups.ContainsKey(text))
				{
					ItemList<object> found = ((TypeGroup)this.typeGroups.GetValue(text)).GetItems(name);
					if (found == null)
					{
						return null;
					}
					items.B(found);
				}
			}
			return items;
		}

		private CacheScope columnState;

		private CacheScope procedureState;

		private SchemaInfo schemaInfo;

		private ConnectionSettings settings;

		private OrderedMap columns;

		private OrderedMap procedures;

		private OrderedMap typeGroups;
	}
}
