using System;

using EvdeFen.Sql;

namespace SqlFunctions {

	internal abstract class CachedQueryBase:SqlStatementExecutor
	{
		/// <summary>
		/// Zero means no mode has been chosen yet; PrepareQuery turns 0 into 1 or 2, and only 2
		/// opens the replicate-and-rewrite path in ExecuteCore. A nonzero value preset through
		/// SetCacheMode is kept as is.
		/// </summary>
		protected internal int CacheMode;
		/// <summary>
		/// Walks a parsed statement and latches matched once any visited table's schema passes
		/// StringUtil2.ch against the given name. Nothing resets the flag, so each statement needs
		/// a fresh instance.
		/// </summary>
		internal sealed class SchemaUsageDetector:EvdeFen.Sql.SqlModifier
		{
			private bool matched;
			private string schemaName;
			public SchemaUsageDetector(string schema)
			{
				schemaName = schema;
				matched=false;
			}
			public bool IsSchemaMatched()
			{
				return matched;
			}
			protected override SqlTable Visit(SqlTable table)
			{
				if(StringUtil2.ch(table.GetSchema(), schemaName))
				{
					matched=true;
				}
				return base.Visit(table);
			}
		}
		/// <summary>
		/// Subclasses supply the ordinary fetch; ExecuteCore falls back to it when no special route
		/// applies, and also for a union select with no table.
		/// </summary>
		protected internal abstract IResultSet FetchResultSet();
		public void SetCacheMode(int mode)
		{
			CacheMode=mode;
		}
		protected internal override void BeforeParse()
		{
			// The connection is checked here only when the bit with value 2 is set in the fetch
			// size; otherwise a null or closed connection is not caught at this step.
			if ((this.GetFetchSize()&2)>0)
			{
				if (Connection==null)
				{
					throw DialectErrors.f(240);
				}
				if (!Connection.IsOpen())
				{
					throw DialectErrors.f(201);
				}
			}
		}
		protected internal override void BeforePrepare()
		{
			// Qualifier verification is skipped whenever the connection reports passthrough as
			// enabled.
			if (!Connection.IsPassthroughEnabled())
			{
				VerifyQualifiers();
			}
		}
		protected internal override void PrepareQuery()
		{
			// Example: with CacheMode 0, no GETDELETED statement and the autocache option true,
			// the mode becomes 2; if either condition fails it becomes 1.
			if (CacheMode==0)
			{
				if (this.Parser.GetGetDeleted()==null && Host.GetBoolOption("autocache", false))
				{
					CacheMode=2;
				}
				else
				{
					CacheMode=1;
				}
			}
			// The column filter rewrite needs a select that has a column list, so other statements
			// skip it.
			if(this.Parser.GetSelect() != null && this.Parser.GetSelect().GetColumns() != null)
			{
				new ColumnFilterModifier().Modify(this.Parser);
			}
			if (!Settings.qx())
			{
				base.PrepareQuery();
			}
		}
		protected internal override IResultSet ExecuteCore()
		{
			// ApplyRewrites sets ExecutionMode to 2 when the criteria evaluate to false or the
			// limit is 0; FlagHelpers.HasOption2 on that mode decides whether this schema-only
			// branch is taken.
			bool schemaOnly=FlagHelpers.HasOption2(ExecutionMode);
			if (schemaOnly)
			{
				// HasFunctionValueTable follows nested queries, but only a function named ExecSp
				// is answered here; any other function, or a host with SupportSchemaOnlyQuery,
				// falls through to the checks after this block.
				if (HasFunctionValueTable(this.Parser.GetSelect()))
				{
					if (this.Parser.GetSelect() != null && this.Parser.GetSelect().GetTable() != null && StringUtil2.ch("ExecSp", this.Parser.GetSelect().GetTable().GetName())) 
					{
						return ExecuteStoredProcedure();
					}
				}
				else if (!Host.GetBoolOptionFor(DbOptions.SupportSchemaOnlyQuery, false))
				{
					// A select with an empty table name is accepted only if every column is
					// constant; its answer has no columns and no rows, and expressions are left to
					// the wrapper's formula context with SourceResolvesFunctions set to Disable.
					if(this.Parser.GetSelect()!=null && this.Parser.GetSelect().GetTableName().Equals(""))
					{
						foreach(SqlColumn column in this.Parser.GetSelect().GetColumns()) {
							if (! EvdeFen.Sql.SqlUtilities.IsConstantColumn(column) ) {
								throw ErrorFactory2.d("Core", ErrorFactory2.b("The table name is not specified.", new object[]{}), new object[]{});
							}
						}
						IResultSet emptyResult = new ResultSetBuilder(Host, null).ApplyProjection(new ColumnInfo[]{}, new TypedList<ObjectList>()).GetResultSet();
						ProviderFormulaContext context = new ProviderFormulaContext(Host, null, new ColumnInfo[]{});
						context.SetOption(DbOptions.SourceResolvesFunctions, "Disable");

						WrapperResultSet wrapper=new WrapperResultSet(Host, this.Parser.GetStatement(), emptyResult);
						wrapper.SetMetadataSource(new AliasColumnResolver(emptyResult.GetMetadata()));
						wrapper.SetFormulaContext(context);
						wrapper.SetUseAliases(false);
						wrapper.Prepare();
						return wrapper;
					}
					else
					{
						// Each statement column is resolved into the meta builder in order, and
						// execution stops at the first error the builder records; join queries
						// switch on the builder's nullable override.
						SqlParser parser=this.Parser;
						ColumnMetaBuilder metaBuilder=new ColumnMetaBuilder(Host.GetBoolOptionFor(DbOptions.FlexibleSchema, false));
						metaBuilder.SetNullableOverride(parser.GetStatement().IsJoinQuery());
						metaBuilder.SetDataSource(Host.GetConnectionProperty("PseudoColumns"));
						SqlCollection<SqlColumn> columns=parser.GetStatement().GetColumns();
						ColumnResolver2 resolver=new ColumnResolver2(Host, parser.GetStatement());
						for(int i=0;i<columns.Size();i++)
						{
							resolver.ResolveColumn(columns.Get(i), metaBuilder);
							if(metaBuilder.GetError()!=null)
							{
								throw metaBuilder.GetError();
							}
						}
						// Without a resolved Table, the collected metadata becomes an empty result
						// built on the Connection; with one, the parser, metadata and Table build
						// the row set.
						if(Table==null)
						{
							return new ResultSetBuilder(Connection, null).ApplyProjection(metaBuilder.GetResults().ToArray(), new TypedList<ObjectList>()).GetResultSet();
						}
						else
						{
							return new ResultSetBuilder(Host, null).CreateRowSetFromParser(this.Parser, metaBuilder.GetResults(), null, Table);
						}
					}
				}
			}
			// Only the top-level select's table is tested here. The statement created by the
			// routing data access is kept in Statement.
			if (!Settings.qx() && IsFunctionValueSelect(this.Parser))
			{
				IDataAccess da=new QueryRouterDataAccess(Connection, Host.GetWriteAccess());
				Statement=da.CreateStatement(new SQLQuery(this.Parser, GetCommandTimeout(), null, null));
				return da.ExecuteQuery(Statement, Parameters, GetExecutionMode());
			}
			else if (HasCachedMetadata)
			{
				// GetCommentText yields the parser with any asterisk expanded, so the
				// cached-metadata result is built from TableCache rows and then ordered by that
				// statement.
				SqlParser sp=this.GetCommentText();
				QueryResultSet qs=new QueryResultSet(Host, sp.GetStatement(), new ItemList<DataRow2>());
				qs.Initialize(this.TableCache);
				return new ResultSetBuilder(Host, qs).ApplyOrder(new FormulaBuilder2(), sp.GetStatement(), true).GetResultSet();
			}
			else
			{
				// The schema name falls back to "UserViews" when StringUtil2.ge holds for the
				// property; a statement touching that schema never takes the auto-cache path
				// below.
				string userViewsSchema=Connection.GetConnectionProperty("UserViewsSchemaName");
				if (StringUtil2.ge(userViewsSchema))
				{
					userViewsSchema="UserViews";
				}
				CachedQueryBase.SchemaUsageDetector userViewsDetector=new CachedQueryBase.SchemaUsageDetector(userViewsSchema);
				userViewsDetector.Modify(this.Parser);
				// A select without a table, or whose table name SqlUtilities.IsNoTable accepts,
				// runs as a constant query unless it is a union, which goes to FetchResultSet.
				if (!Settings.qx() && !Host.GetBoolOptionFor(DbOptions.SupportNoTableQuery, false) && this.Parser.GetSelect()!=null)
				{
					if(this.Parser.GetSelect().GetTable() == null || SqlUtilities.IsNoTable(this.Parser.GetSelect().GetTable().GetName()))
					{
						if(! (this.Parser.GetStatement() is SqlSelectUnionStatement) )
						{
							return new DataAccessWrapper(Host, null).ExecuteConstantQuery(this.Parser);
						}
						return FetchResultSet();
					}
				}
				if (!schemaOnly && !userViewsDetector.IsSchemaMatched() && CacheMode==2)
				{
					SqlCollection<SqlTable> sourceTables = SqlUtilities.GetSourceTables(this.Parser.GetStatement());
					// Every source table is replicated before the query runs; any failure is
					// rethrown as one AutoCache error that carries the original exception and its
					// text.
					try
					{
						for (int i=0; i<sourceTables.Size(); i++)
						{
							ReplicateTable(sourceTables.Get(i));
						}
					}
					catch (Exception ex)
					{
						throw ErrorFactory2.c("QueryStatement", "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}", ex, new Object[]{StringUtil2.QA(ex)});
					}
					CacheQueryExecutor cacheExecutor=new CacheQueryExecutor();
					// The rewrite works on a clone so that this.Parser keeps the source names,
					// which are needed later to rebuild the result metadata.
					SqlParser cacheSp=(SqlParser)this.Parser.Clone();
					ReplicationOptions cacheOptions=ReplicationOptions.Create(Host.GetVersion(), null, null);
					int tableCount=sourceTables.Size();

					// csrToCache maps the "table[column]" full name, passed through
					// StringUtil2.gx, to the cache column name, and cToCruleColInfo maps that
					// cache name back to the source column's info. Normalize receives the map
					// built so far and is bounded by the replication options' name size and vowel
					// setting.
					TypedHashtable<string, string> csrToCache=new TypedHashtable<string, string>();
					TypedHashtable<string, ColumnInfo> cToCruleColInfo=new TypedHashtable<string, ColumnInfo>();
					ColumnRuleModifier tableCache=new ColumnRuleModifier();
					for (int i=0; i<tableCount; i++)
					{
						SqlTable tb=sourceTables.Get(i);
						ColumnInfoCollection tableColumns=QueryRewriter.X(Host, tb.GetCatalog(), tb.GetSchema(), tb.GetName());
						for (int u=0,uSize=tableColumns.a(); u<uSize; u++)
						{
							ColumnInfo column=tableColumns.Y(u);

							string newName=ColumnNameNormalizer.Normalize(csrToCache, tb, column.GetColumnName(), cacheOptions.ColumnNameMaxSize, !cacheOptions.ColumnNameIncludeVowels);
							string fullColName=StringUtil2.gx(tb.GetFullName()+"["+column.GetColumnName()+"]");

							csrToCache.Put(fullColName, newName);
							cToCruleColInfo.Put(newName, column);

							// Each column gets an alias rule and a rename rule, so that modifying
							// the clone moves its references to the cache names.
							tableCache.AddAliasRule(tb.GetCatalog(), tb.GetSchema(), tb.GetName(), column.GetColumnName());
							tableCache.AddRenameRule(tb.GetCatalog(), tb.GetSchema(), tb.GetName(), column.GetColumnName(), newName);
						}
					}
					tableCache.Modify(cacheSp);

					ObjectNameNormalizer normalizer=new ObjectNameNormalizer();
					normalizer.SetReplaceMask(1);
					normalizer.Modify(cacheSp);

					cacheExecutor.Initialize(Connection);
					cacheExecutor.SetParser(cacheSp);
					// The cache query runs with command timeout 1 and takes its source access from
					// a transaction created by Host.CreateTransaction(false).
					cacheExecutor.SetCommandTimeout(1);
					cacheExecutor.RefreshTable();
					cacheExecutor.SetSourceAccess(Host.CreateTransaction(false));
					IResultSet orgResult=cacheExecutor.ExecuteQuery2(Parameters);

					// Result column i is paired with column i of the original statement, which is
					// expanded first for asterisk selects, so the two lists are expected to line
					// up by position.
					ColumnInfo[] dataMetaData=orgResult.GetMetadata();
					ColumnInfo[] resultMetaData=new ColumnInfo[dataMetaData.Length];
					SqlParser orgSp=this.Parser;
					if(this.Parser.GetSelect() != null && this.Parser.GetSelect().IsAsteriskQuery())
					{
						orgSp=AsteriskExpander.j(this.Parser,this);
					}

					SqlCollection<SqlColumn> orgColumns=orgSp.GetStatement().GetColumns();
					for (int i=0; i<dataMetaData.Length; i++)
					{
						SqlColumn colInfo=orgColumns.Get(i);
						ColumnInfo dMetaInfo=dataMetaData[i];

						// Example: if source column Orders[Id] was renamed to cache name N, a
						// result column named N gets Orders' column info and table name, its
						// select alias, and the column's table alias, or the cached table name
						// when the column has no table. A name not found in the map keeps the
						// cache result's own info with no table name.
						ColumnInfo cachedColInfo=cToCruleColInfo.Get(dMetaInfo.GetColumnName());
						if(cachedColInfo==null)
						{
							string alias = colInfo.HasAlias() ? colInfo.GetAlias() : colInfo.GetColumnName();
							resultMetaData[i]=MetaInfo.CreateFrom(i, null,null,colInfo.GetColumnName(),alias, dMetaInfo);
						}
						else
						{
							string alias = colInfo.HasAlias() ? colInfo.GetAlias() : colInfo.GetColumnName();
							string tAlias = colInfo.GetTable() == null ? cachedColInfo.GetTableName() : colInfo.GetTable().GetAlias();

							resultMetaData[i]=MetaInfo.CreateFrom(i, cachedColInfo.GetTableName(),tAlias, colInfo.GetColumnName(), alias, cachedColInfo);
						}
					}

					return new MetadataResultSet(Host, orgResult, resultMetaData);

				}
				return FetchResultSet();
			}
		}
		public override void NormalizeStatement(SqlParser parser)
		{
			base.NormalizeStatement(parser);
		}
		/// <summary>
		/// Builds a REPLICATE statement for one table, parses the generated SQL and runs it through
		/// ReplicateCommand with timeout 1. Tables reporting no primary keys get DropExisting set,
		/// tolerance comes from the CacheTolerance option with a default of 600, and an empty cache
		/// provider or connection is taken from the batch scheduler.
		/// </summary>
		private void ReplicateTable(SqlTable table)
		{
			SqlBuilder builder=SqlBuilder.CreateBuilder();
			SqlReplicateStatement statement=new SqlReplicateStatement(null);
			statement.SetTable(table);
			builder.SetStatement(statement);
			ReplicateCommand command=new ReplicateCommand(false);
			command.Initialize(Connection);
			command.SetParser(EvdeFen.Sql.SqlParser.Parse(builder.Build()));
			command.SetCommandTimeout(1);
			command.RefreshTable();
			if (Connection.GetPrimaryKeys(table.GetCatalog(), table.GetSchema(), table.GetName()).Length==0 && command.options!=null)
			{
				command.options.DropExisting=true;
			}
			command.toleranceSeconds=Host.GetIntOption("CacheTolerance", 600);
			if (command.options!=null && StringUtil2.ge(command.options.CacheProvider))
			{
				command.options.CacheProvider=Host.GetBatchScheduler().G();
			}
			if (command.options!=null && StringUtil2.ge(command.options.CacheConnection))
			{
				command.options.CacheConnection=Host.GetBatchScheduler().w();
			}
			command.ExecuteQuery2(new QueryParameterCollection());
		}
		/// <summary>
		/// Forwards to ExpandAsteriskParser, which calls GetTableCache first and then returns
		/// either an asterisk-expanded parser or this.Parser itself for any other statement.
		/// </summary>
		protected internal SqlParser GetCommentText()
		{
			return ExpandAsteriskParser(null);
		}
		protected internal SqlParser ExpandAsteriskParser(String text)
		{
			this.GetTableCache();
			SqlParser tp=this.Parser;
			if(this.Parser.GetSelect() != null && this.Parser.GetSelect().IsAsteriskQuery())
			{
				tp=AsteriskExpander.j(this.Parser,this);
			}
			return tp;

		}
		/// <summary>
		/// Table is resolved from the first argument of the ExecSp function, and an ExecSp call
		/// with no arguments throws. When the ExecSp check does not match, Table keeps whatever
		/// value it already had.
		/// </summary>
		private IResultSet ExecuteStoredProcedure()
		{
			if (this.Parser.GetSelect() != null)
			{
				SqlTable tb = this.Parser.GetSelect().GetTable();
				if (tb != null && tb.IsFunctionValueTable() && StringUtil2.ch("ExecSp", tb.GetName()))
				{
					SqlCollection<SqlExpression> values = tb.GetTableValueFunction().GetValues();
					if (values != null && values.Size() > 0)
					{
						Table = ExecSpQueryExecutor.ResolveProcedure(values.Get(0));
					}
					else
					{
						throw ErrorFactory2.d("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.", new object[]{});
					}
				}
			}
			SqlCollection<SqlColumn> selectColumns=this.Parser.GetSelect().GetColumns();
			ColumnInfoCollection procedureColumns=BuildProcedureColumns(selectColumns);
			return new ResultSetBuilder(Connection, null).CreateRowSetFromTable(procedureColumns, null, Table);
		}
		/// <summary>
		/// A wildcard adds every parameter of type 6, numbered from 0 in list order. A named column
		/// takes the first type-6 parameter that matches by StringUtil2.ch, numbered by its
		/// position in the full list; with parameters [a type 1, b type 6], b gets 1 when named but
		/// 0 through the wildcard. An unmatched name throws.
		/// </summary>
		private ColumnInfoCollection BuildProcedureColumns(SqlCollection<SqlColumn> columns)
		{
			ProcedureParameterCollection parameters=Connection.GetProcedureParameterList(Table.GetCatalog(), Table.GetSchema(), Table.GetName());
			ColumnInfoCollection result=new ColumnInfoCollection();

			foreach ( SqlColumn sc in columns ) {
				if (sc is SqlWildcardColumn) {
					int count=0;
					foreach(SpParameterInfo pm in parameters.GetAllParameters()) {
						if (pm.GetParamType()==6) {
							result.Q(new MetaInfo(count++, pm.GetCatalogName(),pm.GetSchemaName(),pm.GetProcedureName(),pm.GetProcedureName(),pm.GetParameterName(),pm.GetParameterName(),pm.GetDataType(),0,pm.GetColumnSize(),pm.GetPrecision(),pm.GetScale(),false,false,false,true,true,false,false,null,null,null));
						}
					}
				} else {
					// The lookup name is the column's name, so a named column is matched to a
					// parameter through its name.
					String name=sc.GetColumnName();
					String alias=sc.GetAlias();

					bool found = false;
					ComparableList<SpParameterInfo> parameterList=parameters;
					for (int j=0; j<parameterList.a(); j++)
					{
						SpParameterInfo si=parameterList.Y(j);

						if (si.GetParamType()==6 && StringUtil2.ch(si.GetParameterName(), name))
						{
							result.Q(new MetaInfo(j,si.GetCatalogName(), si.GetSchemaName(), si.GetProcedureName(),si.GetProcedureName(), name, alias, si.GetDataType(), 0,si.GetColumnSize(), si.GetPrecision(), si.GetScale(), false, false, false, true, true, false, false, null, null, null));
							found = true;
							break;
						}
					}
					if (!found)
					{
						throw ErrorFactory2.d("", "The column [{0}] does not exist.", new object[]{name});
					}
				}
			}
			return result;
		}
		/// <summary>
		/// Descends through nested query tables to the innermost table and returns true only when
		/// that table is a function value table; a null statement or a missing table gives false.
		/// </summary>
		private static bool HasFunctionValueTable(SqlQueryStatement statement)
		{
			if (statement!=null)
			{
				SqlTable table=statement.GetTable();
				if (table!=null)
				{
					if (table.IsNestedQueryTable())
					{
						return HasFunctionValueTable(table.GetQuery());
					}
					else if (table.IsFunctionValueTable())
					{
						return true;
					}
				}
			}
			return false;
		}
		private static bool IsFunctionValueSelect(SqlParser parser)
		{
			if (parser.GetSelect()!=null)
			{
				SqlTable table=parser.GetSelect().GetTable();
				if (table!=null && table.IsFunctionValueTable())
				{
					return true;
				}
			}
			return false;
		}
	}
	internal class CachedSelectQuery:CachedQueryBase
	{
		/// <summary>
		/// Base preparation runs first so that CacheMode and the column filter are settled. For any
		/// statement kind, the bit normalizer runs, then the data access chain is walked through
		/// GetNext to the first MetadataConnection, and a fresh MetadataConnection fills a map from
		/// table name to columns. Exceptions are swallowed, leaving the map partly filled, and the
		/// pseudo-column rewrite runs even with an empty map.
		/// </summary>
		protected internal override void PrepareQuery()
		{
			base.PrepareQuery();
			if (!Settings.qx())
			{
				if (this.Parser.GetSelect()!=null || this.Parser.GetInsert()!=null || this.Parser.GetUpdate()!=null || this.Parser.GetDelete()!=null || this.Parser.GetUpsert()!=null || this.Parser.GetGetDeleted()!=null)
				{
					new BitNormalizer(Host).Modify(this.Parser);
					IDataAccess dt = GetDataAccess();
					TypedHashtable<string,ColumnInfoCollection> tableToColumnMap = new TypedHashtable<string, ColumnInfoCollection> ();
					while(dt!=null) {
						if(dt is MetadataConnection) {
							try {
								MetadataConnection cs = new MetadataConnection(Host,null);
								SqlCollection<SqlTable> sourceTables = SqlUtilities.GetSourceTables(this.Parser.GetStatement());
								if(sourceTables!=null) {
									foreach(SqlTable sourceTable in sourceTables) {
										ColumnInfo[] metaData=cs.GetColumns(sourceTable.GetCatalog(),sourceTable.GetSchema(),sourceTable.GetName());
										if (metaData!=null) {
											tableToColumnMap.Put(sourceTable.GetName(), new ColumnInfoCollection(metaData));
										}
									}
								}
							} catch(Exception) {}
							break;
						}
						dt=dt.GetNext();
					}
					new PseudoColumnModifier(Host, tableToColumnMap).Modify(this.Parser);
				}
			}
		}
		/// <summary>
		/// The host evaluator's f receives the Table, the parser and the result that base wrapping
		/// has already produced.
		/// </summary>
		protected internal override IResultSet WrapResultSet(IResultSet resultSet)
		{
			resultSet=base.WrapResultSet(resultSet);
			Host.GetEvaluator().f(Table, this.Parser, resultSet);
			return resultSet;
		}
		/// <summary>
		/// The stored Statement is reused only when a prepared handle exists and its original SQL
		/// text passes StringUtil2.ch against the current parser's text; otherwise a new statement
		/// is created and stored, carrying the current metadata under DataMetadata when
		/// EnableCachedQueryMetadata is set.
		/// </summary>
		protected internal override IResultSet FetchResultSet()
		{
			int limit=GetExecutionMode();
			IDataAccess da=GetDataAccess();
			if(Statement!=null && PreparedHandle!=null && StringUtil2.ch(Statement.GetQuery().GetQuery().GetOriginal(), this.Parser.GetOriginal()))
			{
				return da.ExecuteQuery(Statement, Parameters, limit);
			}
			SQLQuery query=new SQLQuery(this.Parser, GetCommandTimeout(), null, null);
			if (Connection.GetBoolOptionFor(DbOptions.EnableCachedQueryMetadata, false))
			{
				TypedHashtable<string,object> ss = new TypedHashtable<string, object>();
				ss.Put("DataMetadata", GetMetadata());
				query.SetSettings(ss);
			}
			Statement=this.CreateStatementWithTimeout(da, query);
			return da.ExecuteQuery(Statement, Parameters, limit);
		}

		/// <summary>
		/// The steps run in this order: semantic check, normalization, optional asterisk expansion,
		/// constant-criteria folding and the limit-0 check. The result is true if any step,
		/// including the base rewrites, changed something.
		/// </summary>
		public override bool ApplyRewrites()
		{
			bool changed=false;
			if (this.Parser.GetSelect()!=null)
			{
				SqlUtilities.CheckQuerySemantic(this.Parser.GetSelect());
			}
			SqlStatement original=this.Parser.GetStatement();

			this.NormalizeStatement(this.Parser);
			if(Table != null && !StringUtil2.ge(Table.GetName()) && !Table.IsFunctionValueTable() && Host.GetBoolOptionFor(DbOptions.ExpandAsteriskColumn, false) && !Settings.qx()) {
				SqlParser expanded=AsteriskExpander.j(Parser, this);
				if(!expanded.Equals(this.Parser)) {
					changed=true;
					ReplaceParser(expanded);
				}
			}
			if (CanEvaluateCriteria()) {
				SqlValue val = this.Parser.GetSelect().GetCriteria().Evaluate();
				// A boolean false makes the query schema-only through ExecutionMode 2, true drops
				// the WHERE clause, and a non-boolean value leaves the criteria as they are.
				if (val.GetValueType() == SqlValueType.BOOLEAN) {
					if (! val.GetValueAsBool(true)) {
						ExecutionMode=2;
					} else {
						this.Parser.GetSelect().SetCriteria(null);
						ReplaceParser(this.Parser);
						changed=true;
					}
				}
			}
			if(this.Parser.GetSelect()!=null && this.Parser.GetSelect().GetLimit()==0)
			{
				ExecutionMode=2;
			}
			// This compares references, so any replacement of the statement object counts as a
			// change and triggers user variable binding.
			if(original!=this.Parser.GetStatement())
			{
				changed=true;
				BindUserVariables();
			}
			changed|=base.ApplyRewrites();
			return changed;
		}
		/// <summary>
		/// Applies the same no-table test as ExecuteCore: such selects are reported as not
		/// batchable unless Settings.qx() or SupportNoTableQuery applies.
		/// </summary>
		public override bool IsBatchSupported()
		{
			bool supportNoTable=Host.GetBoolOptionFor(DbOptions.SupportNoTableQuery, false);
			if (!Settings.qx() && !supportNoTable && this.Parser.GetSelect()!=null)
			{
				if(this.Parser.GetSelect().GetTable() == null || EvdeFen.Sql.SqlUtilities.IsNoTable(this.Parser.GetSelect().GetTable().GetName()))
				{
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Folding is allowed by default, is refused for a missing select or criteria and for
		/// tables that resolve to a function value table, and otherwise depends on IsEvaluatable.
		/// </summary>
		private bool CanEvaluateCriteria()
		{
			if(!Host.GetBoolOptionFor(DbOptions.AllowEvaluateCriteria, true))
			{
				return false;
			}
			SqlQueryStatement select = this.Parser.GetSelect();
			if (select == null || select.GetCriteria() == null) {
				return false;
			}
			if (select.GetTable() != null && select.GetTable().Resolve() != null && select.GetTable().Resolve().IsFunctionValueTable()) {
				return false;
			}
			if (select.GetCriteria().IsEvaluatable()) {
				return true;
			}
			return false;
		}
	}

	internal sealed class SelectIntoQuery:CachedSelectQuery
	{
		private SqlTable targetTable;
		private string targetDatabase;
		/// <summary>
		/// These are set only when the INTO target contains "://"; ExecuteCore reads them to decide
		/// whether rows are exported.
		/// </summary>
		private string driverName,connectionString;
		/// <summary>
		/// The target is the INTO database, else the table's catalog, then schema, then name,
		/// taking the first one for which StringUtil2.ge is false. When a driver name was split
		/// out, the parser is replaced by the inner SELECT, rebuilt in the connection's dialect or
		/// in Sqlite when none is set, before base preparation.
		/// </summary>
		protected internal override void PrepareQuery()
		{
			SqlSelectIntoStatement selectInto=this.Parser.GetSelectInto();
			targetTable=selectInto.GetSelectIntoTable();
			targetDatabase=selectInto.GetSelectIntoDatabase();
			string target=targetDatabase;
			SqlTable table=targetTable;
			if(StringUtil2.ge(target))
			{
				target=table.GetCatalog();
			}
			if(StringUtil2.ge(target))
			{
				target=table.GetSchema();
			}
			if(StringUtil2.ge(target))
			{
				target=table.GetName();
			}
			String[] parts=SplitUrl(target);
			if (parts != null && parts.Length==2) {
				driverName=parts[0];
				connectionString=parts[1];
			}
			if(! StringUtil2.ge(driverName) ) {
				Object dialect =Connection.GetOption(DbOptions.Dialect);
				if (dialect==null) {
					this.Parser=SqlParser.Parse(SqlBuilder.CreateBuilder("Sqlite").Build(selectInto.GetSelectStatement()));
				} else if (dialect is Dialect) {
					this.Parser=SqlParser.Parse(SqlBuilder.CreateBuilder((Dialect)dialect).Build(selectInto.GetSelectStatement()), (Dialect)dialect);
				} else {
					this.Parser=SqlParser.Parse(SqlBuilder.CreateBuilder((String)dialect).Build(selectInto.GetSelectStatement()));
				}
			}
			base.PrepareQuery();
		}
		protected internal override void BeforePrepare()
		{
			base.BeforePrepare();
			// The permission check applies only after initialization and runs after the base
			// qualifier checks.
			if (this.IsInitialized && !Connection.HasPermission(CacheOperations.SelectIntoFlag))
			{
				throw ErrorFactory2.d("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", new Object[]{"SELECT INTO"});
			}
		}
		protected internal override IResultSet ExecuteCore()
		{
			// Base execution fetches the inner select; when StringUtil2.ge holds for driverName,
			// that result is returned unchanged.
			IResultSet source=base.ExecuteCore();
			if(StringUtil2.ge(driverName)) {
				return source;
			}
			try {
				IdentifierParts pair=null;
				ConnectionStringBuilder builder=new ConnectionStringBuilder();
				// The connection string is rebuilt pair by pair with OutputBom added from the
				// connection option, which defaults to true; the rebuilt string replaces the field
				// before the target is opened.
				ConnectionStringParser parser=new ConnectionStringParser(connectionString);
				while((pair=parser.ParseNextPair())!=null) {
					builder.Add(pair.SchemaName,pair.TableName);
				}
				builder.Add("OutputBom",StringUtil2.gT(Connection.GetBoolOption("OutputBom", true)));
				connectionString=builder.ToConnectionString();
				IDataAccess target=CreateDataAccess(driverName, connectionString);
				target.Connect();
				ColumnInfo[] metadata=source.GetMetadata();
				// A table is created from the source metadata, then one INSERT with a placeholder
				// per column is prepared once and run for each source row.
				SqlParser createParser=SqlParser.Parse(BuildCreateTableSql(targetTable,metadata));
				Statement=this.CreateStatementWithTimeout(target, new SQLQuery(createParser, 1, null, null));
				target.ExecuteQuery(Statement, null, 0).Close();
				SQLQuery insertQuery=new SQLQuery(SqlParser.Parse(BuildInsertSql(targetTable,metadata)), 1, null, null);
				IDataStatement insertStatement=target.CreateStatement(insertQuery);
				target.PrepareQuery(insertStatement);
				QueryParameterCollection insertParameters=BuildParameters(metadata);
				int count=0;
				while(source.Next()) {
					IResultSet inserted;
					// The parameters and the source values share one order because both come from
					// the same metadata array; the rows affected are summed into count, which
					// becomes the returned result.
					for(int i=0;i<insertParameters.Size();i++) {
						insertParameters.Get(i).SetValue(source.GetValue(i));
					}
					inserted=target.ExecuteQuery(insertStatement, insertParameters, 0);
					count+=inserted.GetRowsAffected();
					inserted.Close();
				}
				target.Disconnect();
				return new ResultSetBuilder(Connection, null).ApplyLimit(count).GetResultSet();
			} finally {
				// The source result is closed whether the export succeeds or throws.
				source.Close();
			}
		}
		/// <summary>
		/// Column names come from the result aliases, size and scale are written as strings, and
		/// each type goes through MapDataType along with the key flag.
		/// </summary>
		private static String BuildCreateTableSql(SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			SqlBuilder builder=SqlBuilder.CreateBuilder();
			builder.SetCreateStatement(new SqlCreateTableStatement(null));
			builder.SetTable(table);
			SqlCollection<SqlColumnDefinition> definitions=new SqlCollection<SqlColumnDefinition>();
			for(int i=0;i<columns.Length;i++) {
				ColumnInfo column=columns[i];
				SqlColumnDefinition definition=new SqlColumnDefinition();
				definition.ColumnName=column.GetColumnAlias();
				definition.ColumnSize=""+column.GetColumnSize();
				definition.Scale=""+column.GetScale();
				definition.DataType=MapDataType(column.GetDataType());
				definition.IsKey=column.GetIsKey();
				definitions.Add(definition);
			}
			builder.SetCreateColumns(definitions);
			return builder.Build();
		}
		/// <summary>
		/// Any code not listed falls back to VARCHAR, the same as code 16.
		/// </summary>
		private static String MapDataType(int dataType)
		{
			switch(dataType) {
				case 16:return "VARCHAR";
      	case 11:return "INT";
      	case 12:return "BIGINT";
      	case 10:return "SMALLINT";
      	case 3:return "BIT";
      	case 15:return "FLOAT";
      	case 8:return "DOUBLE";
      	case 7:return "DECIMAL";
      	case 6:return "TIMESTAMP";
      	case 5:return "DATE";
      	case 17:return "TIME";
      	case 1:return "BINARY";
      	default:return "VARCHAR";
			}
		}
		/// <summary>
		/// The same list is passed as both columns and values, each named by the alias and holding
		/// a "?" expression, so the statement has one positional parameter per column in metadata
		/// order.
		/// </summary>
		private static String BuildInsertSql(SqlTable table, EvdeFen.Sql.ColumnInfo[] columns)
		{
			SqlBuilder builder=SqlBuilder.CreateBuilder();
			builder.SetStatement(new SqlInsertStatement(null));
			builder.SetTable(table);
			SqlCollection<SqlColumn> values=new SqlCollection<SqlColumn>();
			for(int i=0;i<columns.Length;i++) {
				ColumnInfo column=columns[i];
				SqlGeneralColumn valueColumn=new SqlGeneralColumn(column.GetColumnAlias(), new SqlValueExpression("?"));
				values.Add(valueColumn);
			}
			builder.SetColumns(values);
			builder.SetValues(values);
			return builder.Build();
		}
		/// <summary>
		/// Names and types follow the metadata in order; every value starts as null until
		/// ExecuteCore copies a row in.
		/// </summary>
		private static QueryParameterCollection BuildParameters(EvdeFen.Sql.ColumnInfo[] columns)
		{
			QueryParameterCollection parameters=new QueryParameterCollection();
			for(int i=0;i<columns.Length;i++) {
				ColumnInfo column=columns[i];
				parameters.Add(new QueryParameter(column.GetColumnAlias(), column.GetDataType(), null));
			}
			return parameters;
		}
		/// <summary>
		/// The whole string is stored under "_connection" and each parsed pair is also stored as
		/// its own property; a parse exception stops the loop and keeps the pairs read so far. Only
		/// a driver for which StringHelper.n(driver, "csv") holds yields a data access; any other
		/// driver throws.
		/// </summary>
		private static IDataAccess CreateDataAccess(String driver, String connection)
		{
			ProviderConnection2 provider=new DefaultConnectionHolder("Data Export Provider");
			provider.SetConnectionProperty("_connection", connection);
			ConnectionStringParser parser=new ConnectionStringParser(connection);
			try {
				while(true) {
					IdentifierParts pair=parser.ParseNextPair();
					if (pair==null) {
						break;
					}
					provider.SetConnectionProperty(pair.SchemaName, pair.TableName);
				}
			} catch(Exception) {}
			IDataAccess access;
			if(StringHelper.n(driver,"csv")) {
				access=new CsvDataAccess(provider, null);
			} else {
				throw new ProviderException("", ErrorFactory2.b("Invalid database URL: '{0}'", new Object[]{driver}));
			}
			return access;
		}
		/// <summary>
		/// The separator is searched in a lowercased copy, but both parts are cut from the given
		/// string with StringHelper.e, up to the index and from three characters after it. A null
		/// string or a missing separator returns null.
		/// </summary>
		private static String[] SplitUrl(String url)
		{
			if (url!=null) {
				int index=url.ToLower().IndexOf("://");
				if (index > -1)
				{
					return new String[]{ StringHelper.e(url, 0, index), StringHelper.e(url, index+3, url.Length) };
				}
			}
			return null;
		}
	}
}
