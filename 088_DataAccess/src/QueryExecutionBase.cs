/*
 * Picks how a query's result set is produced, trying several paths in a fixed order inside
 * ExecuteResult. A statement that passes the flag test on Timeout gets special handling: an ExecSp
 * procedure table, an empty-table result for constant selects, or a result built from analyzed
 * column metadata. After that come passthrough for selects from a function table, a table-cache
 * read while Executing, and an auto-cache path that replicates every source table and queries the
 * cache. Anything else falls to the subclass's ExecuteDirect. RefreshTable settles CacheMode, so
 * it must run before ExecuteResult for the auto-cache path to be reachable.
 */
using System;
using System.Data;

using CData = EvdeFen;
using DataAccess;
namespace DataAccess {
internal abstract class QueryExecutionBase : QueryExecutor {

	/// <summary>
	/// Zero means no mode has been chosen yet. ExecuteResult takes the replicate-then-query-cache
	/// path only when the value is 2.
	/// </summary>
	protected internal int CacheMode;
	/// <summary>
	/// Last resort of ExecuteResult when none of its special paths returns; subclasses run the
	/// statement against the source here.
	/// </summary>
	protected internal abstract CData.Sql.IResultSet ExecuteDirect();

	/// <summary>
	/// A nonzero value set here before RefreshTable runs is kept, because RefreshTable picks a mode
	/// only while the field is zero.
	/// </summary>
	public void SetCacheMode(int e) {
		this.CacheMode = e;
	}

	/// <summary>
	/// Checks run only when bit 2 of GetDefaultTimeout() is set. A null Connection raises error 240
	/// before Connection.Y() is called, and a false Y() raises error 201.
	/// </summary>
	protected internal override void BeforeBind() {
		if ((GetDefaultTimeout() & 2) > 0) {
			if (this.Connection == null) {
				throw ErrorResponseFactory.f(240);
			}
			if (!this.Connection.Y()) {
				throw ErrorResponseFactory.f(201);
			}
		}
	}

	protected internal override void BeforePrepare() {
		// Connection is used here without a null check, so it must be attached before
		// BeforePrepare is called.
		if (!this.Connection.@is()) {
			this.VerifyQualifiers();
		}
		// SELECT INTO is refused only when ivg is set and the connection does not report the
		// LoggingToFileFlag operation.
		if (this.ivg && this.Parser.GetStatementType() == CData.Sql.StatementType.SELECTINTO && !this.Connection.Sd(OperationNames.LoggingToFileFlag)) {
			throw ErrorFactory.Y("SelectIntoStatement", "The provider does not allow the \"{0}\" operation.", new object[]{"SELECTINTO"});
		}
	}

	protected internal override void RefreshTable() {
		if (this.CacheMode == 0) {
			// The mode becomes 2 for statements without a GetDeleted part when the host's
			// "autocache" check is true, and 1 otherwise.
			if (this.Parser.GetGetDeleted() == null && this.Host.Nd("autocache", false)) {
				this.CacheMode = 2;
			} else {
				this.CacheMode = 1;
			}
		}
		// Guards against a missing select or column list before SFI modifies the parser. The base
		// refresh is skipped entirely when SourceFormats.i() is true.
		if (this.Parser.GetSelect() != null && this.Parser.GetSelect().GetColumns() != null) {
			new SFI().Modify(this.Parser);
		}
		if (!this.SourceFormats.i()) {
			base.RefreshTable();
		}
	}

	protected internal override CData.Sql.IResultSet ExecuteResult() {
		// The flag result is kept in e because it is tested again before the auto-cache path,
		// which flagged statements never take.
		bool e = FlagTests.HasFlag2(this.Timeout);
		if (e) {
			if (QueryExecutionBase.HasFunctionTable(this.Parser.GetSelect())) {
				// Only a function table named ExecSp is handled here. For any other function
				// table, or a null result from ExecuteProcedureTable, control drops to the
				// passthrough check below.
				if (this.Parser.GetSelect() != null && this.Parser.GetSelect().GetTable() != null && StringUtil.Iq("ExecSp", this.Parser.GetSelect().GetTable().GetName())) {
					CData.Sql.IResultSet p = this.ExecuteProcedureTable();
					if (p != null) {
						return p;
					}
				}
			} else if (!this.Host.yN(CData.Sql.DbOptions.SupportSchemaOnlyQuery, false)) {

				// Reached when the host lacks schema-only query support. A select with an empty
				// table name is allowed only if every column is constant, as in SELECT 1, 'a'; one
				// non-constant column raises "The table name is not specified."
				if (this.Parser.GetSelect() != null && this.Parser.GetSelect().GetTableName().Equals("")) {
					foreach (CData.Sql.SqlColumn column in this.Parser.GetSelect().GetColumns()) {
						if (!CData.Sql.SqlUtilities.IsConstantColumn(column)) {
							throw ErrorFactory.Y("Core", ErrorFactory.a("The table name is not specified."));
						}
					}

                    // The statement is wrapped over an empty result with no columns and no rows,
                    // with source function resolution set to Disable and aliases turned off.
                    CData.Sql.IResultSet rs = new ResultSetBuilder(this.Host, null).ApplyColumnFilter(new CData.Sql.ColumnInfo[0], new ItemList<ObjectList>()).GetResultSet();
					FormulaContext2 ownerMetadataInfo = new FormulaContext2(this.Host, null, new CData.Sql.ColumnInfo[0]);
					ownerMetadataInfo.SetOption(CData.Sql.DbOptions.SourceResolvesFunctions, "Disable");

					WrapperResultSet exec = new WrapperResultSet(this.Host, this.Parser.GetStatement(), rs);
					exec.SetColumnResolver(new AliasColumnResolver(rs.GetMetadata()));
					exec.SetRowState(ownerMetadataInfo);
					exec.SetUseAlias(false);
					exec.Prepare();
					return exec;
				} else {
					CData.Sql.SqlParser copied = this.Parser;
					// Each selected column is analyzed in turn. The first non-null value from
					// sqlEnv.g() is thrown, so analysis stops at the failing column.
					KnP sqlEnv = new KnP(this.Host.yN(CData.Sql.DbOptions.FlexibleSchema, false));
					sqlEnv.l(this.Parser.GetStatement().IsJoinQuery());
					sqlEnv.n(this.Connection.UH());

					CData.Sql.SqlCollection<CData.Sql.SqlColumn> columns = copied.GetStatement().GetColumns();

					StatementAnalyzer update = this.GetMetaQuery(this.Host, copied.GetStatement());
					for (int i = 0; i < columns.Size(); i++) {
						update.AnalyzeColumn(columns.Get(i), sqlEnv);
						if (sqlEnv.g() != null) {
							throw sqlEnv.g();
						}
					}

					// Without a resolved Table, the result is built from the connection using only
					// the count from sqlEnv.J(). With a Table, a parsed result set is made from
					// the parser, that collection and the table.
					if (this.Table == null) {
                        return new ResultSetBuilder(Connection, null).ApplyColumnFilter(sqlEnv.J().GetCount(), new ItemList<ObjectList>()).GetResultSet();
					} else {
						return new ResultSetBuilder(Host, null).CreateParsedResultSet(Parser, sqlEnv.J(), null, this.Table);
					}
				}
			}
		}
		// Unlike HasFunctionTable, only the outermost table is checked here. The created statement
		// is stored in Statement before it runs.
		if (!this.SourceFormats.i() && QueryExecutionBase.SelectsFromFunction(this.Parser)) {
			CData.Sql.IDataAccess access = new PassthroughDataAccess(this.Connection, this.Host.Hc());
			this.Statement = access.CreateStatement(new CData.Sql.SQLQuery(this.Parser, this.GetMaxRows(), (string) null, (string) null));
			return access.ExecuteQuery(this.Statement, this.iva, this.GetTimeout());
		} else if (this.Executing) {
			// While Executing, rows come from TableCache instead of the source. SELECT * is
			// expanded first, and an empty FilterSpec is applied over the statement.
			CData.Sql.SqlParser copied = this.GetParser2();

			ListResultSet repl = new ListResultSet(this.Host, copied.GetStatement(), new ItemList2<ConnectionProperties2>());
			repl.Initialize(this.TableCache);

			return new ResultSetBuilder(this.Host, repl).ApplyFilter(new FilterSpec(), copied.GetStatement(), true).GetResultSet();

		}
		// The schema name falls back to UserViews when the property is null or empty.
		// SchemaTableFinder then records whether any visited table is in that schema.
		string @string = this.Connection.GetConnectionProperty("UserViewsSchemaName");
		if (StringUtil.IsNullOrEmpty(@string)) {
			@string = "UserViews";
		}
		QueryExecutionBase.SchemaTableFinder modifier = new QueryExecutionBase.SchemaTableFinder(@string);
		modifier.Modify(this.Parser);
		// Every source table is replicated before any querying. A failure on any table stops the
		// loop and is rethrown as an AutoCache error, with the original exception passed along.
		if (!e && !modifier.WasTableFound() && this.CacheMode == 2) {
			CData.Sql.SqlCollection<CData.Sql.SqlTable> tables = CData.Sql.SqlUtilities.GetSourceTables(this.Parser.GetStatement());
			int num = tables.Size();
			try {
				for (int i = 0; i < num; i++) {
					this.ReplicateTable(tables.Get(i));
				}
			} catch (Exception exception) {
				throw ErrorFactory.Y("QueryStatement", "AutoCache execution failed. Please delete the cache data or disable AutoCache and try again. Error:{0}", exception, new object[]{
					StringUtil.sw(exception)
				});
			}
			CacheQueryStatement shapedSource = new CacheQueryStatement();
			// Renaming happens on a clone so this.Parser keeps its original names. Each column of
			// each source table gets a unique cache name, mapped from a key made of the table's
			// full name and "[column]", and also mapped to its ColumnInfo for the metadata rebuild
			// below.
			CData.Sql.SqlParser copied2 = (CData.Sql.SqlParser) this.Parser.Clone();
			CacheSettings columnNameResolver = CacheSettings.x(Host.rt(), (KeyValueMap<string, string>) null, null);
			int num2 = tables.Size();
			KeyValueMap<string, string> keys = new KeyValueMap<string, string>();
			KeyValueMap<string, CData.Sql.ColumnInfo> value = new KeyValueMap<string, CData.Sql.ColumnInfo>();
			KVz cacheColumnNameModifier = new KVz();
			for (int j = 0; j < num2; j++) {
				CData.Sql.SqlTable table = tables.Get(j);
				ColumnInfoCollection metadata = ProviderHelpers.CreateColumnSet(Host, table.GetCatalog(), table.GetSchema(), table.GetName());
				int cnt = ((SearchableCollection<CData.Sql.ColumnInfo>) metadata).GetCount();
				for (int k = 0; k < cnt; k++) {
					CData.Sql.ColumnInfo info = ((SearchableCollection<CData.Sql.ColumnInfo>) metadata).GetItem(k);
					string item = ColumnNameNormalizer.MakeUniqueName(keys, table, info.GetColumnName(), columnNameResolver.e, !columnNameResolver.r);
					string item2 = StringUtil.av(table.GetFullName() + "[" + info.GetColumnName() + "]");
					keys.x(item2, item);
					value.x(item, info);
					cacheColumnNameModifier.o(table.GetCatalog(), table.GetSchema(), table.GetName(), info.GetColumnName());
					cacheColumnNameModifier.V(table.GetCatalog(), table.GetSchema(), table.GetName(), info.GetColumnName(), item);
				}
			}
			// Column references in the clone are renamed to cache names before identifiers are
			// truncated with name flags 1.
			cacheColumnNameModifier.Modify(copied2);
			IdentifierTruncator modifier2 = new IdentifierTruncator();
			modifier2.SetNameFlags(1);
			modifier2.Modify(copied2);
			// The rewritten clone runs against the access returned by Host.QK(false), with max
			// rows set to 1.
			shapedSource.Attach(this.Connection);
			shapedSource.SetParser(copied2);
			shapedSource.SetMaxRows(1);
			shapedSource.ResolveTable();
			shapedSource.SetAccess((CData.Sql.IDataAccess) Host.QK(false));
            CData.Sql.IResultSet res = shapedSource.Execute(iva);
            
            CData.Sql.ColumnInfo[] array = res.GetMetadata();
			CData.Sql.ColumnInfo[] array2 = new CData.Sql.ColumnInfo[array.Length];


			CData.Sql.SqlParser sqlparser = this.Parser;
			if (this.Parser.GetSelect() != null && this.Parser.GetSelect().IsAsteriskQuery()) {
				sqlparser = WildcardExpander.ApplyMetaFilter(this.Parser, this);
			}
			CData.Sql.SqlCollection<CData.Sql.SqlColumn> columns2 = sqlparser.GetStatement().GetColumns();
			// Result columns are matched to the select's columns by position, after SELECT *
			// expansion, so the select must have at least as many columns as res. A result column
			// found among the cache names gets its original ColumnInfo and table name, with the
			// select's table alias or else that table name. Any other column keeps res's metadata
			// and takes only the select's column name and alias.
			for (int l = 0; l < array.Length; l++) {
				CData.Sql.SqlColumn sqlColumn = columns2.Get(l);
				CData.Sql.ColumnInfo columnInfo = array[l];
				CData.Sql.ColumnInfo c = value.J(columnInfo.GetColumnName());
				if (c == null) {
					string name = sqlColumn.HasAlias() ? sqlColumn.GetAlias() : sqlColumn.GetColumnName();
                    array2[l] = CData.Sql.MetaInfo.CreateFrom(l, null, null, sqlColumn.GetColumnName(), name, columnInfo);
				} else {
					string columnAlias = sqlColumn.HasAlias() ? sqlColumn.GetAlias() : sqlColumn.GetColumnName();
					string tableAlias = sqlColumn.GetTable() == null ? c.GetTableName() : sqlColumn.GetTable().GetAlias();
					array2[l] = CData.Sql.MetaInfo.CreateFrom(l, c.GetTableName(), tableAlias, sqlColumn.GetColumnName(), columnAlias, c);
				}
			}

            // Rows still come from res; only the metadata is replaced by array2.
            return new MetadataResultSet(this.Host, res, array2);
		}
		return this.ExecuteDirect();
	}

	public override void Normalize(CData.Sql.SqlParser e) {
		base.Normalize(e);
	}

	/// <summary>
	/// Builds a REPLICATE statement for one table, parses it back and runs it with a
	/// CacheReplicator on the same connection. Settings.P is set when Connection.h returns an empty
	/// array for the table. Empty jnn and W settings are filled from Host.HL().
	/// </summary>
	private void ReplicateTable(CData.Sql.SqlTable e) {
		CData.Sql.SqlBuilder builder = CData.Sql.SqlBuilder.CreateBuilder();
		CData.Sql.SqlReplicateStatement stmt = new CData.Sql.SqlReplicateStatement((CData.Sql.Dialect)null);
		stmt.SetTable(e);
		builder.SetStatement(stmt);
		CacheReplicator replicate = new CacheReplicator(false);
		replicate.Attach(this.Connection);
		replicate.SetParser(CData.Sql.SqlParser.Parse(builder.Build()));
		replicate.SetMaxRows(1);
		replicate.ResolveTable();
		if (this.Connection.h(e.GetCatalog(), e.GetSchema(), e.GetName()).Length == 0) {
			if (replicate.Settings != null) {
				replicate.Settings.P = true;
			}
		}
		replicate.ToleranceSeconds = this.Host.NZ("CacheTolerance", 600);
		if (replicate.Settings != null && StringUtil.IsNullOrEmpty(replicate.Settings.jnn)) {
			replicate.Settings.jnn = this.Host.HL().w();
		}
		if (replicate.Settings != null && StringUtil.IsNullOrEmpty(replicate.Settings.W)) {
			replicate.Settings.W = this.Host.HL().n();
		}
		replicate.Execute(new CData.Sql.QueryParameterCollection());
	}

	protected internal CData.Sql.SqlParser GetParser2() {
		return this.GetExpandedParser(null);
	}

	/// <summary>
	/// The table cache is loaded first. The result is this.Parser itself unless the select is
	/// SELECT *, in which case a parser from WildcardExpander is returned.
	/// </summary>
	protected internal CData.Sql.SqlParser GetExpandedParser(string e) {
		this.GetTableCache();
		CData.Sql.SqlParser copied = this.Parser;
		if (this.Parser.GetSelect() != null && this.Parser.GetSelect().IsAsteriskQuery()) {
			copied = WildcardExpander.ApplyMetaFilter(this.Parser, this);
		}
		return copied;
	}

	/// <summary>
	/// Table is set from the first argument of an ExecSp function table; an ExecSp call with no
	/// arguments raises an error. Otherwise Table keeps its earlier value before the result set is
	/// resolved.
	/// </summary>
	private CData.Sql.IResultSet ExecuteProcedureTable() {
		if (this.Parser.GetSelect() != null) {
			CData.Sql.SqlTable table = this.Parser.GetSelect().GetTable();
			if (table != null && table.IsFunctionValueTable() && StringUtil.Iq("ExecSp", table.GetName())) {
				CData.Sql.SqlCollection<CData.Sql.SqlExpression> values = table.GetTableValueFunction().GetValues();
				if (values != null && values.Size() > 0) {
					this.Table = ExecSpTableFunction.ParseProcedureTable(values.Get(0));
				} else {
					throw ErrorFactory.Y("ExecSP", "There are no parameters specified in the ExecSP TableValueFunction.");
				}
			}
		}
		return ExecSpTableFunction.ResolveResultSet(this.Connection, this.Parser, this.Table);
	}

	/// <summary>
	/// Recurses through nested query tables, so SELECT * FROM (SELECT * FROM f(x)) counts as a
	/// function table.
	/// </summary>
	private static bool HasFunctionTable(CData.Sql.SqlQueryStatement e) {
		if (e != null) {
			CData.Sql.SqlTable table = e.GetTable();
			if (table != null) {
				if (table.IsNestedQueryTable()) {
					return QueryExecutionBase.HasFunctionTable(table.GetQuery());
				}
				if (table.IsFunctionValueTable()) {
					return true;
				}
			}
		}
		return false;
	}

	private static bool SelectsFromFunction(CData.Sql.SqlParser e) {
		if (e.GetSelect() != null) {
			CData.Sql.SqlTable table = e.GetSelect().GetTable();
			if (table != null && table.IsFunctionValueTable()) {
				return true;
			}
		}
		return false;
	}

	protected QueryExecutionBase() {
	}

	/// <summary>
	/// Only records matches: the flag stays true once any visited table's schema matches, and each
	/// table is still passed to the base visit.
	/// </summary>
	internal sealed class SchemaTableFinder : CData.Sql.SqlModifier {
		private bool tableFound;
		private string schemaName;

		public SchemaTableFinder(string e) {
			this.schemaName = e;
			this.tableFound = false;
		}

		public bool WasTableFound() {
			return this.tableFound;
		}

		protected override CData.Sql.SqlTable Visit(CData.Sql.SqlTable e) {
			if (StringUtil.Iq(e.GetSchema(), this.schemaName)) {
				this.tableFound = true;
			}
			return base.Visit(e);
		}
	}
}
} //end of root namespace
