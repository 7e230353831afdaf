/*
 * Turns OData service metadata into column-schema rows, one row per column, for entity sets,
 * stored procedures and navigation views. BuildSchema reads connection options, fetches the
 * metadata through a result reader, and fills two name maps that later rewrite table names. It
 * then walks each schema's entity sets, their base and derived types, complex properties and
 * navigation properties, building ColumnMetadata objects that WriteColumnRow lays into fixed slots
 * 0–37, in the order RegisterColumnOrdinals registers. All builders share one scratch buffer, the
 * per-table ReservedNames set that keeps column names unique, the InNavigationScope flag, and
 * lastEntityName, which decides when entity details are written.
 */
using System;
using System.Collections.Generic;
namespace ODataProvider {
/// <summary>
/// Implements CommandBase by forwarding Execute to Run. Fields are per instance. Apart from
/// DefinitionItems and the per-table ReservedNames, nothing here resets them between runs.
/// </summary>
class ODataSchemaBuilder : ODataRequestBuilder, CommandBase {
	/// <summary>
	/// True only while derived-type columns are emitted. CreateColumn then makes columns read-only
	/// and not filterable, selectable or sortable, and EmitEntityRows adds no pseudo columns.
	/// </summary>
	protected internal bool InNavigationScope;
	/// <summary>
	/// Loaded from the connection in BuildSchema. When false, AddDerivedColumns returns at once and
	/// subtypes add no columns.
	/// </summary>
	protected internal bool IncludeDerivedColumns;
	/// <summary>
	/// When set, UniqueName and the navigation view names pass through StringUtil.ToSimpleName
	/// before use.
	/// </summary>
	private bool useSimpleNames;
	private bool supportNativeDataType;
	/// <summary>
	/// Lower bound that GetColumnSize applies only to Edm.String sizes. The default of 0 never
	/// raises a size.
	/// </summary>
	private int minimumColumnSize;
	protected internal string SchemaName;
	private bool useFeedUrl;
	/// <summary>
	/// Prepended to a navigation property name to name its linked column, so "Orders" becomes
	/// "LinkedOrders" before UniqueName.
	/// </summary>
	protected internal string LinkedPrefix = "Linked";
	protected internal string TableName = "";
	protected internal string EntitySetName = "";
	// Nothing sets it: it is the entity set named by "tablename" (EntitySetName), whose columns alone are asked (AddTablesForEntity).
	protected internal string RelatedEntityName { get { return EntitySetName; } set { EntitySetName = value; } }
	/// <summary>
	/// When set together with RelatedEntityName, the columns come from the entity type of this name
	/// instead of from an entity set.
	/// </summary>
	protected internal string PrimaryEntityName = "";
	protected internal ItemList2<DataRow2> DefinitionItems = new ItemList2<DataRow2>();
	/// <summary>
	/// Lower-cased names already used in the table being built. UniqueName adds numeric suffixes to
	/// avoid these names, and the list is cleared after each table or view.
	/// </summary>
	protected internal ItemList2<string> ReservedNames = new ItemList2<string>();
	/// <summary>
	/// Maps the last segment of a table href to the table name. LoadTableHrefs fills it and
	/// ResolveTableName reads it.
	/// </summary>
	protected internal KeyValueMap<string, string> TableNameByHref = new KeyValueMap<string, string>();
	/// <summary>
	/// Maps a table's real name to its exposed name, only where the two differ ignoring case.
	/// WriteColumnRow and ResolveLinkedColumnTarget both use it.
	/// </summary>
	protected internal KeyValueMap<string, string> RealTableNames = new KeyValueMap<string, string>();
	/// <summary>
	/// Column-name-to-slot map given to the result writer. Its positions must match the indexes
	/// WriteColumnRow passes to PutValue.
	/// </summary>
	protected internal ArgumentList ColumnOrdinals = new ArgumentList();
	/// <summary>
	/// Shared scratch buffer. Every user clears it with SetLength(0) first, so a built value must
	/// be copied out with CleanString or ToString before calling any other method that touches it.
	/// </summary>
	private SqlStringBuilder builder = new SqlStringBuilder();
	/// <summary>
	/// Used only in FindNavigationType, to hold a second candidate key while builder holds the
	/// first.
	/// </summary>
	private SqlStringBuilder secondaryBuilder = new SqlStringBuilder();
	protected internal bool NavigationPropertiesAsViews = true;
	protected internal bool SupportsExpand = true;
	protected internal bool IncludeLinkedColumns = true;
	protected internal bool IncludeNavigationParentColumns = true;
	protected internal bool IncludeNavigationKeys = true;
	/// <summary>
	/// ColumnSize connection property. When non-empty, it overrides every other size source in
	/// GetColumnSize.
	/// </summary>
	private string columnSize = "";
	private string defaultColumnSize = "";
	/// <summary>
	/// While true, GetNominalDescription returns null, so the built-in descriptions are not
	/// written.
	/// </summary>
	private bool omitDescriptions = true;
	/// <summary>
	/// Label of the last written row. Entity name and namespace (slots 14 and 15) are written only
	/// when the label changes.
	/// </summary>
	private string lastEntityName = "";
	/// <summary>
	/// Supplies a default precision for Edm.Decimal columns that have a scale but no precision.
	/// </summary>
	private DataTypeSizeTable sizeTable = new DataTypeSizeTable(null);
	public string GetDisplayName() {
		return "";
	}
	void CommandBase.Execute(IStreamContext context) { Run(context); }
	/// <summary>
	/// Initialize runs before BuildSchema, in that order, on every run.
	/// </summary>
	public void Run(IStreamContext context) {
		this.Initialize(context);
		BuildSchema(context);
	}
	/// <summary>
	/// Reads options, fetches metadata, then writes rows in this order: stored procedure columns,
	/// entity-set or entity columns, then navigation views.
	/// </summary>
	public void BuildSchema(IStreamContext context) {
		// Feed URL mode skips the table lookup below, so table stays null and the request runs as
		// a non-navigation request.
		useFeedUrl = !StringUtil.IsNullOrEmpty(Connection.GetConnectionProperty("FeedURL"));
		supportNativeDataType = Connection.GetBooleanProperty("SupportNativeDataType", false);
		useSimpleNames = Connection.GetBooleanProperty("UseSimpleNames", false);
		IncludeNavigationParentColumns = Connection.GetBooleanProperty("IncludeNavigationparentColumns", IncludeNavigationParentColumns);
		IncludeDerivedColumns = Connection.GetBooleanProperty("IncludeDerivedColumns", IncludeDerivedColumns);
		IncludeLinkedColumns = Connection.GetBooleanProperty("IncludeLinkedColumns", IncludeLinkedColumns);
		minimumColumnSize = Connection.GetIntegerProperty("MinimumColumnSize", 0);
		// The context's tablename parameter is preferred over the payload's.
		TableName = StringUtil.Coalesce(context.GetParameter("tablename"), Payload.GetParameter("tablename"));
		// RelatedEntityName reads this same field. A non-empty table name therefore routes the
		// dispatch below to AddTablesForEntity instead of to all entity sets.
		if (StringUtil.IsNullOrEmpty(EntitySetName)) {
			EntitySetName = TableName;
		}
		DefinitionItems.Clear();
		// The slot map and schema-only mode must be set on the writer before the first row is
		// written.
		RegisterColumnOrdinals();
		Session.GetResultWriter().SetSchemaOnly(true);
		Session.GetResultWriter().SetColumnMap(ColumnOrdinals);
		if (Connection.GetBooleanProperty("StoredProceduresAsViews", false)) {
			// These rows are written before TableNameByHref and RealTableNames are filled below,
			// so their table names go through whatever those maps already hold.
			AddStoredProcedureColumns();
		}
		EvdeFen.Sql.TableInfo table = null;
		NavigationPropertiesAsViews = Connection.GetBooleanProperty("NavigationPropertiesAsViews", NavigationPropertiesAsViews);
		SupportsExpand = Connection.GetBooleanProperty("SupportsExpand", SupportsExpand);
		if (! NavigationPropertiesAsViews) {
			// Backwards compatability
			NavigationPropertiesAsViews = Connection.GetBooleanProperty("NavigationProperitesAsViews", false);
		}
		// Copies the feed's potential-xpath extra info from the view named by the URL's last
		// segment. Any failure, including an empty view array, is swallowed and the parameter
		// stays unset.
		if (useFeedUrl) {
			try {
				string feedName = ODataFormatter.GetLastSegment(Connection.GetConnectionProperty("FeedURL"));
				EvdeFen.Sql.TableInfo[] views = Connection.GetViews(Connection.GetCatalogName(), ODataRequestBuilder.GetSchemaName(Connection, Payload), feedName);
				Payload.SetParameter("FeedPotentialXpath", views[0].GetExtraInfo("other:feedpotentialxpath"));
			} catch (System.Exception) {
			}
		} else if ((! StringUtil.IsNullOrEmpty(TableName)) && NavigationPropertiesAsViews) {
			// With a schema name, the table comes from HashUtil.GetTable. Otherwise it comes from
			// ODataRequestBuilder.GetTableInfo with an empty schema.
			if (! StringUtil.IsNullOrEmpty(ODataRequestBuilder.GetSchemaName(Connection, Payload))) {
				table = HashUtil.GetTable((EvdeFen.Sql.IDataConnection)Connection, Connection.GetCatalogName(), ODataRequestBuilder.GetSchemaName(Connection, Payload), StringUtil.Coalesce(context.GetParameter("tablename"), Payload.GetParameter("tablename")), true, false);
			} else {
				table = ODataRequestBuilder.GetTableInfo(Connection, context, Payload, "", StringUtil.Coalesce(context.GetParameter("tablename"), Payload.GetParameter("tablename")), true);
			}
			// Navigation keys are forced on when expand is supported and the table's data format
			// is JSON, whatever the connection says.
			if (SupportsExpand && StringUtil.EqualsIgnoreCase(GetDataFormat(table, (EvdeFen.Sql.IDataConnection)Connection), "JSON")) {
				IncludeNavigationKeys = true;
			}
		} else {
			IncludeNavigationKeys = Connection.GetBooleanProperty("IncludeNavigationKeys", IncludeNavigationKeys);
			// Here the first table's data format decides. Example: property true with format "XML"
			// gives false. No tables, or any exception, also gives false.
			if (SupportsExpand && IncludeNavigationKeys) {
				try {
					EvdeFen.Sql.TableInfo[] tables = Connection.GetTables(Connection.GetCatalogName(), ODataRequestBuilder.GetSchemaName(Connection, Payload), null);
					if (tables.Length != 0) {
						IncludeNavigationKeys = StringUtil.EqualsIgnoreCase(GetDataFormat(tables[0], (EvdeFen.Sql.IDataConnection)Connection), "JSON");
					} else {
						IncludeNavigationKeys = false;
					}
				} catch (System.Exception) {
					IncludeNavigationKeys = false;
				}
			}
		}
		// ExecuteOperation fills this reader; its result set becomes the metadata walked below.
		ODataResultReader reader = new ODataResultReader();
		if (! StringUtil.IsNullOrEmpty(Connection.GetConnectionProperty("HTTPTestFile"))) {
			Payload.SetParameter("sortFeedURLColumns", "true");
		}
		bool isNavigation = false;
		if (table != null) {
			// Navigation tables run the request without the entityset parameter. isNavigation then
			// keeps the entity-specific branches below from running.
			if (StringUtil.EqualsIgnoreCase(table.GetExtraInfo("other:TableKind"), "navigation_set") || StringUtil.EqualsIgnoreCase(table.GetExtraInfo("other:TableKind"), "navigation_single")) {
				isNavigation = true;
				string href;
				href = table.GetExtraInfo("other:TableHref");
				string parentHref;
				parentHref = StringUtil2.Substring(href, 0, href.LastIndexOf('/'));
				StringUtil2.Substring(parentHref, parentHref.LastIndexOf('/') + 1);
				context.ExecuteOperation(reader, Payload);
			}
		}
		if (! isNavigation) {
			// Equals is case-sensitive, so entityset is sent only when EntitySetName differs
			// exactly from the table name.
			if (TableName != null && ! TableName.Equals(EntitySetName)) {
				Payload.SetParameter("entityset", EntitySetName);
			}
			context.ExecuteOperation(reader, Payload);
		}
		columnSize = Connection.GetConnectionProperty("ColumnSize");
		defaultColumnSize = Connection.GetConnectionProperty("DefaultColumnSize");
		// Href mapping is loaded only when a table is named. Otherwise ResolveTableName returns
		// names unchanged.
		if (! StringUtil.IsNullOrEmpty(TableName)) {
			LoadTableHrefs();
		}
		try {
			// Session catalog and schema parameters take precedence. The connection's schema name
			// is the schema fallback.
			EvdeFen.Sql.TableInfo[] allTables = Connection.GetTables(Session.GetParameter("catalogname"), StringUtil.Coalesce(Session.GetParameter("schemaname"), ODataRequestBuilder.GetSchemaName(Connection, Payload)), null);
			foreach (EvdeFen.Sql.TableInfo tableInfo in allTables) {
				if ((! StringUtil.IsNullOrEmpty(tableInfo.GetExtraInfo("other:TableRealName"))) && ! StringUtil.EqualsIgnoreCase(tableInfo.GetExtraInfo("other:TableRealName"), tableInfo.GetTableName())) {
					RealTableNames.Put(tableInfo.GetExtraInfo("other:TableRealName"), tableInfo.GetTableName());
				}
			}
		} catch (System.Exception) {
			// Ignore anything if table is not found.
		}
		ContentItem metadata;
		metadata = reader.GetResultSet();
		// Dispatch: neither name set emits every entity set; both set looks up an entity type;
		// only the related name looks up an entity set by name.
		if (StringUtil.IsNullOrEmpty(PrimaryEntityName) && StringUtil.IsNullOrEmpty(RelatedEntityName)) {
			this.AddAssociationColumns(metadata, context);
		} else if (! isNavigation && (! StringUtil.IsNullOrEmpty(PrimaryEntityName)) && (! StringUtil.IsNullOrEmpty(RelatedEntityName))) {
			// We should only submit other names if this is not a navigation collection.
			AddTablesForRelatedEntity(metadata, context, PrimaryEntityName, RelatedEntityName, null);
		} else if (! isNavigation && (! StringUtil.IsNullOrEmpty(RelatedEntityName))) {
			// We should only submit other names if this is not a navigation collection.
			AddTablesForEntity(metadata, context, RelatedEntityName);
		}
		// Navigation views are written after the entity columns and use their own ReservedNames
		// scope per view.
		if (NavigationPropertiesAsViews) {
			AddNavigationViews(metadata, context);
		}
		// The detected version is recorded once, from the metadata's Score, and left alone on
		// later runs.
		if (StringUtil.IsNullOrEmpty(Connection.GetConnectionProperty("_DetectedODataVersion"))) {
			Connection.SetConnectionProperty("_DetectedODataVersion", metadata.Score + "");
		}
	}
	/// <summary>
	/// Each parameter of a procedure that returns a collection, and takes no complex-type input,
	/// becomes a column of a table named after the procedure. Exceptions are logged at level 3 and
	/// swallowed, so rows written before the failure remain.
	/// </summary>
	private void AddStoredProcedureColumns() {
		try {
			EvdeFen.Sql.SpInfo[] procedures = Connection.GetProcedures(Connection.GetCatalogName(), ODataRequestBuilder.GetSchemaName(Connection, Payload), null);
			foreach (EvdeFen.Sql.SpInfo procedure in procedures) {
				if (StringUtil.ToBoolean(procedure.GetExtraInfo("other:returnscollection"), false) && !StringUtil.ToBoolean(procedure.GetExtraInfo("other:containsComplexTypeInput"), false)) {
					EvdeFen.Sql.SpParameterInfo[] parameters = HashUtil.GetProcedureParameters(Connection, procedure.GetProcedureName());
					foreach (EvdeFen.Sql.SpParameterInfo parameter in parameters) {
						ColumnMetadata column;
						column = new ColumnMetadata();
						column.ColumnName = parameter.GetParameterName();
						column.TableName = procedure.GetProcedureName();
						column.Description = parameter.GetDescription();
						column.DataType = parameter.GetDataType();
						if (! StringUtil.IsNullOrEmpty(parameter.GetExtraInfo("other:odataparamtype"))) {
							column.InternalDataType = parameter.GetExtraInfo("other:odataparamtype");
						}
						// Size is copied only for data type code 16. Other parameters leave
						// ColumnSize unset.
						if (parameter.GetDataType() == 16) {
							column.ColumnSize = parameter.GetColumnSize() + "";
						}
						column.IsNullableColumn = parameter.GetIsNullable();
						column.IsRequired = parameter.GetIsRequired();
						column.ExtraInfo = new KeyValueMap<string, string>();
						string[] extraNames;
						extraNames = parameter.ListExtraInfoNames();
						foreach (string extraName in extraNames) {
							column.ExtraInfo.Put(extraName, parameter.GetExtraInfo(extraName));
						}
						if (parameter.GetParamType() == 1) {
							column.IsSortable = true;
							column.IsAutoGenerated = true;
						}
						this.WriteColumnRow(column);
					}
				}
			}
		} catch (System.Exception ex) {
			if (Connection.GetLogger() != null) {
				Connection.GetLogger().Log(3, "", StringUtil.GetExceptionMessage(ex));
			}
		}
	}
	/// <summary>
	/// Maps the last href segment to the table name. Example: "svc/Customers/" loses its trailing
	/// slash, then keeps the text after the last slash, giving "Customers". An href with no slash
	/// is kept whole.
	/// </summary>
	private void LoadTableHrefs() {
		try {
			EvdeFen.Sql.TableInfo[] tables = Connection.GetTables(Connection.GetCatalogName(), ODataRequestBuilder.GetSchemaName(Connection, Payload), null);
			foreach (EvdeFen.Sql.TableInfo tableInfo in tables) {
				string href = tableInfo.GetExtraInfo("other:TableHref");
				if (! StringUtil.IsNullOrEmpty(href)) {
					if (href.LastIndexOf('/') == (href.Length - 1)) {
						href = StringUtil2.Substring(href, 0, href.Length - 1);
					}
					if ((href.LastIndexOf('/') > -1) && (href.LastIndexOf('/') != (href.Length - 1))) {
						href = StringUtil2.Substring(href, href.LastIndexOf('/') + 1);
					}
					TableNameByHref.Put(href, tableInfo.GetTableName());
				}
			}
		} catch (System.Exception ex) {
			// Unlike the other lookups in this class, failures here are rethrown, wrapped in
			// HttpRequestException.
			throw new HttpRequestException(ex.Message, ex);
		}
	}
	/// <summary>
	/// Per entity set: the Id, Etag and ParentReference columns (each reserving its name), then the
	/// entity columns with base types first, then the derived columns. Sets whose Node is null are
	/// skipped.
	/// </summary>
	protected internal virtual void AddAssociationColumns(ContentItem metadata, IStreamContext context) {
		if (metadata == null) {
			return ;
		}
		foreach (SchemaInfo2 schema in metadata.Entries) {
			foreach (SchemaEntryComparer entitySet in schema.EntitySetList) {
				if (entitySet.Node != null) {
					if (UseIdUrl) {
						this.AddIdColumn(entitySet.Node.Label, entitySet.SortKey, entitySet.Node.Title);
					}
					if (UseEtags) {
						AddEtagColumn(entitySet.Node.Label, entitySet.SortKey, entitySet.Node.Title);
					}
					if (IncludeReferenceColumn) {
						AddParentReferenceColumn(entitySet.Node.Label, entitySet.SortKey, entitySet.Node.Title);
					}
					AddEntityColumns(metadata, context, entitySet.SortKey, entitySet.Node, schema, entitySet, entitySet.Node.Label);
					// The flag is set only around the derived columns, so only they become
					// read-only and skip pseudo columns.
					InNavigationScope = true;
					this.AddDerivedColumns(metadata, context, entitySet.SortKey, entitySet.Node, schema, entitySet, entitySet.Node.Label);
					InNavigationScope = false;
					// Clearing here starts the next entity set with an empty name scope.
					ReservedNames.Clear();
				}
			}
		}
	}
	/// <summary>
	/// Finds the entity type by its bare name or by its namespace-qualified name, e.g. "Ns" plus
	/// "Person" gives "Ns.Person". The first schema that has it wins, and the method returns.
	/// Columns are labelled with the related name.
	/// </summary>
	private void AddTablesForRelatedEntity(ContentItem metadata, IStreamContext context, string primaryName, string relatedName, SchemaEntryComparer entitySet) {
		if (metadata == null) {
			return ;
		}
		foreach (SchemaInfo2 schema in metadata.Entries) {
			SchemaNode2 entityType = null;
			builder.SetLength(0);
			builder.Append(schema.Namespace).Append(".").Append(primaryName);
			string qualifiedName = builder.ToString();
			if (schema.EntityTypes.ContainsKey(primaryName)) {
				entityType = schema.EntityTypes.Get(primaryName);
			} else if (schema.EntityTypes.ContainsKey(qualifiedName)) {
				entityType = schema.EntityTypes.Get(qualifiedName);
			}
			if (entityType != null) {
				if (UseIdUrl) {
					this.AddIdColumn(primaryName, relatedName, entityType.Title);
				}
				if (UseEtags) {
					AddEtagColumn(primaryName, relatedName, entityType.Title);
				}
				AddEntityColumns(metadata, context, relatedName, entityType, schema, entitySet, entityType.Label);
				InNavigationScope = true;
				this.AddDerivedColumns(metadata, context, relatedName, entityType, schema, entitySet, entityType.Label);
				InNavigationScope = false;
				ReservedNames.Clear();
				return ;
			}
		}
	}
	/// <summary>
	/// The entity set is matched case-insensitively on SortKey. The first match in the first schema
	/// that has one is used, and its Identifier serves as the entity name.
	/// </summary>
	private void AddTablesForEntity(ContentItem metadata, IStreamContext context, string name) {
		if (metadata == null) {
			return ;
		}
		foreach (SchemaInfo2 schema in metadata.Entries) {
			SchemaEntryComparer found = null;
			foreach (SchemaEntryComparer candidate in schema.EntitySetList) {
				if (StringUtil.EqualsIgnoreCase(candidate.SortKey, name)) {
					found = candidate;
					break;
				}
			}
			if (found != null) {
				if (UseIdUrl) {
					this.AddIdColumn(found.Identifier, name, found.Node.Title);
				}
				if (UseEtags) {
					AddEtagColumn(found.Identifier, name, found.Node.Title);
				}
				AddEntityColumns(metadata, context, name, found.Node, schema, found, found.Identifier);
				InNavigationScope = true;
				this.AddDerivedColumns(metadata, context, name, found.Node, schema, found, found.Identifier);
				InNavigationScope = false;
				ReservedNames.Clear();
				return ;
			}
		}
	}
	/// <summary>
	/// Recurses up the Parent chain before emitting, so base-type columns come first. For Employee
	/// deriving from Person, Person's rows are written, then Employee's.
	/// </summary>
	protected internal virtual void AddEntityColumns(ContentItem metadata, IStreamContext context, string entitySetName, SchemaNode2 entityType, SchemaInfo2 schema, SchemaEntryComparer entitySet, string entityName) {
		if (entityType.Parent != null) {
			AddEntityColumns(metadata, context, entitySetName, entityType.Parent, schema, entitySet, entityName);
		}
		EmitEntityRows(metadata, entitySetName, entityType, schema, entitySet, entityName);
	}
	/// <summary>
	/// Depth-first: each child type's rows are written before its own children are visited.
	/// </summary>
	protected internal virtual void AddDerivedColumns(ContentItem metadata, IStreamContext context, string entitySetName, SchemaNode2 entityType, SchemaInfo2 schema, SchemaEntryComparer entitySet, string entityName) {
		if (! IncludeDerivedColumns) {
			return ;
		}
		if (entityType.Children != null) {
			foreach (SchemaNode2 derivedType in entityType.Children) {
				EmitEntityRows(metadata, entitySetName, derivedType, schema, entitySet, entityName);
				this.AddDerivedColumns(metadata, context, entitySetName, derivedType, schema, entitySet, entityName);
			}
		}
	}
	/// <summary>
	/// Builds one list per type: properties (with complex types expanded), then navigation keys,
	/// then linked columns. AddColumn moves keys forward within the list. Each property gets a
	/// fresh visited-type map, so the complex-type guard resets per top-level property.
	/// </summary>
	protected internal virtual void EmitEntityRows(ContentItem metadata, string entitySetName, SchemaNode2 entityType, SchemaInfo2 schema, SchemaEntryComparer entitySet, string entityName) {
		ItemList2<ColumnMetadata> columns = new ItemList2<ColumnMetadata>();
		foreach (FeedProperty property in entityType.Members) {
			AddPropertyColumns(columns, metadata, entitySetName, entityType, property, "", "", true, ResolveTableName(EncodeText(entitySetName)), new KeyValueMap<string, bool>(), entityName);
		}
		if (IncludeNavigationKeys) {
			AddNavigationKeys(columns, metadata, entitySetName, entityType, schema, entityName);
		}
		if (IncludeLinkedColumns) {
			foreach (EntryNameComparer navigation in entityType.Entries) {
				AddLinkedColumn(columns, metadata, navigation, entitySetName, entityType, entitySet);
			}
		}
		using (ItemEnumerator<ColumnMetadata> enumerator = columns.GetItemEnumerator()) {
			while (enumerator.MoveNext()) {
				this.WriteColumnRow(enumerator.Current);
			}
		}
		// Runs once per type in a parent chain. ReservedNames lets each pseudo column appear only
		// once per table, after the first type's columns.
		if (! InNavigationScope) {
			this.AddPseudoColumns(this.StripNamespace(entityName), schema.Namespace, entitySetName);
		}
	}
	/// <summary>
	/// Each navigation property of each entity set becomes a view named
	/// "&lt;table&gt;_&lt;navigation&gt;", e.g. "Customers_Orders". Its columns are the target
	/// type's inherited and own members, plus the parent set's columns when the set is not a
	/// collection. Navigations whose target type cannot be found write nothing.
	/// </summary>
	protected internal virtual void AddNavigationViews(ContentItem metadata, IStreamContext context) {
		// Once set, WriteColumnRow uses this schema name for every later row.
		SchemaName = ODataRequestBuilder.GetSchemaName(Connection, Payload);
		foreach (SchemaInfo2 schema in metadata.Entries) {
			foreach (SchemaEntryComparer entitySet in schema.EntitySetList) {
				foreach (EntryNameComparer navigation in entitySet.Node.Entries) {
					builder.SetLength(0);
					builder.Append(ResolveTableName(entitySet.SortKey)).Append("_").Append(navigation.Name);
					string viewName;
					viewName = CleanString(builder);
					viewName = EncodeText(useSimpleNames ? StringUtil.ToSimpleName(viewName) : viewName);
					ItemList2<ColumnMetadata> columns = new ItemList2<ColumnMetadata>();
					// The navigation's Path serves as the namespace when present; otherwise the
					// entity set's Title does.
					SchemaNode2 targetType = FindNavigationType(metadata, navigation, !StringUtil.IsNullOrEmpty(navigation.Path) ? navigation.Path : entitySet.Node.Title);
					if (targetType != null) {
						AddParentNavigationColumns(columns, metadata, entitySet.SortKey, targetType, null, "", "", true, viewName, new KeyValueMap<string, bool>(), targetType.Label);
						foreach (FeedProperty property in targetType.Members) {
							AddPropertyColumns(columns, metadata, entitySet.SortKey, targetType, property, "", "", true, viewName, new KeyValueMap<string, bool>(), targetType.Label);
						}
						if (! entitySet.IsCollection) {
							this.AddNavigationColumns(metadata, entitySet.SortKey, targetType, viewName, columns, entitySet.Node);
						}
						using (ItemEnumerator<ColumnMetadata> enumerator = columns.GetItemEnumerator()) {
							while (enumerator.MoveNext()) {
								this.WriteColumnRow(enumerator.Current);
							}
						}
						ReservedNames.Clear();
					}
				}
			}
		}
	}
	/// <summary>
	/// Walks the parent type's base chain first. Key properties become key columns named
	/// "&lt;set&gt;_&lt;key&gt;", e.g. "Customers_ID" with reference "[Customers].[ID]". Other
	/// properties become non-key NAVIGATIONPARENTCOLUMN columns only when expand and parent columns
	/// are both enabled.
	/// </summary>
	protected internal virtual void AddNavigationColumns(ContentItem metadata, string entitySetName, SchemaNode2 targetType, string viewName, ItemList2<ColumnMetadata> columns, SchemaNode2 parentType) {
		if (parentType.Parent != null) {
			this.AddNavigationColumns(metadata, entitySetName, targetType, viewName, columns, parentType.Parent);
		}
		foreach (FeedProperty property in parentType.Members) {
			// CreateColumn has already reserved the plain property name through UniqueName, so
			// both that name and the prefixed name below stay reserved for this view.
			ColumnMetadata column = CreateColumn(metadata, entitySetName, targetType, property, "", "", viewName, targetType.Label);
			if (column.IsInternalKey) {
				column.IsKey = true;
				// A non-empty ParentEntitySet makes AddColumn place this key ahead of the view's
				// own keys.
				column.ParentEntitySet = entitySetName;
				builder.SetLength(0);
				builder.Append(entitySetName).Append("_").Append(column.InternalColumnName);
				column.ColumnName = UniqueName(CleanString(builder));
				builder.SetLength(0);
				builder.Append("[").Append(entitySetName).Append("].[").Append(column.InternalColumnName).Append("]");
				column.Reference = CleanString(builder);
				CopyExtraInfo(column, property.ExtraInfo);
				AddColumn(column, columns);
			} else if (SupportsExpand && IncludeNavigationParentColumns) {
				column.IsKey = false;
				column.Owner = "NAVIGATIONPARENTCOLUMN";
				column.ParentEntitySet = entitySetName;
				builder.SetLength(0);
				builder.Append(entitySetName).Append("_").Append(column.InternalColumnName);
				column.ColumnName = UniqueName(CleanString(builder));
				CopyExtraInfo(column, property.ExtraInfo);
				AddColumn(column, columns);
			}
		}
	}
	/// <summary>
	/// ExtraInfo is created only when at least one key is present to copy.
	/// </summary>
	private void CopyExtraInfo(ColumnMetadata column, KeyValueMap<string, string> values) {
		KeyEnumerator keys = values.GetKeys();
		while (keys.MoveNext()) {
			if (column.ExtraInfo == null) {
				column.ExtraInfo = new KeyValueMap<string, string>();
			}
			string key = (string) keys.GetCurrent();
			column.ExtraInfo.Put(key, values.Get(key));
		}
	}
	/// <summary>
	/// Skips hidden navigations. The target type is looked up first as "Path.Description", then as
	/// the bare Description. Key columns are added only when a target type is found.
	/// </summary>
	protected internal void AddNavigationKeys(ItemList2<ColumnMetadata> columns, ContentItem metadata, string entitySetName, SchemaNode2 entityType, SchemaInfo2 schema, string entityName) {
		SqlStringBuilder keyBuilder = new SqlStringBuilder();
		foreach (EntryNameComparer navigation in entityType.Entries) {
			SchemaNode2 targetType = null;
			if (navigation.IsHidden) {
				continue;
			}
			if (targetType == null) {
				if (! StringUtil.IsNullOrEmpty(navigation.Path)) {
					targetType = ODataRequestBuilder.FindNavigationProperty(metadata.Entries, navigation.Path + "." + navigation.Description);
				}
				if (targetType == null) {
					targetType = ODataRequestBuilder.FindNavigationProperty(metadata.Entries, navigation.Description);
				}
			}
			if (targetType != null) {
				SchemaEntryComparer targetSet = FindEntitySet(metadata, navigation, entityType.Title);
				this.AddNavigationKeyColumns(columns, targetType, navigation, targetSet, keyBuilder, entitySetName);
			}
		}
	}
	/// <summary>
	/// Recurses through the target's base types first, then adds one read-only, nullable column per
	/// key property, named "&lt;navigation&gt;_&lt;key&gt;", e.g. "Customer_ID". These names bypass
	/// UniqueName, and the columns are appended directly rather than through AddColumn.
	/// </summary>
	protected internal void AddNavigationKeyColumns(ItemList2<ColumnMetadata> columns, SchemaNode2 targetType, EntryNameComparer navigation, SchemaEntryComparer targetSet, SqlStringBuilder keyBuilder, string entitySetName) {
		if (targetType.Parent != null) {
			this.AddNavigationKeyColumns(columns, targetType.Parent, navigation, targetSet, keyBuilder, entitySetName);
		}
		for (int index = 0; (targetType != null) && (index < targetType.Members.Size()); index++) {
			FeedProperty property = targetType.Members.Get(index);
			if (property.IsKey) {
				ColumnMetadata column = new ColumnMetadata();
				column.InternalColumnName = property.Name;
				column.ColumnName = navigation.Name + "_" + property.Name;
				column.TableName = ResolveTableName(EncodeText(entitySetName));
				column.IsKey = false;
				column.IsInternalKey = false;
				column.IsNullableColumn = true;
				column.Label = entitySetName;
				column.IsCollection = false;
				column.IsReadOnly = true;
				column.InternalDataType = property.TypeName;
				column.DataType = EdmTypeMapper2.GetTypeCode(property.TypeName, EnableUuidDataType);
				// Reference and NavigationEntitySet are filled only when the target set resolved.
				// Otherwise NavigationReferenceTable copies whatever NavigationEntitySet holds.
				if (targetSet != null) {
					keyBuilder.SetLength(0);
					keyBuilder.Append("[").Append(targetSet.SortKey).Append("].[").Append(property.Name).Append("]");
					column.Reference = CleanString(keyBuilder);
				}
				column.Description = null;
				column.ColumnSize = this.GetColumnSize(column.InternalDataType, columnSize, defaultColumnSize, property.MaxLength);
				column.IsRequired = false;
				column.Position = property.Scale;
				column.Ordinal = property.Precision;
				column.EntityName = this.StripNamespace(targetType.Label);
				column.SchemaNamespace = targetType.Title;
				column.Facets = property.Facets;
				column.NavigationProperty = navigation.Name;
				column.IsNavigation = true;
				if (targetSet != null) {
					column.NavigationEntitySet = targetSet.SortKey;
				}
				column.NavigationReferenceTable = column.NavigationEntitySet;
				column.IsNavigationCollection = "false";
				column.IsFilterable = true;
				column.IsSelectable = true;
				column.IsSortable = true;
				column.Owner = "NAVIGATIONKEY";
				columns.Add(column);
			}
		}
	}
	/// <summary>
	/// Adds base-type members, with the furthest ancestor first. A type listed as its own parent is
	/// not walked. The type's own members are left to the caller.
	/// </summary>
	protected internal void AddParentNavigationColumns(ItemList2<ColumnMetadata> columns, ContentItem metadata, string entitySetName, SchemaNode2 entityType, FeedProperty property, string prefix, string typePrefix, bool expand, string tableName, KeyValueMap<string, bool> visitedTypes, string entityName) {
		if ((entityType.Parent != null) && (! ReferenceEquals(entityType, entityType.Parent))) {
			AddParentNavigationColumns(columns, metadata, entitySetName, entityType.Parent, null, "", "", expand, tableName, visitedTypes, entityName);
			foreach (FeedProperty parentProperty in entityType.Parent.Members) {
				AddPropertyColumns(columns, metadata, entitySetName, entityType.Parent, parentProperty, "", "", expand, tableName, visitedTypes, entityName);
			}
		}
	}
	/// <summary>
	/// Complex properties expand into one column per child. Property Address with child City gives
	/// prefix "Address.", internal name "Address.City" and column name "Address_City". Primitive,
	/// enum-like, untyped and collection properties become a single column.
	/// </summary>
	public virtual void AddPropertyColumns(ItemList2<ColumnMetadata> columns, ContentItem metadata, string entitySetName, SchemaNode2 entityType, FeedProperty property, string prefix, string typePrefix, bool expand, string tableName, KeyValueMap<string, bool> visitedTypes, string entityName) {
		if (property.TypeDefinition != null && (! property.IsCollection) && !((object)property.TypeDefinition is PrimitiveProperty)) {
			builder.SetLength(0);
			builder.Append(property.TypeDefinition.BaseNamespace).Append(".").Append(property.TypeDefinition.Name);
			string typeName;
			typeName = CleanString(builder);
			// Each complex type name is expanded once per visited map. A repeat, or expand being
			// false, adds no column for that property.
			if (expand && ! visitedTypes.ContainsKey(typeName)) {
				visitedTypes.Put(typeName, true);
				if (property.TypeDefinition.Properties.Size() > 0) {
					foreach (FeedProperty child in property.TypeDefinition.Properties) {
						builder.SetLength(0);
						builder.Append(prefix).Append(property.Name).Append(".");
						string childPrefix = CleanString(builder);
						builder.SetLength(0);
						builder.Append(typePrefix).Append(property.TypeName).Append("|");
						string childTypePrefix;
						childTypePrefix = CleanString(builder);
						// A nullable parent makes every child nullable. A child that was not
						// nullable first records "false" under other:truenullable, which ends up
						// in slot 36. This changes the shared child property objects themselves.
						if (property.IsNullable) {
							if (! child.IsNullable) {
								child.ExtraInfo.Put("other:truenullable", "false");
							}
							child.IsNullable = true;
						}
						AddPropertyColumns(columns, metadata, entitySetName, entityType, child, childPrefix, childTypePrefix, expand, tableName, visitedTypes, entityName);
					}
				} else if (property.TypeDefinition.IsAbstract) {
					builder.SetLength(0);
					builder.Append(prefix).Append(property.Name);
					string openPrefix;
					openPrefix = CleanString(builder);
					builder.SetLength(0);
					builder.Append(typePrefix).Append(property.TypeName).Append("|");
					string openTypePrefix;
					openTypePrefix = CleanString(builder);
					FeedProperty placeholder = new FeedProperty();
					placeholder.IsCollection = true;
					AddPropertyColumns(columns, metadata, entitySetName, entityType, placeholder, openPrefix, openTypePrefix, expand, tableName, visitedTypes, entityName);
					return ;
				}
			}
		} else {
			ColumnMetadata column = CreateColumn(metadata, entitySetName, entityType, property, prefix, typePrefix, tableName, entityName);
			CopyExtraInfo(column, property.ExtraInfo);
			OnColumnCreated(column);
			AddColumn(column, columns);
		}
	}
	/// <summary>
	/// Empty hook, called after extra info is copied and before the column is placed.
	/// </summary>
	protected internal virtual void OnColumnCreated(ColumnMetadata column) {
	}
	/// <summary>
	/// Keys are inserted before the first non-key column, or before the first existing key without
	/// a parent set when the new key has one; otherwise they are appended. Example: [K1, A] plus a
	/// key gives [K1, K2, A]. Non-keys are always appended.
	/// </summary>
	private void AddColumn(ColumnMetadata column, ItemList2<ColumnMetadata> columns) {
		if (column.IsKey && columns.Size() > 0) {
			int count;
			count = columns.Size();
			for (int index = 0; index < columns.Size(); index++) {
				ColumnMetadata existing = columns.Get(index);
				if (! existing.IsKey) {
					columns.Insert(index, column);
					break;
				}
				if ((! StringUtil.IsNullOrEmpty(column.ParentEntitySet)) && StringUtil.IsNullOrEmpty(existing.ParentEntitySet)) {
					columns.Insert(index, column);
					break;
				}
			}
			// An unchanged size means no insert happened, so the key goes at the end.
			if (count == columns.Size()) {
				columns.Add(column);
			}
		} else {
			columns.Add(column);
		}
	}
	private string CleanString(SqlStringBuilder value) {
		return TextEncoder.ToText(value);
	}
	/// <summary>
	/// Builds one column from a property. InternalColumnName keeps dots ("Address.City"), while
	/// ColumnName turns them into underscores and is made unique. With UseIdUrl set, the Id column
	/// is the key and IsKey stays false; IsInternalKey keeps the property's key flag.
	/// </summary>
	protected internal virtual ColumnMetadata CreateColumn(ContentItem metadata, string entitySetName, SchemaNode2 entityType, FeedProperty property, string prefix, string typePrefix, string tableName, string entityName) {
		ColumnMetadata column = new ColumnMetadata();
		builder.SetLength(0);
		builder.Append(prefix).Append(property.Name);
		column.InternalColumnName = CleanString(builder);
		builder.SetLength(0);
		builder.Append(EncodeText((prefix.IndexOf('.') > -1) ? prefix.Replace(".", "_") : prefix)).Append(property.Name);
		column.ColumnName = UniqueName(CleanString(builder));
		column.TableName = tableName;
		column.IsKey = (! UseIdUrl) && property.IsKey;
		column.IsInternalKey = property.IsKey;
		column.IsNullableColumn = property.IsNullable;
		column.Label = entitySetName;
		column.IsCollection = property.IsCollection;
		column.DataType = EdmTypeMapper2.GetTypeCode(property.TypeName, EnableUuidDataType);
		if ((property.TypeDefinition != null) && (object)property.TypeDefinition is PrimitiveProperty) {
			builder.SetLength(0);
			// For enum-like types a name without "Edm." gets ".Edm.String" appended, e.g.
			// "Ns.Color" becomes "Ns.Color.Edm.String". EndsWith("Edm.String") checks then treat
			// it as a string.
			builder.Append(typePrefix).Append(property.TypeName).Append((property.TypeName.IndexOf("Edm.") > -1) ? "" : ".Edm.String");
			column.InternalDataType = CleanString(builder);
		} else {
			builder.SetLength(0);
			builder.Append(typePrefix).Append(property.TypeName);
			column.InternalDataType = CleanString(builder);
		}
		// Collections are always typed as strings.
		if (property.IsCollection) {
			column.DataType = EdmTypeMapper2.GetTypeCode("Edm.String", false);
		}
		column.IsNavigation = false;
		column.Description = null;
		column.ColumnSize = this.GetColumnSize(column.InternalDataType, columnSize, defaultColumnSize, property.MaxLength);
		column.IsRequired = property.IsRequired;
		column.Position = property.Scale;
		column.Ordinal = property.Precision;
		column.EntityName = ! StringUtil.IsNullOrEmpty(entityName) ? this.StripNamespace(entityName) : this.StripNamespace(entityType.Label);
		column.SchemaNamespace = entityType.Title;
		column.Facets = property.Facets;
		if (property.TypeDefinition != null && (object)property.TypeDefinition is PrimitiveProperty) {
			column.IsEnumeration = true;
		}
		// Only top-level properties, with an empty prefix, get reference and navigation details.
		if (StringUtil.IsNullOrEmpty(prefix)) {
			builder.SetLength(0);
			// First lookup key is "<internal>.<column>", e.g. "CustomerID.CustomerID". Constraints
			// with a dependent property find the target set through the association item whose
			// namespace equals the principal role.
			builder.Append(column.InternalColumnName).Append(".").Append(column.ColumnName);
			string linkKey;
			linkKey = CleanString(builder);
			EntryNameComparer navigation = null;
			ItemList<ReferentialConstraint> constraints = entityType.Links.Get(linkKey);
			for (int constraintIndex = 0; (constraints != null) && (constraintIndex < constraints.Size()); constraintIndex++) {
				ReferentialConstraint constraint = constraints.Get(constraintIndex);
				navigation = constraint.NavigationProperty;
				if (! StringUtil.IsNullOrEmpty(constraint.DependentProperty)) {
					ParseState association = constraint.Association;
					string targetSetName = null;
					string targetKey = null;
					// Find the serialized name for the found key
					foreach (NameValueEntry entry in association.Items) {
						if (entry.Namespace.Equals(constraint.PrincipalRole)) {
							targetKey = entry.Key;
							break;
						}
					}
					for (int schemaIndex = 0; (targetKey != null) && (schemaIndex < metadata.Entries.Size()); schemaIndex++) {
						if (metadata.Entries.Get(schemaIndex).EntitySets.ContainsKey(targetKey)) {
							targetSetName = metadata.Entries.Get(schemaIndex).EntitySets.Get(targetKey).SortKey;
							break;
						}
					}
					// No reference is set when the target set is the column's own label. A
					// repeated match appends comma-separated values, e.g. "Customer,Buyer".
					if ((targetSetName != null) && (! targetSetName.Equals(column.Label))) {
						builder.SetLength(0);
						builder.Append("[").Append(targetSetName).Append("].[").Append(constraint.PrincipalProperty).Append("]");
						column.Reference = CleanString(builder);
						if (column.NavigationProperty.Length > 0) {
							builder.SetLength(0);
							builder.Append(column.NavigationProperty).Append(",").Append(navigation.Name);
							column.NavigationProperty = CleanString(builder);
							builder.SetLength(0);
							builder.Append(column.NavigationEntitySet).Append(",").Append(targetSetName);
							column.NavigationEntitySet = CleanString(builder);
							builder.SetLength(0);
							builder.Append(column.IsNavigationCollection).Append(",").Append(targetSetName);
							column.IsNavigationCollection = CleanString(builder);
						} else {
							column.NavigationProperty = navigation.Name;
							column.NavigationEntitySet = targetSetName;
							column.IsNavigationCollection = targetSetName;
						}
					}
				}
			}
			// Second lookup by internal name alone, for constraints that carry a property name.
			// The target set comes from FindEntitySet, and the reference uses the referenced
			// property.
			constraints = entityType.Links.Get(column.InternalColumnName);
			for (int linkIndex = 0; (constraints != null) && (linkIndex < constraints.Size()); linkIndex++) {
				ReferentialConstraint link = constraints.Get(linkIndex);
				// We aren't loading this navigation, so need to dig into association.
				if (! StringUtil.IsNullOrEmpty(link.PropertyName)) {
					navigation = link.NavigationProperty;
					SchemaEntryComparer targetSet = FindEntitySet(metadata, navigation, entityType.Title);
					if (targetSet != null) {
						builder.SetLength(0);
						builder.Append("[").Append(targetSet.SortKey).Append("].[").Append(link.ReferencedPropertyName).Append("]");
						column.Reference = CleanString(builder);
						if (column.NavigationProperty.Length > 0) {
							builder.SetLength(0);
							builder.Append(column.NavigationProperty).Append(",").Append(navigation.Name);
							column.NavigationProperty = CleanString(builder);
							builder.SetLength(0);
							builder.Append(column.NavigationEntitySet).Append(",").Append(targetSet.SortKey);
							column.NavigationEntitySet = CleanString(builder);
							builder.SetLength(0);
							builder.Append(column.IsNavigationCollection).Append(",").Append(navigation.IsHidden);
							column.IsNavigationCollection = CleanString(builder);
						} else {
							column.NavigationProperty = navigation.Name;
							column.NavigationEntitySet = targetSet.SortKey;
							column.IsNavigationCollection = navigation.IsHidden ? "true" : "false";
						}
					}
				}
			}
		}
		// Derived-type columns are read-only and cannot be filtered, selected or sorted.
		if (InNavigationScope) {
			column.IsReadOnly = true;
			if (column.ExtraInfo == null) {
				column.ExtraInfo = new KeyValueMap<string, string>();
			}
			column.IsFilterable = false;
			column.IsSelectable = false;
			column.IsSortable = false;
		}

		// An OpenType alias on the type is copied into extra info and written to slot 35.
		if (! StringUtil.IsNullOrEmpty(entityType.AliasMap.Get("OpenType"))) {
			if (column.ExtraInfo == null) {
				column.ExtraInfo = new KeyValueMap<string, string>();
			}
			column.ExtraInfo.Put("other:opentype", entityType.AliasMap.Get("OpenType"));
		}
		return column;
	}
	/// <summary>
	/// One column per navigation property. It is named with LinkedPrefix, has type code 16 and size
	/// "5000", and is never filterable, selectable or sortable. Nullability follows the
	/// navigation's IsVisible.
	/// </summary>
	public void AddLinkedColumn(ItemList2<ColumnMetadata> columns, ContentItem metadata, EntryNameComparer navigation, string entitySetName, SchemaNode2 entityType, SchemaEntryComparer entitySet) {
		ColumnMetadata column = new ColumnMetadata();
		column.InternalColumnName = navigation.Name;
		column.TableName = ResolveTableName(EncodeText(entitySetName));
		builder.SetLength(0);
		builder.Append(LinkedPrefix).Append(navigation.Name);
		column.ColumnName = UniqueName(EncodeText(builder.ToString()));
		column.IsKey = false;
		column.IsNullableColumn = navigation.IsVisible;
		column.Label = entitySetName;
		column.IsNavigation = true;
		column.IsNavigationCollection = navigation.IsHidden ? "true" : "false";
		column.InternalDataType = navigation.Description;
		column.DataType = 16;
		column.Description = null;
		column.ColumnSize = "5000";
		column.NavigationEntitySet = navigation.Title;
		column.Owner = "LINKEDCOLUMN";
		bool resolved;
		resolved = false;
		// A set name comes first from the navigation's Title, else from the entity set's Aliases
		// entry. Only the alias path counts as resolved.
		if (StringUtil.IsNullOrEmpty(column.NavigationEntitySet) && entitySet != null && entitySet.Aliases.ContainsKey(navigation.Name)) {
			column.NavigationEntitySet = entitySet.Aliases.Get(navigation.Name);
			if (!StringUtil.IsNullOrEmpty(column.NavigationEntitySet)) {
				resolved = true;
			}
		}
		column.EntityName = this.StripNamespace(entityType.Label);
		column.SchemaNamespace = entityType.Title;
		column.IsCollection = navigation.IsHidden;
		// FindEntitySet still runs after a Title-only match and overrides it on success. Example:
		// Title "Orders" with no set found leaves "Orders" unresolved, so WriteColumnRow writes
		// "NOTEXPOSED" in slot 22.
		if (StringUtil.IsNullOrEmpty(column.NavigationEntitySet) || ! resolved) {
			SchemaEntryComparer targetSet = FindEntitySet(metadata, navigation, column.SchemaNamespace);
			if (targetSet != null) {
				column.NavigationEntitySet = targetSet.SortKey;
				resolved = true;
			}
		}
		if (! StringUtil.IsNullOrEmpty(column.NavigationEntitySet) & resolved) {
			column.NavigationReferenceTable = column.NavigationEntitySet;
		}
		column.IsFilterable = false;
		column.IsSelectable = false;
		column.IsSortable = false;
		ResolveLinkedColumnTarget(metadata, navigation, entitySet, column);
		if (InNavigationScope) {
			column.IsReadOnly = true;
		}
		columns.Add(column);
	}
	/// <summary>
	/// Sets Reference to "[table].[key]" when the target set, its association and the foreign key
	/// can be found. Any missing piece returns early and leaves Reference as it was.
	/// </summary>
	protected internal void ResolveLinkedColumnTarget(ContentItem metadata, EntryNameComparer navigation, SchemaEntryComparer entitySet, ColumnMetadata column) {
		SchemaInfo2 schema = null;
		// Find local base column.
		foreach (SchemaInfo2 candidate in metadata.Entries) {
			if (StringUtil.EqualsIgnoreCase(candidate.Namespace, navigation.Path)) {
				schema = candidate;
				break;
			}
		}
		// Find foreign key.
		string targetKey;
		// The target set key is "Path.Description", and the association is looked up by the
		// navigation's Alias.
		targetKey = navigation.Path + "." + navigation.Description;
		if ((schema == null) || !schema.EntitySets.ContainsKey(targetKey) || !schema.Associations.ContainsKey(navigation.Alias)) {
			return ;
		}
		SchemaEntryComparer targetSet = schema.EntitySets.Get(targetKey);
		string keyName = schema.Associations.Get(navigation.Alias).Parser.DependentProperty;
		// Without a dependent property, the key is the target type's only name, or the single name
		// both types share. Two or more shared names give none. Only the last dotted segment is
		// kept, e.g. "Ns.CustomerID" becomes "CustomerID".
		if (StringUtil.IsNullOrEmpty(keyName)) {
				ItemList<string> targetNames = targetSet.Node.Names;
				string candidateName = null;
				if (targetNames.Size() == 1) {
					candidateName = targetNames.Get(0);
				} else if (entitySet != null && targetNames.Size() > 1) {
					ItemList<string> ownNames = entitySet.Node.Names;
					for (int index = 0; index < ownNames.Size(); index++) {
						string ownName = ownNames.Get(index);
						if (targetNames.Contains(ownName)) {
							if (candidateName == null) {
								candidateName = ownName;
							} else {
								candidateName = null;
								break;
							}
						}
					}
				}
				if (! StringUtil.IsNullOrEmpty(candidateName)) {
					keyName = StringUtil2.Substring(candidateName, candidateName.LastIndexOf(".") + 1);
				}
		}
		if (! StringUtil.IsNullOrEmpty(keyName)) {
			// Now we need to verify the foreign key actually exists on the target collection.
			EvdeFen.Sql.TableInfo targetTable = null;
			try {
				string realName = targetSet.SortKey;
				// The real table name is tried by SortKey, then by Identifier, before the lookup.
				if (RealTableNames.ContainsKey(targetSet.SortKey)) {
					realName = RealTableNames.Get(targetSet.SortKey);
				} else if (RealTableNames.ContainsKey(targetSet.Identifier)) {
					realName = RealTableNames.Get(targetSet.Identifier);
				}
				EvdeFen.Sql.TableInfo found = HashUtil.GetTable((EvdeFen.Sql.IDataConnection)Connection, Connection.GetCatalogName(), ODataRequestBuilder.GetSchemaName(Connection, Payload), realName, true, false);
				targetTable = found;
			} catch (ConnectorException) {
			}
			if (targetTable != null) {
				column.Reference = "[" + targetTable.GetTableName() + "].[" + keyName + "]";
			}
		}
	}
	/// <summary>
	/// A dotted Description overrides the namespace, e.g. "Ns.Orders" gives "Ns" and "Orders". A
	/// leading dot does not count. Matching schemas try the short name, then "Namespace.short",
	/// then "Alias.short"; other schemas try "namespace.short". The first hit wins, and an empty
	/// Description returns null.
	/// </summary>
	private SchemaEntryComparer FindEntitySet(ContentItem metadata, EntryNameComparer navigation, string schemaNamespace) {
		SchemaEntryComparer found = null;
		if ((found == null) && ! StringUtil.IsNullOrEmpty(navigation.Description)) {
			string shortName;
			shortName = navigation.Description;
			if (navigation.Description.IndexOf('.') > 0) {
				schemaNamespace = StringUtil2.Substring(shortName, 0, shortName.LastIndexOf('.'));
				shortName = StringUtil2.Substring(shortName, shortName.LastIndexOf('.') + 1);
			}
			foreach (SchemaInfo2 schema in metadata.Entries) {
				string key = null;
				if (schema.Namespace.Equals(schemaNamespace) || schema.Alias.Equals(schemaNamespace)) {
					builder.SetLength(0);
					builder.Append(schema.Namespace).Append(".").Append(shortName);
					if (schema.EntitySets.ContainsKey(shortName)) {
						found = schema.EntitySets.Get(shortName);
					} else if (schema.EntitySets.ContainsKey(key = CleanString(builder))) {
						found = schema.EntitySets.Get(key);
					} else {
						builder.SetLength(0);
						builder.Append(schema.Alias).Append(".").Append(shortName);
						if (schema.EntitySets.ContainsKey(key = CleanString(builder))) {
							found = schema.EntitySets.Get(key);
						}
					}
				} else {
					builder.SetLength(0);
					builder.Append(schemaNamespace).Append(".").Append(shortName);
					string qualifiedName;
					qualifiedName = CleanString(builder);
					if (schema.EntitySets.ContainsKey(qualifiedName)) {
						found = schema.EntitySets.Get(qualifiedName);
					}
				}
				if (found != null) {
					break;
				}
			}
		}
		return found;
	}
	/// <summary>
	/// Looks only in schemas whose namespace or alias matches. It tries Description as is, then
	/// "namespace.Description", then "Namespace.short", then "Alias.short". For "Ns.Order" the keys
	/// are "Ns.Order", "Ns.Ns.Order", "Ns.Order" and "&lt;alias&gt;.Order".
	/// </summary>
	private SchemaNode2 FindNavigationType(ContentItem metadata, EntryNameComparer navigation, string schemaNamespace) {
		SchemaNode2 found = null;
		if (! StringUtil.IsNullOrEmpty(navigation.Description)) {
			string shortName;
			shortName = navigation.Description;
			if (navigation.Description.IndexOf('.') > 0) {
				schemaNamespace = StringUtil2.Substring(shortName, 0, shortName.LastIndexOf('.'));
				shortName = StringUtil2.Substring(shortName, shortName.LastIndexOf('.') + 1);
			}
			foreach (SchemaInfo2 schema in metadata.Entries) {
				if (schema.Namespace.Equals(schemaNamespace) || schema.Alias.Equals(schemaNamespace)) {
					builder.SetLength(0);
					builder.Append(schemaNamespace).Append(".").Append(navigation.Description);
					string key = null;
					secondaryBuilder.SetLength(0);
					secondaryBuilder.Append(schema.Namespace).Append(".").Append(shortName);
					if (schema.EntityTypes.ContainsKey(navigation.Description)) {
						found = schema.EntityTypes.Get(navigation.Description);
						break;
					}
					if (schema.EntityTypes.ContainsKey(key = CleanString(builder))) {
						found = schema.EntityTypes.Get(key);
						break;
					}
					if (schema.EntityTypes.ContainsKey(key = CleanString(secondaryBuilder))) {
						found = schema.EntityTypes.Get(key);
						break;
					}
					// Try the schema alias.
					builder.SetLength(0);
					builder.Append(schema.Alias).Append(".").Append(shortName);
					if (schema.EntityTypes.ContainsKey(key = CleanString(builder))) {
						found = schema.EntityTypes.Get(key);
						break;
					}
				}
			}
		}
		return found;
	}
	/// <summary>
	/// Removes everything up to the first dot, so "Ns.Sub.Person" becomes "Sub.Person". Names with
	/// no dot, or a dot only at index 0, come back unchanged.
	/// </summary>
	private string StripNamespace(string name) {
		if (name.IndexOf('.') > 0) {
			return StringUtil2.Substring(name, name.IndexOf('.') + 1);
		}
		return name;
	}
	protected internal virtual void AddDefinitions(ItemList2<DataRow2> items, string name) {
	}
	/// <summary>
	/// Written straight away, so it comes before the entity columns. Reserving "id" makes a
	/// property named Id come out as "Id2".
	/// </summary>
	private void AddIdColumn(string entityName, string entitySetName, string schemaNamespace) {
		ColumnMetadata column = new ColumnMetadata();
		column.InternalColumnName = "EvdeFen.Id";
		column.IsNullableColumn = false;
		column.ColumnName = "Id";
		column.IsKey = true;
		column.DataType = 16;
		column.InternalDataType = "Edm.String";
		column.IsReadOnly = true;
		column.Description = GetNominalDescription("The Id of the Entity.");
		column.EntityName = this.StripNamespace(entityName);
		column.TableName = ResolveTableName(column.Label = entitySetName);
		column.SchemaNamespace = schemaNamespace;
		ReservedNames.Add("id");
		this.WriteColumnRow(column);
	}
	/// <summary>
	/// Reserves "etag" and is written immediately. It is not sortable or selectable.
	/// </summary>
	protected internal void AddEtagColumn(string entityName, string entitySetName, string schemaNamespace) {
		ColumnMetadata column = new ColumnMetadata();
		column.InternalColumnName = "EvdeFen.Etag";
		column.ColumnName = "Etag";
		column.DataType = 16;
		column.InternalDataType = "Edm.String";
		column.IsReadOnly = true;
		column.IsSortable = false;
		column.Description = GetNominalDescription("The Etag of the Entity.");
		column.IsSelectable = false;
		column.EntityName = this.StripNamespace(entityName);
		column.TableName = ResolveTableName(column.Label = entitySetName);
		column.SchemaNamespace = schemaNamespace;
		ReservedNames.Add("etag");
		this.WriteColumnRow(column);
	}
	/// <summary>
	/// Reserves "parentreference" and carries the REFERENCECOLUMN owner into slot 37.
	/// </summary>
	protected internal void AddParentReferenceColumn(string entityName, string entitySetName, string schemaNamespace) {
		ColumnMetadata column = new ColumnMetadata();
		column.InternalColumnName = "EvdeFen.ParentReference";
		column.ColumnName = "ParentReference";
		column.DataType = 16;
		column.InternalDataType = "Edm.String";
		column.IsReadOnly = true;
		column.Description = GetNominalDescription("Reference column (Input Only) for bulk inserts.");
		column.IsSelectable = false;
		column.EntityName = this.StripNamespace(entityName);
		column.TableName = ResolveTableName(column.Label = entitySetName);
		column.SchemaNamespace = schemaNamespace;
		column.Owner = "REFERENCECOLUMN";
		ReservedNames.Add("parentreference");
		this.WriteColumnRow(column);
	}
	/// <summary>
	/// Precedence: the ColumnSize property, then a numeric MaxLength, then 60 for time types, then
	/// 36 for Guid, then DefaultColumnSize, then "". A non-numeric MaxLength such as "max" falls
	/// through.
	/// </summary>
	private string GetColumnSize(string dataType, string size, string defaultSize, string maxLength) {
		string result = (StringUtil.IsNullOrEmpty(defaultSize)) ? "" : defaultSize;
		if (! StringUtil.IsNullOrEmpty(size)) {
			result = size;
		} else if (! StringUtil.IsNullOrEmpty(maxLength) && StringUtil.IsNumeric(maxLength)) {
			result = maxLength;
		} else if (dataType.EndsWith("Edm.Time") || dataType.EndsWith("Edm.TimeOfDay")) {
			result = "60";
		} else if (dataType.EndsWith("Edm.Guid")) {
			result = "36";
		}
		// Strings are raised to the minimum, e.g. MaxLength "20" with MinimumColumnSize 255 gives
		// "255". A parse failure is logged and the size kept.
		if (dataType.EndsWith("Edm.String") && ! StringUtil.IsNullOrEmpty(result)) {
			try {
				if (StringUtil.ToInt32(result, 0) < minimumColumnSize) {
					result = minimumColumnSize + "";
				}
			} catch (System.Exception) {
				if (Connection.GetLogger() != null) {
					Connection.GetLogger().Log(3, "", "Could not configure minimum value for column size.");
				}
			}
		}
		return result;
	}
	/// <summary>
	/// Runs only when the pseudocolumns property contains "*" anywhere, e.g. "*" or "Filter,*".
	/// Each of the four columns is written once per table and then reserved, so a later column with
	/// the same name gets a suffix.
	/// </summary>
	protected internal virtual void AddPseudoColumns(string entityName, string schemaNamespace, string entitySetName) {
		string pseudoColumns;
		pseudoColumns = Connection.GetConnectionProperty("pseudocolumns");
		if (! StringUtil.IsNullOrEmpty(pseudoColumns) && pseudoColumns.Contains("*")) {
			if (! ReservedNames.Contains("filter")) {
				ColumnMetadata column = this.CreateSpecialColumn("Filter", entityName, schemaNamespace);
				column.Description = GetNominalDescription("An optional custom filter that can be used instead of the one generated from the Query. Only used when selecting data.");
				column.IsPseudoColumn = true;
				column.TableName = ResolveTableName(column.Label = entitySetName);
				this.WriteColumnRow(column);
				ReservedNames.Add(column.ColumnName.ToLower());
			}
			if (! ReservedNames.Contains("directurl")) {
				ColumnMetadata column = this.CreateSpecialColumn("DirectURL", entityName, schemaNamespace);
				column.Description = GetNominalDescription("A direct URL to get data from. Overrides all other inputs and gets data from this URL during a SELECT.");
				column.IsPseudoColumn = true;
				column.TableName = ResolveTableName(column.Label = entitySetName);
				this.WriteColumnRow(column);
				ReservedNames.Add(column.ColumnName.ToLower());
			}
			if (! ReservedNames.Contains("httpmethod")) {
				ColumnMetadata column = this.CreateSpecialColumn("HTTPMethod", entityName, schemaNamespace);
				column.Description = GetNominalDescription("The http method to use when executing this request. It is an override for unique circumstances and should not normally need to be set.");
				column.IsPseudoColumn = true;
				column.TableName = ResolveTableName(column.Label = entitySetName);
				this.WriteColumnRow(column);
				ReservedNames.Add(column.ColumnName.ToLower());
			}
			if (! ReservedNames.Contains("urltype")) {
				ColumnMetadata column = this.CreateSpecialColumn("URLType", entityName, schemaNamespace);
				column.Description = GetNominalDescription("The type of url being submitted when specifying the directurl. In general this should never be specified.");
				column.IsPseudoColumn = true;
				column.TableName = ResolveTableName(column.Label = entitySetName);
				this.WriteColumnRow(column);
				ReservedNames.Add(column.ColumnName.ToLower());
			}
		}
	}
	/// <summary>
	/// Comparison is case-insensitive, and suffixes start at 2. "Name", "name" and "NAME" become
	/// "Name", "name2" and "NAME3". The returned name is reserved.
	/// </summary>
	protected internal virtual string UniqueName(string name) {
		if (useSimpleNames) {
			name = StringUtil.ToSimpleName(name);
		}
		string lowerName;
		lowerName = name.ToLower();
		if (ReservedNames.Contains(lowerName)) {
			int suffix;
			suffix = 2;
			while (true) {
				if (!ReservedNames.Contains(lowerName + suffix)) {
					name = name + suffix;
					lowerName = lowerName + suffix;
					break;
				}
				suffix = suffix + 1;
			}
		}
		ReservedNames.Add(lowerName);
		return name;
	}
	private ColumnMetadata CreateSpecialColumn(string name, string entityName, string schemaNamespace) {
		return new ColumnMetadata(){InternalColumnName = "EvdeFen." + name, ColumnName = name, InternalDataType = "String", DataType = 16, IsReadOnly = true, EntityName = entityName, SchemaNamespace = schemaNamespace, ColumnSize = ""};
	}
	/// <summary>
	/// Names without an href mapping are returned unchanged.
	/// </summary>
	private string ResolveTableName(string name) {
		if (! TableNameByHref.ContainsKey(name)) {
			return name;
		}
		return TableNameByHref.Get(name);
	}
	/// <summary>
	/// Writes one row. Slots with null or empty values stay unset, so most flags are written only
	/// when they differ from the default. Table names are first rewritten through RealTableNames.
	/// </summary>
	protected internal virtual void WriteColumnRow(ColumnMetadata column) {
		ObjectList row = (ObjectList)(object) Session.GetResultWriter().NewRow();
		// Reserves room for slots 0–37; PutValue still grows the row itself.
		if (row.Capacity < 38) {
			row.Capacity = 38;
		}
		if (RealTableNames.ContainsKey(column.TableName)) {
			column.TableName = RealTableNames.Get(column.TableName);
		}
		string schema = ! StringUtil.IsNullOrEmpty(SchemaName) ? SchemaName : ODataRequestBuilder.GetSchemaName(Connection, Payload);
		PutValue(0, Connection.GetCatalogName(), row);
		PutValue(1, StringUtil.Coalesce(schema, column.SchemaName), row);
		PutValue(2, EncodeText(column.TableName), row);
		PutValue(3, EncodeText(column.ColumnName), row);
		PutValue(4, column.IsKey ? "true" : "false", row);
		// Nullability is written only when the column is not nullable.
		if (! column.IsNullableColumn) {
			PutValue(5, "false", row);
		}
		string typeName = null;
		if (! column.IsCollection) {
			PutValue(6, ODataRequestBuilder.FormatNumber(column.DataType), row);
			typeName = ODataRequestBuilder.FormatNumber(column.DataType);
		} else {
			PutValue(6, "string", row);
			typeName = "string";
		}
		PutValue(7, column.IsReadOnly ? "true" : "false", row);
		// Size is written only when the type name is string or binary.
		if (StringUtil.EqualsIgnoreCase(typeName, "string") || StringUtil.EqualsIgnoreCase(typeName, "binary")) {
			PutValue(8, StringUtil.NormalizeNumber(column.ColumnSize), row);
		}
		// Currently specifying a column size of 0 for numbers will translate as max the column sizes could not be determined. Need to make sure
		// not to double the max size.
		if (column.Position == 0 && (! column.InternalDataType.Equals("Edm.Decimal")) && ! column.InternalDataType.EndsWith("Edm.String")) {
			PutValue(9, "", row);
		} else if (column.Position > -1) {
			PutValue(9, StringUtil.IntToString(column.Position), row);
		}else if (column.InternalDataType.Equals("Edm.Decimal") && column.Ordinal > -1) {
			PutValue(9, "0", row);
		}
		if (column.Ordinal > -1) {
			PutValue(10, StringUtil.IntToString(column.Ordinal), row);
		} else if (column.InternalDataType.Equals("Edm.Decimal") && column.Ordinal == -1 && column.Position > -1) {
			PutValue(10, sizeTable.GetPrecision(column.DataType) + "", row);
		}
		if (column.Description == null) {
			column.Description = GetNominalDescription("This field is dynamic and maps to the OData column with the same name.");
		}
		PutValue(11, column.Description, row);
		PutValue(12, column.Reference, row);
		PutValue(13, column.IsRequired ? "true" : "false", row);
		// Only the first row of each run of equal labels carries the entity name and namespace.
		// lastEntityName persists across tables and runs.
		if (! lastEntityName.Equals(column.Label)) {
			PutValue(14, column.EntityName, row);
			PutValue(15, column.SchemaNamespace, row);
			lastEntityName = column.Label;
		}
		PutValue(16, column.InternalColumnName, row);
		PutValue(17, column.InternalDataType, row);
		if (supportNativeDataType && ! StringUtil.IsNullOrEmpty(column.InternalDataType)) {
			PutValue(34, column.InternalDataType, row);
		}
		if (column.IsInternalKey) {
			PutValue(18, "true", row);
		}
		if (column.IsNavigation) {
			PutValue(19, "true", row);
		}
		if (! StringUtil.IsNullOrEmpty(column.NavigationEntitySet)) {
			PutValue(20, column.NavigationEntitySet, row);
		}
		if (! StringUtil.IsNullOrEmpty(column.NavigationReferenceTable)) {
			PutValue(21, column.NavigationReferenceTable, row);
			PutValue(22, column.NavigationReferenceTable, row);
		} else if (! StringUtil.IsNullOrEmpty(column.NavigationEntitySet)) {
			PutValue(22, "NOTEXPOSED", row);
		}
		// Any value other than "false" (ignoring case) is written. Null passes the check, but
		// PutValue drops it.
		if (! StringUtil.EqualsIgnoreCase(column.IsNavigationCollection, "false")) {
			PutValue(23, column.IsNavigationCollection, row);
		}
		if (column.IsEnumeration) {
			PutValue(24, "true", row);
		}
		if (column.IsCollection) {
			PutValue(25, "true", row);
		}
		if (column.IsPseudoColumn) {
			PutValue(26, "true", row);
		}
		if (column.IsAutoGenerated) {
			PutValue(27, "true", row);
		}
		if (! StringUtil.IsNullOrEmpty(column.ParentEntitySet)) {
			PutValue(28, column.ParentEntitySet, row);
		}
		if (! StringUtil.IsNullOrEmpty(column.NavigationProperty)) {
			PutValue(29, column.NavigationProperty, row);
		}
		if (! column.IsSortable) {
			PutValue(30, "false", row);
		}
		if (! column.IsSelectable) {
			PutValue(31, "false", row);
		}
		if (! column.IsFilterable) {
			PutValue(32, "false", row);
		}
		if (column.IsHidden) {
			PutValue(33, "true", row);
		}
		if (column.ExtraInfo != null) {
			this.WriteOpenTypeInfo(column, row);
		}
		PutValue(37,  column.Owner, row);
		Session.EndRow();
	}
	/// <summary>
	/// Copies the open-type and true-nullable extra info into slots 35 and 36 when present.
	/// </summary>
	protected internal virtual void WriteOpenTypeInfo(ColumnMetadata column, ObjectList row) {
		if (column.ExtraInfo.Get("other:opentype") != null) {
			PutValue(35, column.ExtraInfo.Get("other:opentype"), row);
		}
		if (column.ExtraInfo.Get("other:truenullable") != null) {
			PutValue(36, column.ExtraInfo.Get("other:truenullable"), row);
		}
	}
	/// <summary>
	/// Keys are lower-cased. Each position must match the index WriteColumnRow uses for that value.
	/// </summary>
	protected internal void RegisterColumnOrdinals() {
		ColumnOrdinals.Set("BaseSchemaName".ToLower(), 1);
		ColumnOrdinals.Set("BaseCatalogName".ToLower(), 0);
		ColumnOrdinals.Set("TableName".ToLower(), 2);
		ColumnOrdinals.Set("ColumnName".ToLower(), 3);
		ColumnOrdinals.Set("IsKey".ToLower(), 4);
		ColumnOrdinals.Set("IsNullable".ToLower(), 5);
		ColumnOrdinals.Set("DataTypeName".ToLower(), 6);
		ColumnOrdinals.Set("IsReadOnly".ToLower(), 7);
		ColumnOrdinals.Set("ColumnSize".ToLower(), 8);
		ColumnOrdinals.Set("NumericScale".ToLower(), 9);
		ColumnOrdinals.Set("NumericPrecision".ToLower(), 10);
		ColumnOrdinals.Set("Description".ToLower(), 11);
		ColumnOrdinals.Set("References".ToLower(), 12);
		ColumnOrdinals.Set("required".ToLower(), 13);
		ColumnOrdinals.Set("other:entityname".ToLower(), 14);
		ColumnOrdinals.Set("other:schemanamespace".ToLower(), 15);
		ColumnOrdinals.Set("other:internalcolumnname".ToLower(), 16);
		ColumnOrdinals.Set("other:internaldatatype".ToLower(), 17);
		ColumnOrdinals.Set("other:internalkey".ToLower(), 18);
		ColumnOrdinals.Set("other:isnavigation".ToLower(), 19);
		ColumnOrdinals.Set("other:navigationentityset".ToLower(), 20);
		ColumnOrdinals.Set("other:navgationreftable".ToLower(), 21);
		ColumnOrdinals.Set("other:childtable".ToLower(), 22);
		ColumnOrdinals.Set("other:naviscollection".ToLower(), 23);
		ColumnOrdinals.Set("other:isenumeration".ToLower(), 24);
		ColumnOrdinals.Set("other:iscollection".ToLower(), 25);
		ColumnOrdinals.Set("ispseudocolumn".ToLower(), 26);
		ColumnOrdinals.Set("other:reflectvalue".ToLower(), 27);
		ColumnOrdinals.Set("other:parententityset".ToLower(), 28);
		ColumnOrdinals.Set("other:navproperty".ToLower(), 29);
		ColumnOrdinals.Set("other:supportsfilter".ToLower(), 30);
		ColumnOrdinals.Set("other:supportsorderby".ToLower(), 31);
		ColumnOrdinals.Set("other:supportsselect".ToLower(), 32);
		ColumnOrdinals.Set("other:requiredinselect".ToLower(), 33);
		ColumnOrdinals.Set("systemdatatype".ToLower(), 34);
		ColumnOrdinals.Set("other:opentype".ToLower(), 35);
		ColumnOrdinals.Set("other:truenullable".ToLower(), 36);
		ColumnOrdinals.Set("other:odatacolumntype".ToLower(), 37);
	}
	/// <summary>
	/// Skips null or empty values. When index is past the end, nulls pad the row so the value lands
	/// exactly at index: at size 3, index 5 adds nulls at 3 and 4, then the value. Otherwise the
	/// existing slot is overwritten.
	/// </summary>
	private static void PutValue(int index, string value, ObjectList row) {
		if (StringUtil.IsNullOrEmpty(value)) {
			return ;
		}
		if (index >= row.Size()) {
			while (row.Size() < index) {
				row.Add(null);
			}
			row.Add(value);
			return ;
		}
		row.SetAt(index, value);
	}
	/// <summary>
	/// Returns the text only when omitDescriptions is false. With the field's initial true value it
	/// returns null, and slot 11 stays empty.
	/// </summary>
	private string GetNominalDescription(string description) {
		if (! omitDescriptions) {
			return description;
		}
		return null;
	}
public ODataSchemaBuilder() {
}
}
}
