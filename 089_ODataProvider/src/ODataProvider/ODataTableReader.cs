/*
 * Turns one parsed SQL SELECT into the settings of an OData request, passes that request to
 * context.ML with this reader as listener, and hands each returned row to FinishRecord while
 * tracking paging. BuildRequest reads the query and table metadata and configures the
 * ODataQueryBuilder from connection properties. It then chooses an id URL, a parent-derived URL, a
 * navigation expand or a plain entity set, and writes query options into Payload. Rows arrive
 * through ProcessEntry, which holds each row back by one so the final row can be finished with its
 * last-row flag after the call returns. Paging state is shared by BuildRequest, ProcessRow,
 * SetServerTimeZone and FollowRabbitHole: RowsRead, CursorOffset, offsetCounter, the next-page
 * links and a '|'-separated "rabbithole=" chain. Tables flagged executeAsSP skip all of this and
 * run as an EXECUTE statement.
 */
namespace ODataProvider
{
	internal class ODataTableReader : ODataRequestBuilder, CommandBase, IOperationListener
	{
		protected internal string TableUrl = "";

		protected internal string UrlKind = "";

		protected internal string TableHref = "";

		protected internal string EntitySetName = "";

		protected internal string TableKind = "";

		protected internal string ParentType = "";

		protected internal bool UseOrderBy = true;

		protected internal bool UseTop = true;

		protected internal bool UseSkip = true;

		protected internal bool SupportsFilter = true;

		protected internal bool AllowPushNavigation = true;

		protected internal bool UseLimitOnPage = true;

		protected internal ODataQueryBuilder UrlBuilder;

		/// <summary>
		/// Upper bound for the "top" option; only applied when greater than zero and smaller than
		/// QueryLimit.
		/// </summary>
		protected internal int TopLimit;

		protected internal bool UseCustomNextLink;

		protected internal bool UseClientPaging;

		protected internal bool HasParentLink;

		protected internal KeyValueMap<string, string> ParentKeyMap = new KeyValueMap<string, string>();

		protected internal ItemList2<string> DateColumns = new ItemList2<string>();

		/// <summary>
		/// Row received most recently but not yet finished; ProcessEntry finishes it only when the
		/// next row arrives, and BuildRequest finishes it with the last-row flag.
		/// </summary>
		private DataRow2 previousRow;

		protected internal string PushNavigationName = "";

		protected internal bool SupportsFormulas;

		protected internal bool SupportsLike = true;

		protected internal bool IsPagingStarted;

		/// <summary>
		/// Set when the first row carries a "meta:keeppaging" link; BuildRequest then resolves that
		/// link and asks the page provider for another page.
		/// </summary>
		private bool keepPaging;

		/// <summary>
		/// Rows finished in this call. It is seeded from the count prefix of a "count|link"
		/// continuation token, and compared with the page size and the query limit.
		/// </summary>
		protected internal int RowsRead;

		/// <summary>
		/// LIMIT of the SELECT when it can be pushed to the server as "top"; 0 means no limit.
		/// </summary>
		protected internal int QueryLimit;

		/// <summary>
		/// Row offset of the current page under client-side paging; -1 means no offset has been
		/// set.
		/// </summary>
		protected internal int CursorOffset = -1;

		/// <summary>
		/// Next value written into "cdataoffset=" tokens; starts at CursorOffset + 1 and increases
		/// by one per token written.
		/// </summary>
		private int offsetCounter;

		private bool isFirstRow = true;

		/// <summary>
		/// Link to the next page as seen so far. It may be absolute, relative, a "rabbithole="
		/// chain or the "cdataoffset" marker.
		/// </summary>
		private string nextPageUrl = "";

		/// <summary>
		/// Previous value of nextPageUrl, so that a link repeated on consecutive rows is added to
		/// PageUrls only once.
		/// </summary>
		private string lastPageUrl = "";

		private string nextPageToken = "";

		/// <summary>
		/// Pending "rabbithole=" chain of links still to be requested after the current one, or
		/// empty when no chain is pending.
		/// </summary>
		protected internal string RabbitHoleLink = "";

		/// <summary>
		/// Built near the end of BuildRequest and passed to FinishRecord for every row.
		/// </summary>
		private KeyValueMap<string, string> columnMap = new KeyValueMap<string, string>();

		/// <summary>
		/// Next-page URLs collected while rows are processed; BuildRequest writes each of them
		/// through WritePageEntry at the end.
		/// </summary>
		protected internal ItemList2<string> PageUrls = new ItemList2<string>();

		protected internal EvdeFen.Sql.SqlParser QueryParser;

		protected internal bool UseFullMetadata = true;

		protected internal bool ReuseCursor;

		public string GetFeedAlias()
		{
			return "";
		}

		/// <summary>
		/// The command entry point delegates to ProcessRequest, so both paths run Initialize before
		/// BuildRequest.
		/// </summary>
		void CommandBase.Execute(IStreamContext context) { ProcessRequest(context); }
		public void ProcessRequest(IStreamContext context)
		{
			Initialize(context);
			BuildRequest(context);
		}

		public void BuildRequest(IStreamContext context)
		{
			// The parsed query is kept in a field because ProcessRow reads its column list when
			// the first row arrives.
			QueryParser = (EvdeFen.Sql.SqlParser)context.DV("query");
			EvdeFen.Sql.SqlQueryStatement select = QueryParser.GetSelect();
			string tableName = select.GetTableName();
			EvdeFen.Sql.TableInfo tableInfo = ODataRequestBuilder.GetTableInfo(Connection, context, Payload, select.GetTable().GetSchema(), tableName, true);
			EvdeFen.Sql.ColumnInfo[] columns = HashUtil.A(context, select.GetTable().GetCatalog(), StringUtil.Nm(select.GetTable().GetSchema()) ? tableInfo.GetSchemaName() : select.GetTable().GetSchema(), tableName);
			// In batch mode all columns are included when the table has open-type columns.
			if (this.IsBatchEnabled())
			{
				IncludeAllColumns = ODataFormatter.HasOpenTypeColumns(Connection, tableInfo, select.GetTable(), new ColumnSet(columns));
			}
			// Tables marked executeAsSP never build an OData URL: the query runs as a stored
			// procedure and BuildRequest returns at once.
			if (StringUtil.Tx(tableInfo.GetExtraInfo("other:executeAsSP"), false))
			{
				ExecuteAsProcedure(select, tableName, columns);
				return;
			}
			if (UrlBuilder == null)
			{
				UrlBuilder = new ODataQueryBuilder();
			}
			// A FeedURL in the payload takes precedence as the base URL. The payload "url" is only
			// a fallback when no base URL has been set by then.
			if (!StringUtil.Nm(Payload.Dq("FeedURL")))
			{
				base.Url = Payload.Dq("FeedURL");
				if (!StringUtil.Nm(tableInfo.GetExtraInfo("other:feedpotentialxpath")))
				{
					Payload.Lc("FeedPotentialXpath", tableInfo.GetExtraInfo("other:feedpotentialxpath"));
				}
			}
			if (StringUtil.Nm(base.Url))
			{
				base.Url = Payload.Dq("url");
			}
			SupportsFilter = Connection.GetBoolProperty("SupportsFilter", SupportsFilter);
			// Without server-side filtering, "top" is never sent either.
			if (!SupportsFilter)
			{
				UseTop = false;
			}
			bool supportsExpand = StringUtil.Tx(Connection.GetConnectionProperty("SupportsExpand"), true);
			SupportsFormulas = Connection.GetBoolProperty("SupportsFormulas", SupportsFormulas);
			SupportsLike = Connection.GetBoolProperty("SupportsLike", SupportsLike);
			UrlBuilder.SetLowercaseNames(Connection.GetBoolProperty("UseGMT", false));
			// convertdatetimetogmt is read first and ConvertToGMT only when it is false, so the
			// result is true when either property is true.
			UrlBuilder.SetIgnoreTimezone(Connection.GetBoolProperty("convertdatetimetogmt", false) ? Connection.GetBoolProperty("convertdatetimetogmt", false) : Connection.GetBoolProperty("ConvertToGMT", false));
			UrlBuilder.SetDateFormat(base.GetDateFormat());
			UrlBuilder.SetDateTimeFormat(GetDateTimeFormat());
			UrlBuilder.SetTimeFormat(this.GetDateTimeOffsetFormat());
			UrlBuilder.SetDateTimeStyle(base.ServerTimeZone);
			UrlBuilder.SetAllowFormulaFilters(SupportsFormulas);
			UrlBuilder.SetCollectionFilters(SupportsLike);
			UrlBuilder.SetEmitBooleanFormula(base.SortKeyValues);
			UrlBuilder.SetBuildFilters(UseFullMetadata);
			UrlBuilder.SetTopLimit(Connection.GetIntProperty("MaxFilterLength", UrlBuilder.GetTopLimit()));
			UrlBuilder.SetIncludeDefaults(Connection.GetBoolProperty("SupportsCount", UrlBuilder.includeDefaults));
			// A client-paging flag that is already true is kept; otherwise it comes from
			// GetDateFormat, which reads the UseClientSidePaging property despite its name.
			if (!UseClientPaging)
			{
				UseClientPaging = GetDateFormat();
			}
			bool isNavigation = false;
			string entitySet = null;
			if (StringUtil.Nm(this.EntitySetName))
			{
				Payload.Lc("entityset", entitySet = tableInfo.GetTableName());
			}
			else
			{
				Payload.Lc("entityset", entitySet = this.EntitySetName);
			}
			string tableKind = StringUtil.Tf(TableKind, tableInfo.GetExtraInfo("other:TableKind"));
			// Navigation tables are reached through their parent, so lookups by id URL are turned
			// off for them.
			if (StringUtil.TL(tableKind, "navigation_set") || StringUtil.TL(tableKind, "navigation_single"))
			{
				isNavigation = true;
				UseIdUrl = false;
			}
			UrlBuilder.SetNavigationMode(tableKind);
			UrlBuilder.SetCollectionOperator(Connection.GetConnectionProperty("CollectionFilterMode"));
			UrlBuilder.SetEntityTable(HashUtil.Q(context, select.GetTable().GetCatalog(), ODataRequestBuilder.GetSchemaForTable(Connection, Payload, select.GetTable()), tableName));
			UrlBuilder.SetNamespace(string.Concat(GetODataVersionNumber()));
			UrlBuilder.SetAggregationEnabled(ConnectionPropertyMapper.ResolveTransformFlagS(Connection, base.Url));
			UrlBuilder.SetIncludeAliasedFormulas(ConnectionPropertyMapper.ResolveTransformFlagE(Connection, base.Url));
			UrlBuilder.SetSelectMode(ResolveSelectMode(Connection));
			UrlBuilder.SetIncludeUnresolved(IncludeAllColumns);
			Payload.Lc("useidurl", UseIdUrl.ToString() + "");
			string entityKind = "Collection";
			bool parentIsSingle = false;
			if (!isNavigation)
			{
				entityKind = tableKind;
				if (StringUtil.Nm(entityKind))
				{
					entityKind = "EntitySet";
				}
				// An empty kind becomes EntitySet and any kind outside the four known ones is
				// treated as Singleton; e.g. "Function" ends up as "Singleton".
				if (!"EntitySet".Equals(entityKind) && !"Collection".Equals(entityKind) && !"Singleton".Equals(entityKind) && !"Entity".Equals(entityKind))
				{
					entityKind = "Singleton";
				}
				Payload.Lc("parentType", entityKind);
			}
			bool usesDirectUrl = false;
			bool hasParentUrl = false;
			Payload.Lc("urltype", "search");
			string idUrl = "";
			// When the WHERE clause yields an "id" value, that value becomes the request URL and
			// the urltype changes to "id". A single resource is then fetched, so ordering, top,
			// skip and client paging are all switched off.
			if (UseIdUrl)
			{
				idUrl = HashUtil.Z((EvdeFen.Sql.SqlExpression)QueryParser.GetStatement().GetCriteria(), "id");
			}
			if (!StringUtil.Nm(idUrl))
			{
				Payload.Lc("url", idUrl);
				Payload.Lc("urltype", "id");
				usesDirectUrl = true;
				UseClientPaging = false;
				UseOrderBy = false;
				UseTop = false;
				UseSkip = false;
			}
			else if (isNavigation)
			{
				UrlBuilder.SetExpandNavigation(true);
				UrlBuilder.SetNavigationAlias(tableKind);
				// navigation_set targets are read as collections and navigation_single targets as
				// single entities; the parentType written next depends on this and on
				// ParentIsSingle.
				entityKind = "navigation_set".Equals(tableKind) ? "Collection" : "Entity";
				Payload.Lc("navigationType", entityKind);
				parentIsSingle = StringUtil.Tx(tableInfo.GetExtraInfo("other:ParentIsSingle"), false);
				if (!parentIsSingle)
				{
					Payload.Lc("parentType", "EntitySet");
				}
				else if (entityKind.Equals("Collection"))
				{
					Payload.Lc("parentType", "EntitySet");
				}
				else
				{
					Payload.Lc("parentType", "Singleton");
				}
				// TryBuildParentUrl may address the child directly through its parent's key. When
				// it fails and the parent is not single, the parent entity set is derived from
				// TableHref and the parent ids are recorded so the child can be expanded from the
				// parent.
				usesDirectUrl = hasParentUrl = TryBuildParentUrl(context, Payload, tableInfo, columns, select);
				if (!hasParentUrl && !parentIsSingle)
				{
					string parentHref = tableInfo.GetExtraInfo("other:TableHref");
					if (StringUtil.Nm(UrlBuilder.entityPrefix))
					{
						UrlBuilder.SetEntityPrefix(StringUtil2.d(parentHref, parentHref.LastIndexOf('/') + 1));
					}
					AddParentIds(columns, Payload);
				}
			}
			// Paging options make no sense for a single result, so they are switched off. This
			// covers a non-navigation Entity or Singleton, a navigation under a single parent
			// without a parent URL, and a parent URL that points to an Entity or Singleton.
			if (!hasParentUrl && !isNavigation && (entityKind.Equals("Entity") || entityKind.Equals("Singleton")) || (!hasParentUrl && isNavigation && StringUtil.Tx(tableInfo.GetExtraInfo("other:ParentIsSingle"), false) || hasParentUrl && (entityKind.Equals("Entity") || entityKind.Equals("Singleton"))))
			{
				UseOrderBy = false;
				UseTop = false;
				UseSkip = false;
				UseClientPaging = false;
			}
			UrlBuilder.N(select);
			SetCollectionElements(Payload, columns, isNavigation);
			string entityUrl = UrlBuilder.BuildUrl(base.Url, entitySet, tableInfo.GetExtraInfo("other:TableHref"));
			string countOption = UrlBuilder.GetCountOption();
			// A count-only query needs no rows, so select, ordering, paging and the entity URL are
			// all dropped.
			if (StringUtil.TL(countOption, "CountOnly"))
			{
				IncludeSelect = false;
				UseOrderBy = false;
				UseSkip = false;
				UseTop = false;
				UseClientPaging = false;
				if (!StringUtil.Nm(entityUrl))
				{
					entityUrl = "";
				}
			}
			IResultSet2 pageProvider = (IResultSet2)context.DV("pageprovider");
			RowsRead = 0;
			// The SELECT's LIMIT is only pushed down when top is allowed, the whole query was
			// translated to OData and the table is not a navigation; e.g. LIMIT 50 on a plain
			// entity set gives QueryLimit 50.
			QueryLimit = UseTop && UrlBuilder.IsFullyTranslated() && !isNavigation && select.GetLimit() > -1 ? select.GetLimit() : 0;
			int pageSize = -1;
			// The payload's page size overrides the connection's PageSize, which defaults to 1000;
			// zero or a negative value is rejected with a 500 error.
			int configuredPageSize = StringUtil.Tk(Payload.Dq("pagesize"), Connection.GetIntProperty("PageSize", 1000));
			if (configuredPageSize < 1)
			{
				throw LocalizedMessages.CreateError("500", "The given value {0} for the connection property PageSize is invalid. It must be > 0", new object[1] { configuredPageSize });
			}
			string applyClause = UrlBuilder.BuildApplyClause();
			// Links mode means the entity URL built by UrlBuilder is used as an id URL. It applies
			// only to a plain search with no apply clause, filtering allowed, no preset TableUrl
			// and a non-empty entity URL.
			EnableLinks = StringUtil.Nm(applyClause) && SupportsFilter && !StringUtil.Nm(entityUrl) && StringUtil.Nm(TableUrl) && "search".Equals(Payload.Dq("urltype"));
			// Client-side paging starts at offset 0 and uses the configured page size, unless
			// links mode is on.
			if (UseClientPaging && !EnableLinks)
			{
				pageSize = configuredPageSize;
				CursorOffset = 0;
				if (pageProvider is PagedResultProvider)
				{
					IsPagingStarted = true;
					if (StringUtil.Nm(context.pp("rows@next")))
					{
						if (ReuseCursor)
						{
							((PagedResultProvider)pageProvider).SetUseFirstProvider(true);
						}
						else
						{
							// On the first call without a continuation token, the page size is
							// reduced to the LIMIT when that is smaller; e.g. LIMIT 200 with
							// PageSize 1000 gives pages of 200. The provider is configured and
							// BuildRequest returns without sending a request.
							int rowLimit = UseTop && UrlBuilder.IsFullyTranslated() && !isNavigation && UseLimitOnPage && select.GetLimit() > -1 ? select.GetLimit() : 0;
							if (rowLimit > 0 && rowLimit < pageSize)
							{
								pageSize = rowLimit;
							}
							((PagedResultProvider)pageProvider).SetUseFirstProvider(false);
							((PagedResultProvider)pageProvider).SetPageSize(pageSize);
							((PagedResultProvider)pageProvider).WriteTextLine("foo");
							return;
						}
					}
					else if (!ReuseCursor)
					{
						int[] pageSizeOut = new int[1];
						// A continuation token carries the cursor offset and page size. If the
						// offset is past 0 and the LIMIT equals the page size, e.g. LIMIT 200 with
						// page size 200 at offset 200, the limit was filled by the first page and
						// nothing more is requested.
						CursorOffset = PagedResultProvider.ParsePageToken(context.pp("rows@next"), pageSizeOut);
						pageSize = pageSizeOut[0];
						int requestedLimit = UseTop && UrlBuilder.IsFullyTranslated() && !isNavigation && select.GetLimit() > -1 ? select.GetLimit() : 0;
						if (CursorOffset > 0 && requestedLimit > 0 && requestedLimit == pageSize)
						{
							return;
						}
					}
				}
			}
			else if (pageProvider is PagedResultProvider && ReuseCursor)
			{
				((PagedResultProvider)pageProvider).SetUseFirstProvider(true);
			}
			// Continuation tokens are handled here when the provider is not a PagedResultProvider
			// or the cursor is reused.
			if (!StringUtil.Nm(context.pp("rows@next")) && (!(pageProvider is PagedResultProvider) || ReuseCursor))
			{
				string nextToken = context.pp("rows@next");
				RowsRead = 0;
				if (QueryLimit > 0)
				{
					BindOnInsert = true;
				}
				// A "count|rest" token restores RowsRead from the part before the bar. A
				// "cdataoffset=" token gives the cursor offset; the 12 matches the length of
				// "cdataoffset=". Any other token is a link that SetServerTimeZone turns into a
				// direct URL.
				if (!nextToken.StartsWith("rabbithole=") && !nextToken.StartsWith("cdataoffset=") && nextToken.IndexOf("|") > -1)
				{
					RowsRead = StringUtil.NG(StringUtil2.d(nextToken, 0, nextToken.IndexOf("|")));
					nextToken = StringUtil2.d(nextToken, nextToken.IndexOf("|") + 1);
				}
				if (nextToken.IndexOf("cdataoffset=") > -1)
				{
					CursorOffset = StringUtil.Tk(StringUtil2.d(nextToken, 12), 0);
				}
				else
				{
					SetServerTimeZone(nextToken);
					usesDirectUrl = true;
				}
			}
			// With no offset (-1) the counter starts at 0; with offset 0 it starts at 1.
			offsetCounter = CursorOffset + 1;
			ItemList2<EvdeFen.Sql.ColumnInfo> keyColumns = new ItemList2<EvdeFen.Sql.ColumnInfo>();
			// Key columns are listed in "keynames" and "keytypes" in the same comma-separated
			// order, skipping the EvdeFen.Id property, and collected for AppendKeyColumns.
			if (!UseIdUrl)
			{
				SqlStringBuilder keyNames = new SqlStringBuilder();
				SqlStringBuilder keyTypes = new SqlStringBuilder();
				EvdeFen.Sql.ColumnInfo[] candidates = columns;
				for (int index = 0; index < candidates.Length; index++)
				{
					EvdeFen.Sql.ColumnInfo column = candidates[index];
					string propertyName = ODataRequestBuilder.GetPropertyName(column);
					if (column.GetIsKey() && !propertyName.Equals("EvdeFen.Id"))
					{
						if (keyNames.W() > 0)
						{
							keyNames.OGI(",");
							keyTypes.OGI(",");
						}
						keyNames.OGI(propertyName);
						keyTypes.OGI(ODataRequestBuilder.FormatNumber(column.GetDataType()));
						keyColumns.Add(column);
					}
				}
				Payload.Lc("useidurl", "false");
				Payload.Lc("keynames", keyNames.ToString());
				Payload.Lc("keytypes", keyTypes.ToString());
			}
			bool hasExpand = false;
			// Query options are only built when no direct URL has been set; a direct URL already
			// contains its own options.
			if (StringUtil.Nm(Payload.Dq("directurl")))
			{
				string selectClause = UrlBuilder.K();
				if (QueryLimit > 0 && UseTop)
				{
					// The LIMIT is capped by TopLimit when TopLimit is set; e.g. QueryLimit 500
					// with TopLimit 100 sends top 100. A page size set for client paging then
					// replaces this value.
					Payload.Lc("top", string.Concat(QueryLimit > TopLimit && TopLimit > 0 ? TopLimit : QueryLimit));
					BindOnInsert = true;
				}
				if (pageSize > -1 && UseTop)
				{
					Payload.Lc("top", string.Concat(pageSize));
				}
				// The cursor offset wins over the SELECT's OFFSET; with neither, skip is set to an
				// empty string.
				if (CursorOffset > -1 && UseSkip)
				{
					Payload.Lc("skip", string.Concat(CursorOffset));
				}
				else if (UseSkip)
				{
					Payload.Lc("skip", select.GetOffset() > -1 ? select.GetOffset().ToString() : "");
				}
				selectClause = AppendKeyColumns(selectClause, keyColumns, isNavigation, hasParentUrl);
				// An $apply clause replaces select and filter, and marks the request as having an
				// expand.
				if (!StringUtil.Nm(applyClause))
				{
					IncludeSelect = false;
					SupportsFilter = false;
					hasExpand = true;
				}
				// In links mode the entity URL is requested as an id URL with no filter, and top
				// and skip set for client paging are removed again.
				if (EnableLinks)
				{
					Payload.Lc("urltype", "id");
					Payload.Lc("url", entityUrl);
					SupportsFilter = false;
					if (UseClientPaging)
					{
						Payload.Dh("top");
						Payload.Dh("skip");
						UseClientPaging = false;
					}
				}
				Payload.Lc("select", IncludeSelect ? selectClause : "");
				Payload.Lc("filter", SupportsFilter ? UrlBuilder.GetSelectClause() : "");
				Payload.Lc("apply", applyClause);
				// Ordering is sent when allowed, and always when an $apply clause is present.
				Payload.Lc("orderby", UseOrderBy || !StringUtil.Nm(applyClause) ? UrlBuilder.GetOrderByClause() : "");
				if (countOption.Equals("CountOnly"))
				{
					UseClientPaging = false;
				}
				Payload.Lc("count", countOption);
			}
			// A preset TableHref is used as-is unless a direct URL was chosen; otherwise the table
			// href is derived from GetUrlPrefix or the table's TableHref metadata.
			if (!usesDirectUrl && !StringUtil.Nm(TableHref))
			{
				Payload.Lc("tablehref", TableHref);
				Payload.Lc("url", TableUrl);
				Payload.Lc("urltype", UrlKind);
			}
			else
			{
				string tableHref = StringUtil.Tf(GetUrlPrefix(), tableInfo.GetExtraInfo("other:TableHref"));
				if (isNavigation)
				{
					// Without $apply, a navigation under a non-single parent is read from the
					// parent. The child segment becomes PushNavigationName when an expand is used,
					// and tableHref is cut back at its last '/' to the parent's path.
					if (StringUtil.Nm(Payload.Dq("apply")))
					{
						if (StringUtil.TL(tableInfo.GetExtraInfo("other:TableKind"), "navigation_set"))
						{
							Payload.Lc("kind", "EntitySet");
						}
						else
						{
							Payload.Lc("kind", "Singleton");
						}
						if (!parentIsSingle)
						{
							if (!hasParentUrl)
							{
								hasExpand = !StringUtil.Nm(UrlBuilder.GetExpandClause());
								Payload.Lc("expand", UrlBuilder.GetExpandClause());
								if (!usesDirectUrl || Payload.Dq("url").Contains("$expand="))
								{
									PushNavigationName = StringUtil2.d(tableHref, tableHref.LastIndexOf('/') + 1);
									Payload.Lc("pushonnavigation", PushNavigationName);
								}
							}
							else
							{
								Payload.Lc("parentType", "navigation_set".Equals(tableKind) ? "EntitySet" : "Singleton");
							}
							tableHref = StringUtil2.d(tableHref, 0, tableHref.LastIndexOf('/'));
						}
					}
					else if (!StringUtil.Nm(tableHref))
					{
						// With an $apply clause, the last path segment still becomes the
						// push-navigation name and the href is cut back to the parent.
						PushNavigationName = StringUtil2.d(tableHref, tableHref.LastIndexOf('/') + 1);
						tableHref = StringUtil2.d(tableHref, 0, tableHref.LastIndexOf("/"));
					}
				}
				else
				{
					Payload.Lc("kind", tableKind);
					if (supportsExpand)
					{
						hasExpand = !StringUtil.Nm(UrlBuilder.GetExpandClause());
						Payload.Lc("expand", UrlBuilder.GetExpandClause());
					}
					else
					{
						hasExpand = false;
					}
				}
				// With no href from either source, the base URL followed by the table name is
				// used.
				if (StringUtil.Nm(tableHref))
				{
					tableHref = base.Url + StringUtil.Nw(tableName);
				}
				// A search is turned into an "entityhref" request against the table href, unless a
				// parent URL already set the target.
				if (!hasParentUrl)
				{
					if (Payload.Dq("urltype").Equals("search"))
					{
						Payload.Lc("url", tableHref);
						Payload.Lc("urltype", "entityhref");
						Payload.Lc("tablename", tableName);
					}
					Payload.Lc("tablehref", tableHref);
				}
			}
			RegisterDateColumns(tableInfo);
			if (UrlBuilder.HasEntityKey())
			{
				Payload.Lc("nestedExpandNavigationName", UrlBuilder.entityKeyName);
			}
			if (!StringUtil.Nm(ParentType))
			{
				Payload.Lc("parenttype", ParentType);
			}
			SetODataVersionHeader(Payload);
			SetFormatHeader(Payload, tableInfo);
			AddReflectedValues(columns, "other:reflectvalue", select.GetCriteria(), ParentKeyMap);
			columnMap = BuildColumnMap(columns, isNavigation, hasExpand);
			Payload.Lc("useidurl", UseIdUrl.ToString() + "");
			// OnAfterRequest is the last hook before the request runs. During context.ML rows come
			// back through ProcessEntry, and the row still held back is finished afterwards with
			// the last-row flag.
			OnAfterRequest();
			context.ML(new ODataFunctionCall(), Payload, this);
			ProcessRow(previousRow, true);
			if (keepPaging)
			{
				// A relative keep-paging link is resolved against the base URL. The "cdataoffset"
				// marker becomes "pageSize|cdataoffset=next offset"; e.g. page size 1000 at offset
				// 0 gives "1000|cdataoffset=1000".
				if (!StringUtil.Nm(nextPageUrl) && !nextPageUrl.StartsWith("http"))
				{
					if (nextPageUrl.StartsWith("rabbithole="))
					{
						nextPageUrl = ResolveRabbitHoleUrl(base.Url, nextPageUrl);
					}
					else if (nextPageUrl.Equals("cdataoffset"))
					{
						nextPageUrl = pageSize + "|cdataoffset=" + (CursorOffset + pageSize);
					}
					else
					{
						nextPageUrl = CombineUrl(base.Url, nextPageUrl);
					}
				}
				// A PagedResultProvider first follows any pending rabbithole chain and then gets
				// the next "cdataoffset=" token; other providers get the next-page URL.
				if (NeedsMorePages(configuredPageSize))
				{
					if (pageProvider is PagedResultProvider)
					{
						if (!ReuseCursor && !StringUtil.Nm(nextPageUrl) && nextPageUrl.StartsWith("rabbithole="))
						{
							FollowRabbitHole();
						}
						PagedResultProvider pagedProvider = (PagedResultProvider)pageProvider;
						pagedProvider.WriteTextLine("cdataoffset=" + offsetCounter++);
					}
					else
					{
						((PageReaderBase)pageProvider).OaL(nextPageUrl);
					}
				}
			}
			else if (NeedsMorePages(configuredPageSize) && !StringUtil.Nm(nextPageToken) && IsPagingStarted)
			{
				if (pageProvider is PagedResultProvider)
				{
					if (!ReuseCursor && !StringUtil.Nm(nextPageUrl) && nextPageUrl.StartsWith("rabbithole="))
					{
						FollowRabbitHole();
					}
					((PagedResultProvider)pageProvider).WriteTextLine(nextPageToken);
				}
				else
				{
					((PageReaderBase)pageProvider).OaL(nextPageToken);
				}
			}
			PageWriter pageWriter = (PageWriter)context.DV("pageprovider");
			// Every collected page URL is offered to WritePageEntry, which only writes it while
			// the limit is not yet reached.
			for (int pageIndex = 0; pageIndex < PageUrls.Ux(); pageIndex++)
			{
				WritePageEntry(RowsRead, QueryLimit, Session, PageUrls.VI(pageIndex), !IsPagingStarted, pageWriter);
			}
		}

		/// <summary>
		/// More pages are needed when a full page was read, when a push-navigation name is set, or
		/// in keep-paging mode; e.g. 1000 rows with page size 1000 gives true, 999 rows with
		/// neither of the other two gives false.
		/// </summary>
		public virtual bool NeedsMorePages(int pageSize)
		{
			return RowsRead >= pageSize || !StringUtil.Nm(PushNavigationName) || keepPaging;
		}

		public virtual string GetUrlPrefix()
		{
			return null;
		}

		protected internal virtual void OnBeforeSetup(ColumnSet columns, DataRow2 row)
		{
		}

		public virtual void OnAfterRequest()
		{
		}

		protected internal virtual bool GetDateFormat()
		{
			return Connection.GetBoolProperty("UseClientSidePaging", false);
		}

		/// <summary>
		/// Adds each key column missing from an explicit select list so that keys come back with
		/// every row. A plain entity set adds all keys. A navigation without a parent URL adds only
		/// navigation keys, and a parent URL adds only non-navigation keys. A select list holding
		/// '*' is returned unchanged; e.g. "Name" with key ID becomes "Name,ID".
		/// </summary>
		protected internal virtual string AppendKeyColumns(string selectClause, ItemList2<EvdeFen.Sql.ColumnInfo> keyColumns, bool isNavigation, bool hasParentUrl)
		{
			if (!StringUtil.Nm(selectClause) && selectClause.IndexOf('*') == -1)
			{
				using (ItemEnumerator<EvdeFen.Sql.ColumnInfo> enumerator = keyColumns.A())
				{
					while (enumerator.MoveNext())
					{
						EvdeFen.Sql.ColumnInfo column = enumerator.get_Current();
						string propertyName = ODataRequestBuilder.GetPropertyName(column);
						if (selectClause.IndexOf(propertyName) == -1 && (!isNavigation || (isNavigation && !hasParentUrl && ODataRequestBuilder.IsNavigationColumn(column)) || (hasParentUrl && !ODataRequestBuilder.IsNavigationColumn(column))))
						{
							selectClause = selectClause + "," + propertyName;
						}
					}
				}
			}
			return selectClause;
		}

		/// <summary>
		/// Requests the links of a rabbithole chain one after another in this session until the
		/// chain is empty, a link is not chained, or a link contains $expand. After each request,
		/// the pending chain continues when the rows just read set no next link.
		/// </summary>
		private void FollowRabbitHole()
		{
			while (true)
			{
				if (StringUtil.Nm(nextPageUrl))
				{
					break;
				}
				// The last link of a chain clears the pending chain but is still requested.
				bool chained = !StringUtil.Nm(RabbitHoleLink) || nextPageUrl.StartsWith("rabbithole=");
				string url = SetServerTimeZone(nextPageUrl);
				nextPageUrl = "";
				if (!chained || url.Contains("$expand"))
				{
					break;
				}
				Session.ML(new ODataFunctionCall(), Payload, this);
				if (StringUtil.Nm(nextPageUrl))
				{
					nextPageUrl = RabbitHoleLink;
				}
			}
		}

		/// <summary>
		/// A "rabbithole=" token holds '|'-separated links. The first link, after the 11-character
		/// prefix, becomes the URL to request, and the rest stays in RabbitHoleLink with the prefix
		/// put back. A token without '|' clears the pending chain.
		/// </summary>
		protected internal virtual string SetServerTimeZone(string url)
		{
			url = ResolveUrl(url);
			if (url.StartsWith("rabbithole="))
			{
				if (url.IndexOf("|") > -1)
				{
					url = StringUtil2.d(url, 11);
					RabbitHoleLink = "rabbithole=" + StringUtil2.d(url, url.IndexOf('|') + 1);
					url = StringUtil2.d(url, 0, url.IndexOf('|'));
				}
				else
				{
					url = StringUtil2.d(url, 11);
					RabbitHoleLink = "";
				}
			}
			else if (RabbitHoleLink.Equals("rabbithole=" + url))
			{
				// The last chained link, already resolved to a plain URL, is requested now.
				RabbitHoleLink = "";
			}
			// A URL without $expand returns the child rows directly, so the push-navigation
			// settings are removed through Payload.Dh when AllowPushNavigation is true.
			if (!url.Contains("$expand=") && AllowPushNavigation)
			{
				Payload.Dh("pushonnavigation");
				Payload.Dh("parentType");
				Payload.Dh("navigationType");
				PushNavigationName = "";
			}
			// The resolved URL is used as both "url" and "directurl", which makes BuildRequest
			// skip building query options.
			Payload.Lc("url", url);
			Payload.Lc("directurl", url);
			Payload.Lc("urltype", "direct");
			return url;
		}

		public virtual string ResolveUrl(string url)
		{
			return url;
		}

		/// <summary>
		/// Runs the table as a stored procedure. Each column flagged other:reflectvalue whose value
		/// is found in the WHERE clause becomes a name='value' argument with single quotes doubled;
		/// e.g. Code=it's gives "EXECUTE proc Code='it''s'". Each result row is passed to
		/// Session.hz as the input values followed by the result columns, then Session.pY is
		/// called.
		/// </summary>
		private void ExecuteAsProcedure(EvdeFen.Sql.SqlQueryStatement select, string procedureName, EvdeFen.Sql.ColumnInfo[] columns)
		{
			ItemList2<string> inputNames = new ItemList2<string>();
			ItemList2<string> inputValues = new ItemList2<string>();
			EvdeFen.Sql.ColumnInfo[] array = columns;
			foreach (EvdeFen.Sql.ColumnInfo column in array)
			{
				if (StringUtil.Tx(column.GetExtraInfo("other:reflectvalue"), false))
				{
					string value = FindInputValue(select.GetCriteria(), column.GetColumnName());
					if (value != null)
					{
						inputNames.Add(column.GetColumnName());
						inputValues.Add(value);
					}
				}
			}
			SqlStringBuilder arguments = new SqlStringBuilder();
			for (int index = 0; index < inputNames.Ux(); index++)
			{
				if (index > 0)
				{
					arguments.OGI(",");
				}
				arguments.OGI(inputNames.VI(index)).OGI("='").OGI(inputValues.VI(index).Replace("'", "''"))
					.OGI("'");
			}
			EvdeFen.Sql.SqlParser parser = EvdeFen.Sql.SqlParser.Parse("EXECUTE " + procedureName + " " + arguments);
			try
			{
				EvdeFen.Sql.IResultSet results = Connection.GetDataAccess().ExecuteQuery(new TempTableLoader(Connection, new EvdeFen.Sql.SQLQuery(parser, 1)), new EvdeFen.Sql.QueryParameterCollection(), 0);
				while (results.Next())
				{
					for (int index = 0; index < inputNames.Ux(); index++)
					{
						Session.hz(inputNames.VI(index), inputValues.VI(index));
					}
					EvdeFen.Sql.ColumnInfo[] resultColumns = results.GetMetadata();
					foreach (EvdeFen.Sql.ColumnInfo resultColumn in resultColumns)
					{
						object value = results.GetValue(resultColumn.GetOrdinal());
						Session.hz(resultColumn.GetColumnName(), (value == null) ? null : (value + ""));
					}
					Session.pY();
				}
			}
			catch (System.Exception ex)
			{
				// Any failure while executing or reading results is rethrown as
				// HttpRequestException with the original message and inner exception.
				throw new HttpRequestException(ex.Message, ex);
			}
		}

		/// <summary>
		/// Collects a comma-separated list of collection columns into "collections", using the
		/// internal column name when one is set and leaving out key columns on navigation tables.
		/// Columns whose names contain '[' or ']' are also passed to "renamepath" and, in lower
		/// case, to "rename".
		/// </summary>
		private static void SetCollectionElements(DataRow2 row, EvdeFen.Sql.ColumnInfo[] columns, bool isNavigation)
		{
			SqlStringBuilder collections = new SqlStringBuilder();
			row.Dc("elementmap:path");
			EvdeFen.Sql.ColumnInfo[] array = columns;
			foreach (EvdeFen.Sql.ColumnInfo column in array)
			{
				if (!isNavigation || !column.GetIsKey())
				{
					if (StringUtil.Tx(column.GetExtraInfo("other:iscollection"), false))
					{
						string name = column.GetColumnName();
						if (!StringUtil.Nm(column.GetExtraInfo("other:internalcolumnname")))
						{
							name = StringUtil.Ty(column.GetExtraInfo("other:internalcolumnname"), ".", "_");
						}
						collections.OGI(((collections.W() <= 0) ? "" : ",") + name);
					}
				}
				if (column.GetColumnName().IndexOf('[') > -1 || column.GetColumnName().IndexOf(']') > -1)
				{
					row.Le("renamepath", column.GetColumnName());
					row.Le("rename", column.GetColumnName().ToLower());
				}
			}
			row.Lc("collections", collections.ToString());
		}

		/// <summary>
		/// Tries to address a navigation table through its parent when no expand is required and no
		/// entity key is set. UseIdUrl is false while BuildFilterCondition runs. A non-empty result
		/// becomes url and tablehref, the parent key values go into ParentKeyMap, and HasParentLink
		/// is set.
		/// </summary>
		private bool TryBuildParentUrl(IStreamContext context, DataRow2 row, EvdeFen.Sql.TableInfo tableInfo, EvdeFen.Sql.ColumnInfo[] columns, EvdeFen.Sql.SqlQueryStatement select)
		{
			string tableHref = tableInfo.GetExtraInfo("other:TableHref");
			string entitySet = StringUtil2.d(tableHref, tableHref.LastIndexOf('/') + 1);
			if (!ODataRequestBuilder.RequiresExpand(columns, Connection, select, StringUtil.Tx(tableInfo.GetExtraInfo("other:ParentIsSingle"), false)) && !UrlBuilder.HasEntityKey())
			{
				bool useIdUrl = UseIdUrl;
				UseIdUrl = false;
				string parentUrl = BuildFilterCondition(select.GetCriteria(), tableInfo, GetODataVersionNumber());
				if (!StringUtil.Nm(parentUrl))
				{
					AddParentKeyValues(columns, ParentKeyMap, select.GetCriteria());
					UseIdUrl = useIdUrl;
					Payload.Lc("url", parentUrl);
					Payload.Lc("tablehref", parentUrl);
					Payload.Lc("entityset", entitySet);
					Payload.Lc("urltype", "search");
					HasParentLink = true;
					return true;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Records "parentid:" plus the internal column name for every navigation column, with the
		/// column's SQL name as the value.
		/// </summary>
		private static void AddParentIds(EvdeFen.Sql.ColumnInfo[] columns, DataRow2 row)
		{
			EvdeFen.Sql.ColumnInfo[] array = columns;
			foreach (EvdeFen.Sql.ColumnInfo column in array)
			{
				if (ODataRequestBuilder.IsNavigationColumn(column))
				{
					row.Lc("parentid:" + column.GetExtraInfo("other:internalcolumnname"), column.GetColumnName());
				}
			}
		}

		/// <summary>
		/// Stores the WHERE value of each key column that is also a navigation column, so finished
		/// rows can carry the parent keys.
		/// </summary>
		private static void AddParentKeyValues(EvdeFen.Sql.ColumnInfo[] columns, KeyValueMap<string, string> keyMap, EvdeFen.Sql.SqlConditionNode criteria)
		{
			EvdeFen.Sql.ColumnInfo[] array = columns;
			foreach (EvdeFen.Sql.ColumnInfo column in array)
			{
				if (column.GetIsKey() && ODataRequestBuilder.IsNavigationColumn(column))
				{
					string value = HashUtil.Z((EvdeFen.Sql.SqlExpression)criteria, column.GetColumnName());
					if (!StringUtil.Nm(value))
					{
						keyMap.N(column.GetColumnName(), value);
					}
				}
			}
		}

		/// <summary>
		/// Stores the WHERE value of each column whose extraInfoKey flag is true; nothing happens
		/// when there is no WHERE clause.
		/// </summary>
		protected internal virtual void AddReflectedValues(EvdeFen.Sql.ColumnInfo[] columns, string extraInfoKey, EvdeFen.Sql.SqlConditionNode criteria, KeyValueMap<string, string> values)
		{
			EvdeFen.Sql.ColumnInfo[] array = columns;
			foreach (EvdeFen.Sql.ColumnInfo column in array)
			{
				if (!StringUtil.Nm(column.GetExtraInfo(extraInfoKey)) && StringUtil.Tx(column.GetExtraInfo(extraInfoKey), false) && criteria != null)
				{
					string value = HashUtil.Z((EvdeFen.Sql.SqlExpression)criteria, column.GetColumnName());
					if (!StringUtil.Nm(value))
					{
						values.N(column.GetColumnName(), value);
					}
				}
			}
		}

		/// <summary>
		/// Date-time columns are listed only when a server time zone is set and its base UTC offset
		/// is non-zero; names are stored in lower case for FinishRecord.
		/// </summary>
		protected internal virtual void RegisterDateColumns(EvdeFen.Sql.TableInfo table)
		{
			if (!StringUtil.Nm(base.ServerTimeZone) && HasTimeZoneOffset())
			{
				ColumnSet tableColumns = HashUtil.Q(Session, table.GetCatalogName(), table.GetSchemaName(), table.GetTableName());
				for (int index = 0; index < tableColumns.t(); index++)
				{
					EvdeFen.Sql.ColumnInfo column = tableColumns.S(index);
					if (column.GetDataType() == 6 && "Edm.DateTime".Equals(column.GetExtraInfo("other:internaldatatype")))
					{
						DateColumns.Add(column.GetColumnName().ToLower());
					}
				}
			}
		}

		private bool HasTimeZoneOffset()
		{
			bool hasOffset = true;
			if (DateTimeParts.SD(base.ServerTimeZone).BaseUtcOffset == System.TimeSpan.Zero)
			{
				hasOffset = false;
			}
			return hasOffset;
		}

		/// <summary>
		/// OnBeforeSetup runs for the new row before the previous row is finished, so each row is
		/// finished one call late.
		/// </summary>
		public virtual void ProcessEntry(DataRow2 row)
		{
			OnBeforeSetup(UrlBuilder.entityTable, row);
			ProcessRow(previousRow, false);
			previousRow = row;
		}

		/// <summary>
		/// Finishes one row and updates the paging state. A null row only flushes a pending
		/// rabbithole chain when it is the last call.
		/// </summary>
		private void ProcessRow(DataRow2 row, bool isLast)
		{
			if (row == null)
			{
				if (isLast)
				{
					FlushRabbitHole();
				}
				return;
			}
			// On the first row, "odata:count" is copied to "count" when only the former is
			// present, before the query's columns are passed to HashUtil.ef.
			if (isFirstRow && QueryParser != null && row.px())
			{
				ArgumentList arguments = (ArgumentList)row.pk();
				if (arguments.ContainsKey("odata:count") && !arguments.ContainsKey("count"))
				{
					arguments.S("count", arguments.B("odata:count"));
				}
				HashUtil.ef(row, QueryParser.GetStatement().GetColumns());
			}
			// A first row carrying "meta:keeppaging" only supplies the next link and is neither
			// counted nor finished. Under client paging it is replaced by the "cdataoffset"
			// marker; otherwise the link joins PageUrls.
			if (isFirstRow && !StringUtil.Nm(row.Dq("meta:keeppaging")))
			{
				keepPaging = true;
				nextPageUrl = row.Dq("meta:keeppaging");
				if (UseClientPaging)
				{
					nextPageUrl = "cdataoffset";
					return;
				}
				PageUrls.Add(nextPageUrl);
				return;
			}
			RowsRead++;
			nextPageToken = nextPageUrl;
			// The next link is worked out while none is known or a chain is pending. Order: the
			// custom next-link builder, then "meta:nextpage", then the pending chain. A new page
			// link and a pending chain merge into one rabbithole token, the new link first.
			if ((StringUtil.Nm(nextPageUrl) || !StringUtil.Nm(RabbitHoleLink)) && row.px())
			{
				if (UseCustomNextLink)
				{
					nextPageUrl = ODataRequestBuilder.BuildNextLink(row, Payload);
				}
				else if (row.pk().ContainsKey("meta:nextpage"))
				{
					string nextPage = row.Dq("meta:nextpage");
					if (!StringUtil.Nm(RabbitHoleLink) && !StringUtil.Nm(nextPage))
					{
						string prefix = "rabbithole=";
						nextPageUrl = prefix + (nextPage.StartsWith("rabbithole=") ? StringUtil2.d(nextPage, 11) : nextPage) + "|" + StringUtil2.d(RabbitHoleLink, 11);
					}
					else if (!StringUtil.Nm(nextPage))
					{
						nextPageUrl = nextPage;
					}
					else if (!StringUtil.Nm(RabbitHoleLink))
					{
						nextPageUrl = RabbitHoleLink;
					}
				}
				else if (!StringUtil.Nm(RabbitHoleLink))
				{
					nextPageUrl = RabbitHoleLink;
				}
				// Links without an http prefix are resolved against the base URL; for a chain,
				// each of its links is resolved.
				if (!StringUtil.Nm(nextPageUrl) && !nextPageUrl.StartsWith("http"))
				{
					if (nextPageUrl.StartsWith("rabbithole="))
					{
						nextPageUrl = ResolveRabbitHoleUrl(base.Url, nextPageUrl);
					}
					else
					{
						nextPageUrl = CombineUrl(base.Url, nextPageUrl);
					}
				}
				nextPageToken = nextPageUrl;
			}
			// Under client paging the token written with the row is an offset counter instead of a
			// link.
			if (UseClientPaging)
			{
				nextPageToken = "cdataoffset=" + offsetCounter++;
			}
			// Consecutive repeats of the same link are added to PageUrls only once.
			if (!StringUtil.Nm(nextPageUrl) && !nextPageUrl.Equals(lastPageUrl))
			{
				PageUrls.Add(nextPageUrl);
			}
			lastPageUrl = nextPageUrl;
			// The row is flagged as an end row when it is the first or the last; isFirstRow is
			// cleared afterwards, so only one row is ever treated as first.
			FinishRecord(row, isFirstRow | isLast, columnMap, PushNavigationName, nextPageToken, RowsRead, !IsPagingStarted, QueryLimit, ParentKeyMap, DateColumns);
			isFirstRow = false;
		}

		/// <summary>
		/// When rows end with a chain still pending, its resolved form is added to PageUrls as the
		/// next link.
		/// </summary>
		private void FlushRabbitHole()
		{
			if (!StringUtil.Nm(RabbitHoleLink) && RabbitHoleLink.StartsWith("rabbithole="))
			{
				nextPageUrl = ResolveRabbitHoleUrl(base.Url, RabbitHoleLink);
				if (!StringUtil.Nm(nextPageUrl) && !nextPageUrl.Equals(lastPageUrl))
				{
					PageUrls.Add(nextPageUrl);
				}
				lastPageUrl = nextPageUrl;
			}
		}

		/// <summary>
		/// Splits the token at '|', drops the 11-character "rabbithole=" prefix from the first
		/// part, resolves every part with CombineUrl and joins them again behind the prefix. The
		/// result is checked for a '|' to decide whether the leading 11 characters are replaced
		/// with an empty string.
		/// </summary>
		private string ResolveRabbitHoleUrl(string baseUrl, string link)
		{
			string[] parts = StringUtil.TP(link, true, '|');
			parts[0] = parts[0].Substring(11);
			SqlStringBuilder result = new SqlStringBuilder();
			string[] array = parts;
			foreach (string part in array)
			{
				result.OGI((result.W() > 0) ? "|" : "rabbithole=").OGI(CombineUrl(baseUrl, part));
			}
			if (result.y("|") == -1)
			{
				result.i(0, 11, "");
			}
			return result.ToString();
		}

		private static string CombineUrl(string baseUrl, string path)
		{
			if (path.ToLower().StartsWith("http") || baseUrl == null)
			{
				return path;
			}
			if (path.IndexOf('/') == 0)
			{
				path = StringUtil2.d(path, 1);
			}
			string lastSegment = StringUtil2.d(baseUrl, baseUrl.LastIndexOf("/") + 1);
			if (path.StartsWith(lastSegment))
			{
				baseUrl = StringUtil2.d(baseUrl, 0, baseUrl.LastIndexOf('/') + 1);
			}
			string combined = (baseUrl.EndsWith("/") ? baseUrl : (baseUrl + "/")) + path;
			string hostAndPath = baseUrl.StartsWith("https") ? StringUtil2.d(baseUrl, 8) : StringUtil2.d(baseUrl, 7);
			if (hostAndPath.IndexOf('/') > -1 && hostAndPath.IndexOf('/') < hostAndPath.Length - 1)
			{
				hostAndPath = StringUtil2.d(hostAndPath, hostAndPath.IndexOf('/') + 1);
				if (path.StartsWith(hostAndPath))
				{
					combined = (baseUrl.EndsWith("/") ? baseUrl : (baseUrl + "/")) + StringUtil2.d(path, hostAndPath.Length);
				}
			}
			return combined;
		}

		/// <summary>
		/// Searches the WHERE tree for the value compared with columnName, looking through AND
		/// branches left first. OR is rejected, as is any operator other than '=' on that column.
		/// The value side may be on either side, with the right side checked first. Null means no
		/// value was found.
		/// </summary>
		private static string FindInputValue(EvdeFen.Sql.SqlExpression expression, string columnName)
		{
			if (expression == null)
			{
				return null;
			}
			string value = null;
			if (expression is EvdeFen.Sql.SqlCondition)
			{
				EvdeFen.Sql.SqlCondition condition = (EvdeFen.Sql.SqlCondition)expression;
				if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.And)
				{
					value = FindInputValue(condition.GetLeft(), columnName);
					if (value == null)
					{
						value = FindInputValue(condition.GetRight(), columnName);
					}
				}
				else if (condition.GetLogicOp() == EvdeFen.Sql.SqlLogicalOperator.Or)
				{
					throw LocalizedMessages.CreateError("", "The 'OR' logical operator is not allowed in queries from stored procedures listed as views.", new object[0]);
				}
			}
			else if (expression is EvdeFen.Sql.SqlCriteria)
			{
				EvdeFen.Sql.SqlCriteria criteria = (EvdeFen.Sql.SqlCriteria)expression;
				if ((criteria.GetLeft() is EvdeFen.Sql.SqlGeneralColumn && StringUtil.TL(((EvdeFen.Sql.SqlGeneralColumn)criteria.GetLeft()).GetColumnName(), columnName)) || (criteria.GetRight() is EvdeFen.Sql.SqlGeneralColumn && StringUtil.TL(((EvdeFen.Sql.SqlGeneralColumn)criteria.GetRight()).GetColumnName(), columnName)))
				{
					EvdeFen.Sql.ComparisonType comparison = criteria.GetOperator();
					if (comparison != EvdeFen.Sql.ComparisonType.EQUAL)
					{
						throw LocalizedMessages.CreateError("", "The '{0}' operator is not supported. Only the '=' operator is supported for the view columns which are inputs of a stored procedure.", new object[1] { criteria.GetOperatorAsString() });
					}
					if (criteria.GetRight() is EvdeFen.Sql.SqlValueExpression)
					{
						value = criteria.GetRight().Evaluate().GetValueAsString(null);
					}
					else if (criteria.GetLeft() is EvdeFen.Sql.SqlValueExpression)
					{
						value = criteria.GetLeft().Evaluate().GetValueAsString(null);
					}
				}
			}
			return value;
		}

		/// <summary>
		/// Writes "rowsRead|url" only while the limit is not reached or no limit is set, the URL
		/// passes the StringUtil.Nm check and writing is enabled; e.g. limit 50 writes at 49 rows
		/// but not at 50.
		/// </summary>
		protected internal static void WritePageEntry(int rowsRead, int limit, IStreamContext context, string url, bool enabled, PageWriter writer)
		{
			if ((rowsRead <= limit || limit <= 0) && ((rowsRead < limit || limit <= 0) && !StringUtil.Nm(url) && enabled))
			{
				writer.OaL(rowsRead + "|" + url);
			}
		}

		/// <summary>
		/// Either the ExpandAsterisk connection property or the ExpandAsteriskColumn option forces
		/// "ExpandAll"; otherwise the builder's own select mode is kept.
		/// </summary>
		private string ResolveSelectMode(ODataConnection2 connection)
		{
			string selectMode = UrlBuilder.GetSelectMode();
			if (StringUtil.Tx(connection.GetConnectionProperty("ExpandAsterisk"), false) || connection.GetBoolOption(EvdeFen.Sql.DbOptions.ExpandAsteriskColumn, false))
			{
				selectMode = "ExpandAll";
			}
			return selectMode;
		}
	}
}
