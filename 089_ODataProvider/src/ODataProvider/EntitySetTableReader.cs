/*
 * Lists an OData service's entity sets and singletons as table rows, each laid out in the eleven
 * positions that RegisterColumnIndexes assigns. Execute runs Initialize and then LoadFeedUrl,
 * which reads UseSimpleNames and the base url before ReadMetadataOrFeed picks a path. When Url
 * ends in "$metadata", the response is parsed at once and WriteEntityTables emits every entity set
 * from it. Otherwise the request goes out through ML with this object as its third argument, and
 * ProcessEntry turns entries into rows using the same layout. BaseUrl, useSimpleNames,
 * ContentType, needsHeader and seenTitles carry state between these steps.
 */
using System;

namespace ODataProvider
{
	internal class EntitySetTableReader : ODataRequestBuilder, CommandBase, IOperationListener
	{
		public string GetDescription()
		{
			return "";
		}

		void CommandBase.Execute(IStreamContext context) { WriteMetadata(context); }
		public void WriteMetadata(IStreamContext context)
		{
			Initialize(context);
			this.LoadFeedUrl(context);
		}

		public void LoadFeedUrl(IStreamContext context)
		{
			// Stops unless HashUtil.C accepts the context and StringUtil.Nm holds for the FeedURL
			// property. In every other case neither the settings below nor the request are
			// touched.
			if (!HashUtil.C(context) || !StringUtil.Nm(Connection.GetConnectionProperty("FeedURL")))
			{
				return;
			}
			useSimpleNames = Connection.GetBoolProperty("UseSimpleNames", false);
			BaseUrl = Payload.Dq("url");
			// A trailing slash is ensured so that href values can be built by plain concatenation:
			// a url "service" becomes "service/", and entity set Orders then gets
			// "service/Orders".
			if (!StringUtil.Nm(BaseUrl) && !BaseUrl.EndsWith("/"))
			{
				BaseUrl += "/";
			}
			ReadMetadataOrFeed(Session);
		}

		protected internal virtual void ReadMetadataOrFeed(IStreamContext context) 
		{
			// ToLower makes the "$metadata" test case-insensitive, so a Url ending in "$METADATA"
			// also takes the direct path.
			if (!StringUtil.Nm(Connection.GetConnectionProperty("Url")) && Connection.GetConnectionProperty("Url").ToLower().EndsWith("$metadata"))
			{
				ContentItem service = ODataRequestBuilder.ReadResponse(context, Payload);
				// _DetectedODataVersion is filled from service.Score only under the StringUtil.Nm
				// check, so an already stored value is kept. The rows below read it back at
				// position 9.
				if (StringUtil.Nm(Connection.GetConnectionProperty("_DetectedODataVersion")))
				{
					Connection.SetConnectionProperty("_DetectedODataVersion", string.Concat(service.Score));
				}
				WriteEntityTables(service, Session, Connection, BaseUrl);
				return;
			}
			// Without $metadata the payload asks for headers in the output. When UseCsrfToken is
			// on and StringUtil.Nm holds for the stored token, the X-CSRF-Token header is also set
			// to "Fetch".
			Payload.Lc("addHeadersToOutput", "true");
			if (UseCsrfToken && StringUtil.Nm(Connection.GetConnectionProperty("_sapcsrftoken")))
			{
				Payload.Le("header:name", "X-CSRF-Token");
				Payload.Le("header:value", "Fetch");
			}
			context.ML(new ODataReset(), Payload, this);
		}

		public void WriteEntityTables(ContentItem service, IStreamContext context, ODataConnection2 connection, string baseUrl)
		{
			ArgumentList columnIndexes = new ArgumentList();
			this.RegisterColumnIndexes(columnIndexes);
			context.ph().DI(true);
			context.ph().DY(columnIndexes);
			foreach (SchemaInfo2 schema in service.Entries)
			{
				foreach (SchemaEntryComparer entitySet in schema.EntitySetList)
				{
					// Values are added in the order RegisterColumnIndexes numbers them, from
					// schema at 0 to opentype at 10, so adding, removing or reordering an Add here
					// shifts every later column.
					ObjectList row = new ObjectList();
					row.Add(StringUtil.Tf(connection.GetSchemaName(), context.pp("schemaname")));
					row.Add(connection.GetCatalogName());
					row.Add(entitySet.SortKey);
					row.Add(entitySet.SortKey);
					row.Add(baseUrl + entitySet.SortKey);
					row.Add(entitySet.IsCollection ? "Singleton" : "EntitySet");
					row.Add(null);
					row.Add("TABLE");
					row.Add("");
					row.Add(connection.GetConnectionProperty("_DetectedODataVersion"));
					row.Add(GetAttributeOrDefault(entitySet, "OpenType", "false"));
					// WriteEntityNavigation may append values after position 10, but in this class
					// both of its hooks are empty.
					WriteEntityNavigation(service, entitySet, row);
					context.ph().Dn(row);
					context.pY();
				}
			}
		}

		protected internal virtual void WriteEntityNavigation(ContentItem service, SchemaEntryComparer entitySet, ObjectList row)
		{
			if (entitySet.Fields != null)
			{
				WriteNavigationEntries(entitySet.Fields, row);
			}
			if (entitySet.Node != null && entitySet.Node.Fields != null)
			{
				this.WriteNavigationTargets(entitySet.Node.Fields, row);
			}
		}

		protected internal virtual void WriteNavigationEntries(ItemList<SchemaEntry2> entries, ObjectList row) {}

		protected internal virtual void WriteNavigationTargets(ItemList<SchemaEntry2> entries, ObjectList row) {}

		/// <summary>
		/// Returns the named attribute from the entity set's Node AliasMap through StringUtil.Tf
		/// with the default, or the default itself when there is no Node. WriteEntityTables uses
		/// "false" as the default for OpenType.
		/// </summary>
		protected internal static string GetAttributeOrDefault(SchemaEntryComparer entitySet, string name, string defaultValue)
		{
			if (entitySet.Node != null)
			{
				return StringUtil.Tf(entitySet.Node.AliasMap.N(name), defaultValue);
			}
			return defaultValue;
		}

		/// <summary>
		/// The positions, not the call order, fix the layout: TableType sits at 7 although it is
		/// registered fourth. Both row builders add their values to match these positions.
		/// </summary>
		public virtual void RegisterColumnIndexes(ArgumentList indexes)
		{
			indexes.S("BaseSchemaName".ToLower(), 0);
			indexes.S("BaseCatalogName".ToLower(), 1);
			indexes.S("TableName".ToLower(), 2);
			indexes.S("TableType".ToLower(), 7);
			indexes.S("other:TableRealName".ToLower(), 3);
			indexes.S("other:TableHref".ToLower(), 4);
			indexes.S("other:TableKind".ToLower(), 5);
			indexes.S("other:ContentType".ToLower(), 6);
			indexes.S("Description".ToLower(), 8);
			indexes.S("other:odataversion", 9);
			indexes.S("other:opentype", 10);
		}

		protected internal virtual void InitializeColumns()
		{
			this.RegisterColumnIndexes(ColumnIndexes);
		}

		public virtual void ProcessEntry(DataRow2 entry)
		{
			// needsHeader makes the column set-up run only for the first entry, so the header is
			// in place before any row is written.
			if (needsHeader)
			{
				InitializeColumns();
				Session.ph().DI(true);
				Session.ph().DY(ColumnIndexes);
				needsHeader = false;
			}
			// ContentType is taken from an entry only under the StringUtil.Nm checks, and only
			// when the DataFormat property passes StringUtil.Nm or matches "AUTO" through
			// StringUtil.TL.
			if (StringUtil.Nm(ContentType) && !StringUtil.Nm(entry.Dq("contenttype")))
			{
				if (StringUtil.Nm(Connection.GetConnectionProperty("DataFormat")) || StringUtil.TL(Connection.GetConnectionProperty("DataFormat"), "AUTO"))
				{
					ContentType = entry.Dq("contenttype");
				}
			}
			string kind = entry.Dq("kind");
			string name = entry.Dq("name");
			string title = entry.Dq("title");
			// An entry without a title falls back to its name. That value is both the
			// duplicate-check key and the table name written at position 2.
			if (StringUtil.Nm(title))
			{
				title = name;
			}
			if (!seenTitles.Contains(title) && !StringUtil.Nm(kind))
			{
				// Only EntitySet and Singleton kinds become rows, yet every entry still reaches
				// the service-url and CSRF steps below.
				if (kind.Equals("EntitySet") || kind.Equals("Singleton"))
				{
					ObjectList row = new ObjectList();
					Session.ph().Dn(row);
					// Capacity is raised to at least 11, the number of values AddEntryValues adds.
					if (row.Capacity < 11)
					{
						row.Capacity = 11;
					}
					this.AddEntryValues(row, entry, title, name);
					// The title is recorded here, so a repeated title is caught by the check above.
					seenTitles.Add(title);
					Session.pY();
				}
			}
			// The service url and the CSRF headers are taken from every entry, including entries
			// that produce no row.
			if (!StringUtil.Nm(entry.Dq("_odataserviceurl")))
			{
				Connection.SetConnectionProperty("_odataserviceurl", entry.Dq("_odataserviceurl"));
			}
			ODataRequestBuilder.UpdateCsrfHeaders(UseCsrfToken, Connection, entry);
		}

		protected internal virtual void AddEntryValues(ObjectList row, DataRow2 entry, string title, string name)
		{
			row.Add(StringUtil.Tf(Connection.GetSchemaName(), entry.Dq("schemaname")));
			row.Add(Connection.GetCatalogName());
			// With useSimpleNames the title passes through StringUtil.Ns before EncodeText. Either
			// way, the name is added unencoded at position 3.
			if (useSimpleNames)
			{
				row.Add(base.EncodeText(StringUtil.Ns(title)));
			}
			else
			{
				row.Add(base.EncodeText(title));
			}
			row.Add(name);
			string href = entry.Dq("href");
			// A missing href is built from BaseUrl and StringUtil.Nw of the name; this relies on
			// the trailing slash that LoadFeedUrl ensures.
			if (StringUtil.Nm(href))
			{
				href = BaseUrl + StringUtil.Nw(name);
			}
			row.Add(href);
			row.Add(entry.Dq("kind"));
			row.Add(ContentType);
			row.Add("TABLE");
			row.Add(entry.Dq("Description"));
			row.Add(Connection.GetConnectionProperty("_DetectedODataVersion"));
			// Position 10 (opentype) is always "false" on this path, whereas WriteEntityTables
			// reads the OpenType attribute.
			row.Add("false");
		}

		/// <summary>
		/// Titles already turned into rows. The list is kept across ProcessEntry calls.
		/// </summary>
		protected internal ItemList2<string> seenTitles = new ItemList2<string>();
		private bool useSimpleNames;
		protected internal string BaseUrl;
		private bool needsHeader = true;
		protected internal string ContentType = "";
		protected internal ArgumentList ColumnIndexes = new ArgumentList();
	}
}
