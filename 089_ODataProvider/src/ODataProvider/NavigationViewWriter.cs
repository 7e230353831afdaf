/*
 * Writes view rows for an OData connection. With StoredProceduresAsViews set, procedures from
 * GetProcedures that pass two flag checks come first. Then either one view per entity set is
 * written in feed mode, or one per navigation property of each entity set. Metadata is read once
 * through LO into an ODataResultReader before either kind of view. WriteViews sets IsFeedMode,
 * NavigationAsViews and UseSimpleNames, and the writers it calls read them; OnViewWritten lets
 * subclasses add fields to each procedure or navigation row before pY.
 */
using System;

namespace ODataProvider
{
	internal class NavigationViewWriter : ODataRequestBuilder, CommandBase
	{
		public string GetDescription()
		{
			return "";
		}

		void CommandBase.Execute(IStreamContext context) { WriteMetadata(context); }
		public void WriteMetadata(IStreamContext context)
		{
			Initialize(context);
			WriteViews(context);
		}

		public void WriteViews(IStreamContext context) 
		{
			// Nothing is written unless HashUtil.Z accepts the context.
			if (!HashUtil.Z(context))
			{
				return;
			}
			// Feed mode is chosen by the FeedURL property alone.
			IsFeedMode = !StringUtil.Nm(Connection.GetConnectionProperty("FeedURL"));
			if (Connection.GetBoolProperty("StoredProceduresAsViews", false))
			{
				this.WriteProcedureViews();
			}
			if (StringUtil.Nm(Url))
			{
				Url = Payload.Dq("url");
			}
			// The property read here defaults to the field's current value, which is true unless a
			// subclass changes it. The second key spelling is consulted only when the first leaves
			// the field false.
			NavigationAsViews = Connection.GetBoolProperty("NavigationPropertiesAsViews", NavigationAsViews);
			if (!NavigationAsViews)
			{
				NavigationAsViews = Connection.GetBoolProperty("NavigationProperitesAsViews", false);
			}
			// Feed mode wins: when FeedURL is set, WriteFeedViews runs even if navigation views
			// are also enabled.
			if (IsFeedMode || NavigationAsViews)
			{
				ODataResultReader metadata = new ODataResultReader();
				UseSimpleNames = Connection.GetBoolProperty("UseSimpleNames", false);
				context.LO(metadata, Payload);
				ContentItem service = metadata.GetResultSet();
				if (StringUtil.Nm(Connection.GetConnectionProperty("_DetectedODataVersion")))
				{
					Connection.SetConnectionProperty("_DetectedODataVersion", string.Concat(service.Score));
				}
				if (IsFeedMode)
				{
					WriteFeedViews(service);
				}
				else
				{
					WriteNavigationViews(service);
				}
			}
		}

		private void WriteProcedureViews()
		{
			try
			{
				string schema = ODataRequestBuilder.GetSchemaName(Connection, Payload);
				foreach (EvdeFen.Sql.SpInfo sp in Connection.GetProcedures(Connection.GetCatalogName(), schema, null))
				{
					// These keys match the ones ProcedureFunctionWriter writes. Only procedures
					// flagged as returning a collection and not flagged as taking a complex-type
					// input become views.
					if (StringUtil.Tx(sp.GetExtraInfo("other:returnscollection"), false) && !StringUtil.Tx(sp.GetExtraInfo("other:containsComplexTypeInput"), false))
					{
						string procedureName = sp.GetProcedureName();
						Session.hz("TableName", this.EncodeText(UseSimpleNames ? StringUtil.Ns(procedureName) : procedureName));
						Session.hz("BaseCatalogName", Connection.GetCatalogName());
						Session.hz("TableType", "VIEW");
						Session.hz("BaseSchemaName", schema);
						Session.hz("IsUpdateable", "false");
						Session.hz("other:TableHref", "");
						Session.hz("other:TableRealName", procedureName);
						Session.hz("other:TableKind", "navigation_set");
						Session.hz("other:ParentIsSingle", "false");
						Session.hz("other:executeAsSP", "true");
						Session.hz("other:odataversion", Connection.GetConnectionProperty("_DetectedODataVersion"));
						OnViewWritten(Session);
						Session.pY();
					}
				}
			}
			catch (Exception exp)
			{
				// A ConnectorException passes through as it is. Any other exception is wrapped in
				// a ConnectorException with code "500" and StringUtil.CJ's text, and the original
				// is passed along.
				if (exp is ConnectorException)
				{
					throw (ConnectorException) exp;
				}
				throw new ConnectorException("500", StringUtil.CJ(exp), exp);
			}
		}

		protected internal virtual void WriteNavigationViews(ContentItem service)
		{
			SqlStringBuilder sb = new SqlStringBuilder();
			foreach (SchemaInfo2 schema in service.Entries)
			{
				foreach (SchemaEntryComparer entitySet in schema.EntitySetList)
				{
					// Entity sets without a Node have no navigation entries and are skipped.
					if (entitySet.Node == null)
					{
						continue;
					}
					foreach (EntryNameComparer navigation in entitySet.Node.Entries)
					{
						// The same builder is reused for two values. The view name joins SortKey,
						// "_" and the navigation Name, and the href joins Url, SortKey, "/" and
						// Name.
						sb.C(0);
						sb.OGI(entitySet.SortKey).OGI("_").OGI(navigation.Name);
						{
							string entityName = sb.ToString();
							Session.hz("TableName", this.EncodeText(UseSimpleNames ? StringUtil.Ns(entityName) : entityName));
							Session.hz("BaseSchemaName", ODataRequestBuilder.GetSchemaName(Connection, Payload));
							Session.hz("BaseCatalogName", Connection.GetCatalogName());
							Session.hz("TableType", "VIEW");
							Session.hz("IsUpdateable", "false");
							Session.hz("other:TableRealName", entityName);
							sb.C(0);
							sb.OGI(Url).OGI(entitySet.SortKey).OGI("/").OGI(navigation.Name);
							Session.hz("other:TableHref", sb.ToString());
							Session.hz("other:TableKind", navigation.IsHidden ? "navigation_set" : "navigation_single");
							Session.hz("other:ParentIsSingle", entitySet.IsCollection ? "true" : "false");
							Session.hz("other:executeAsSP", "false");
							Session.hz("other:odataversion", Connection.GetConnectionProperty("_DetectedODataVersion"));
							// OnViewWritten runs before pY, so overriding code can add fields to
							// the same row.
							OnViewWritten(Session);
							Session.pY();
						}
					}
				}
			}
		}

		protected internal virtual void WriteFeedViews(ContentItem service) 
		{
			foreach (SchemaInfo2 schema in service.Entries)
			{
				foreach (SchemaEntryComparer entitySet in schema.EntitySetList)
				{
					// The XPath comes from the entity set's Options when that key is present;
					// otherwise an empty string is written.
					string featuredPropertyXPath = entitySet.Options.ContainsKey("feedpotentialxpath") ? entitySet.Options.N("feedpotentialxpath") : "";
					Session.hz("TableName", this.EncodeText(UseSimpleNames ? StringUtil.Ns(entitySet.SortKey) : entitySet.SortKey));
					Session.hz("BaseSchemaName", ODataRequestBuilder.GetSchemaName(Connection, Payload));
					Session.hz("BaseCatalogName", Connection.GetCatalogName());
					Session.hz("TableType", "VIEW");
					Session.hz("IsUpdateable", "false");
					// Every feed view shares FeedURL as its href, so the views differ only by
					// entity set name and XPath.
					Session.hz("other:TableHref", Connection.GetConnectionProperty("FeedURL"));
					Session.hz("other:feedpotentialxpath", featuredPropertyXPath);
					Session.pY();
				}
			}
		}

		protected internal virtual void OnViewWritten(IStreamContext context) {}

		protected internal bool UseSimpleNames;
		protected internal bool IsFeedMode;
		protected internal bool NavigationAsViews = true;
	}
}
