/*
 * Caches metadata for one catalog as a map of SchemaEntry objects keyed by the MetadataContainer.Y
 * form of the schema name. Register adds objects, creating a schema entry when needed; ApplyAction
 * invalidates them; SetSchemaStates records how complete each schema's lists are; and Fetch
 * answers only when the cached data is complete enough, returning null otherwise. Every change to
 * the schema map itself is made on a clone or a new map that is then assigned, so enumerations
 * taken from the old map are not disturbed.
 */
using EvdeFen;
using EvdeFen.Sql;
using MelmeTro;

namespace OAuthClient
{
	internal sealed class CatalogEntry
	{
		public CatalogEntry(CatalogInfo catalogInfo, ConnectionSettings settings)
		{
			this.catalogInfo = catalogInfo;
			this.settings = settings;
			this.State = CacheScope.None;
			this.schemas = new OrderedMap();
		}

		public CatalogInfo GetCatalogInfo()
		{
			return this.catalogInfo;
		}

		public void ApplyAction(ObjectKind kind, string schema, string name)
		{
			// Non-schema kinds go to the SchemaEntry filters, for every cached schema when schema
			// is null.
			if (kind != ObjectKind.Schema)
			{
				if (schema == null)
				{
					foreach (SchemaEntry entry in this.GetSchemas())
					{
						entry.SetFilter(kind, name);
					}
					return;
				}
				// FindSchema returns null for an uncached schema, which is then ignored.
				SchemaEntry found = this.FindSchema(schema);
				if (found != null)
				{
					found.SetFilter(kind, name);
				}
				return;
			}
			else
			{
				if (schema == null)
				{
					// Dropping all schemas resets State to None; dropping one leaves the list
					// Partial, and a schema that is not cached changes nothing.
					this.schemas = new OrderedMap();
					this.State = CacheScope.None;
					return;
				}
				string text = MetadataContainer.Y(schema);
				if (!this.schemas.ContainsKey(text))
				{
					return;
				}
				OrderedMap map = this.schemas.Clone();
				map.RemoveKey(text);
				this.schemas = map;
				this.State = CacheScope.Partial;
				return;
			}
		}

		public SchemaEntry FindSchema(string schema)
		{
			SchemaEntry result = null;
			string text = MetadataContainer.Y(schema);
			if (this.schemas.ContainsKey(text))
			{
				result = (SchemaEntry)this.schemas.GetValue(text);
			}
			return result;
		}

		private ItemList<SchemaEntry> GetSchemas()
		{
			ItemList<SchemaEntry> result = new ItemList<SchemaEntry>();
			// Locks the map object current at this moment; GetEnumerator itself works on a copy.
			lock (this.schemas)
			{
				System.Collections.IDictionaryEnumerator enumerator = this.schemas.GetEnumerator();
				while (enumerator.MoveNext())
				{
					result.Add((SchemaEntry)enumerator.Value);
				}
			}
			return result;
		}

		public void Refresh(string schema, string[] tableTypes, CacheScope state)
		{
			this.SetSchemaStates(ObjectKind.Table, state, schema, tableTypes);
		}

		public void SetColumnFilter(string schema, CacheScope state)
		{
			this.SetSchemaStates(ObjectKind.Column, state, schema, null);
		}

		public void SetProcedureFilter(string schema, CacheScope state)
		{
			this.SetSchemaStates(ObjectKind.Procedure, state, schema, null);
		}

		public void Register(ObjectKind kind, string schema, string name, object value)
		{
			if (kind != ObjectKind.Schema)
			{
				SchemaEntry entry = null;
				string text = MetadataContainer.Y(schema);
				if (this.schemas.ContainsKey(text))
				{
					entry = (SchemaEntry)this.schemas.GetValue(text);
					entry.AddItem(kind, name, value);
				}
				else
				{
					// The new schema entry carries the catalog's name, or null when this entry has
					// no CatalogInfo.
					entry = new SchemaEntry(new SchemaInfo((this.catalogInfo == null) ? null : this.catalogInfo.GetCatalogName(), schema, null), this.settings);
					entry.AddItem(kind, name, value);
					OrderedMap added = this.schemas.Clone();
					added.AddEntry(text, entry);
					this.schemas = added;
				}
				return;
			}
			// Registering a schema replaces any cached entry with a fresh SchemaEntry built from
			// value, which must be a SchemaInfo, so the replaced entry's cached tables, columns
			// and procedures are dropped.
			string text2 = MetadataContainer.Y(name);
			OrderedMap map = this.schemas.Clone();
			if (map.ContainsKey(text2))
			{
				map.RemoveKey(text2);
			}
			map.AddEntry(text2, new SchemaEntry((SchemaInfo)value, this.settings));
			this.schemas = map;
		}

		public ItemList<object> Fetch(ObjectKind kind, string schema, string name, string[] types)
		{
			ItemList<SchemaEntry> entries = new ItemList<SchemaEntry>();
			if (schema == null)
			{
				entries.B(this.GetSchemas());
			}
			else
			{
				SchemaEntry entry = this.FindSchema(schema);
				if (entry != null)
				{
					entries.Add(entry);
				}
			}
			if (kind == ObjectKind.Schema)
			{
				// A listing of all schemas, or a lookup that found nothing, is answered only when
				// State is Complete; otherwise null tells the caller the cache cannot answer.
				if (schema == null && this.State != CacheScope.Complete)
				{
					return null;
				}
				if (entries.yC() == 0 && this.State != CacheScope.Complete)
				{
					return null;
				}
				ItemList<object> infos = new ItemList<object>();
				foreach (SchemaEntry entry2 in entries)
				{
					infos.Add(entry2.GetSchemaInfo());
				}
				return infos;
			}
			// The same rule holds for other kinds, except that table requests skip it when
			// settings.CatalogState is Complete.
			if ((this.settings.CatalogState != CacheScope.Complete || kind != ObjectKind.Table) && schema == null && this.State != CacheScope.Complete)
			{
				return null;
			}
			if ((this.settings.CatalogState != CacheScope.Complete || kind != ObjectKind.Table) && entries.yC() == 0 && this.State != CacheScope.Complete)
			{
				return null;
			}
			ItemList<object> items = new ItemList<object>();
			foreach (SchemaEntry entry3 in entries)
			{
				ItemList<object> found = entry3.Fetch(kind, name, types);
				// One schema that cannot answer makes the whole result null rather than a partial
				// list.
				if (found == null)
				{
					return null;
				}
				items.B(found);
			}
			return items;
		}

		private void SetSchemaStates(ObjectKind kind, CacheScope state, string schema, string[] types)
		{
			if (schema == null)
			{
				foreach (SchemaEntry entry in this.GetSchemas())
				{
					entry.SetState(kind, state, types);
				}
				return;
			}
			// SchemaEntry.SetState leaves a scope that is already Complete unchanged.
			SchemaEntry entry2 = this.FindSchema(schema);
			if (entry2 != null)
			{
				entry2.SetState(kind, state, types);
			}
		}

		public CacheScope State;

		private CatalogInfo catalogInfo;

		private ConnectionSettings settings;

		private OrderedMap schemas;
	}
}
