/*
 * Runs a query against the cache store. RefreshTable reads the cache settings and opens its own
 * connected session unless SetAccess supplied an access, and GetAccess prefers the supplied one.
 * Non-select statements go straight to that access. Selects are rewritten first: source-table
 * columns are loaded, wildcards expanded, JSON, XML and EXPR calls replaced by their column
 * arguments, names shortened and the cache schema applied. After execution the rows are rebuilt by
 * ResultSetBuilder, which uses JsonFormulaBuilder for formulas and ColumnInfoResolver for column
 * metadata.
 */
using System;
using System.Data;

using EvdeFen.Sql;
using EvdeFen.Sql.Exceptions;

namespace DataAccess {
	internal class CacheQueryStatement : QueryExecutor {
		public static readonly string[] JsonFunctionNames = new string[8] { "JSON_EXTRACT", "JSON_AVG", "JSON_COUNT", "JSON_MAX", "JSON_MIN", "JSON_SUM", "XML_EXTRACT", "EXPR" };
		internal static readonly EvdeFen.Sql.IFunctionResolver FunctionResolver = new ServerSideFunctionResolver();
		private CacheSettings cacheSettings;
		private EvdeFen.Sql.IDataAccess session;
		private EvdeFen.Sql.IDataAccess access;
		private EvdeFen.Sql.SqlParser expandedParser;
		private KeyValueMap<String, ColumnInfoCollection> sourceTables;

		private bool resolveMetaInfo = true;
		public CacheQueryStatement() {
		}

		public void SetAccess(EvdeFen.Sql.IDataAccess iDataAccess) {
			this.access = iDataAccess;
		}

		/// <summary>
		/// Only a session this object opened is disconnected; an access given through SetAccess
		/// leaves session null and is not touched.
		/// </summary>
		public override void Close() {
			if (this.session != null) {
				this.session.Disconnect();
			}
			this.session = null;
			base.Close();
		}

		/// <summary>
		/// Computed once and memoized. A table without its own catalog or schema is looked up under
		/// the connection's cache catalog or schema. Tables that return no columns are skipped, and
		/// the rest are keyed by lower-cased table name.
		/// </summary>
		protected internal override KeyValueMap<String, ColumnInfoCollection> GetTableCache() {
			if (this.sourceTables == null) {
				KeyValueMap<String, ColumnInfoCollection> tables = new KeyValueMap<String, ColumnInfoCollection>();
				EvdeFen.Sql.SqlTable[] tableList = EvdeFen.Sql.SqlUtilities.GetSourceTables(this.Parser.GetStatement()).ToArray();
				int tableCount = tableList.Length;
				for (int i = 0; i < tableCount; i++) {
					EvdeFen.Sql.SqlTable sqlTable = tableList[i];
					String catalog = sqlTable.GetCatalog();
					String schema = sqlTable.GetSchema();
					String name = sqlTable.GetName();
					if (catalog == null) {
						catalog = this.Connection.GetCacheCatalog();
					}
					if (schema == null) {
						schema = this.Connection.GetCacheSchema();
					}
					EvdeFen.Sql.ColumnInfo[] columns = this.GetAccess().GetColumns(catalog, schema, name, null);
					if (columns != null && columns.Length != 0) {
						tables.x(sqlTable.GetName().ToLower(), new ColumnInfoCollection(columns));
					}
				}
				this.sourceTables = tables;
			}
			return this.sourceTables;
		}

		protected internal override void BeforePrepare() {
			base.BeforePrepare();
			// Rejected when ivg is set and the connection lacks the SysConnectionPropsFlag
			// permission; a missing parser, or a SELECT with no parsed statement, counts as an
			// invalid query.
			if (this.ivg && !this.Connection.HasPermission(OperationNames.SysConnectionPropsFlag)) {
				throw ErrorFactory.Y("CacheQueryStatement", "The provider does not allow the \"{0}\" operation.", "CACHE QUERY");
			}
			if (this.Parser == null) {
				throw ErrorFactory.Y("ExecutionException", "Invalid query [{0}].", "<NULL>");
			}
			if (this.Parser.GetStatementType() == EvdeFen.Sql.StatementType.SELECT && this.Parser.GetStatement() == null) {
				throw ErrorFactory.Y("ExecutionException", "Invalid query [{0}].", this.Parser.GetOriginal());
			}
		}

		protected internal override void RefreshTable() {
			// cacheSettings is assigned only here, so ExecuteSelect depends on RefreshTable having
			// run first.
			this.cacheSettings = this.Connection.GetCacheSettings();
			if (this.access == null && this.session == null) {
				this.session = this.Connection.CreateSession(true);
				this.session.Connect();
			}
		}

		protected internal override EvdeFen.Sql.IResultSet ExecuteResult() {
			if (this.Parser.GetSelect() is EvdeFen.Sql.SqlSelectStatement) {
				return ExecuteSelect();
			}
			return ExecuteNonSelect();
		}

		protected internal override EvdeFen.Sql.IResultSet WrapResultSet(EvdeFen.Sql.IResultSet iResultSet) {
			EvdeFen.Sql.IResultSet wrapped = base.WrapResultSet(iResultSet);
			// The wrapped result set is handed to the connection's event hub together with the
			// table and the parser.
			this.Connection.GetEventHub().T(ResolveTableForParser(), this.Parser, wrapped);
			return wrapped;
		}

		private EvdeFen.Sql.IResultSet ExecuteNonSelect() {
			this.Statement = this.GetAccess().CreateStatement(new EvdeFen.Sql.SQLQuery(this.Parser, this.MaxRows, null, null));
			return this.GetAccess().ExecuteQuery(this.Statement, this.iva, this.Timeout);
		}

		private EvdeFen.Sql.IResultSet ExecuteSelect() {
			GetTableCache();
			// Throws when no source table produced column information, since wildcard expansion
			// needs it.
			if (this.sourceTables == null || this.sourceTables.f() == 0) {
				throw ErrorFactory.Y("ExecutionException", "Unable to get schema.");
			}
			this.expandedParser = WildcardExpander.ExpandStatement(this.Parser, this.sourceTables, null);
			EvdeFen.Sql.SqlParser.Normalize(this.expandedParser, (EvdeFen.Sql.IDataConnection)this.Connection, EvdeFen.Sql.NormalizationOption.BuildNormalizationOption(new string[] { "FormulaAlias" }));
			// expandedParser keeps the formula columns for the later rebuild, while selectParser
			// holds only the plain columns the store must return.
			EvdeFen.Sql.SqlParser selectParser = ExpandJsonFunctions(this.expandedParser);
			EvdeFen.Sql.SqlParser sqlParser = (EvdeFen.Sql.SqlParser)selectParser.Clone();
			sqlParser = NormalizeColumnNames(sqlParser, this.cacheSettings.e, this.cacheSettings.r);
			sqlParser = ApplyDefaultSchema(sqlParser, this.Connection.GetCacheSchema());
			this.Statement = this.GetAccess().CreateStatement(new EvdeFen.Sql.SQLQuery(sqlParser, 1, null, null));
			EvdeFen.Sql.IResultSet resultSet = null;
			resultSet = this.GetAccess().ExecuteQuery(this.Statement, this.iva, this.Timeout);
			EvdeFen.Sql.ColumnInfo[] columnInfoArr = null;
			// Failure to gather meta info is ignored, which leaves columnInfoArr null;
			// ColumnInfoResolver then falls back to the result set's own metadata.
			if (this.resolveMetaInfo) {
				try {
					ColumnMetaInfoProvider metaInfoProvider = new ColumnMetaInfoProvider((EvdeFen.Sql.IDataConnection)this.Connection, this.expandedParser.GetStatement());
					columnInfoArr = metaInfoProvider.GetMetaInfos().T(typeof (EvdeFen.Sql.ColumnInfo));
				}
				catch (Exception) {
				}
			}
			JsonFormulaBuilder formulaBuilder = new JsonFormulaBuilder();
			ColumnInfoResolver columnResolver = new ColumnInfoResolver(this.expandedParser.GetStatement().GetColumns(), selectParser.GetStatement().GetColumns(), columnInfoArr, resultSet.GetMetadata());
			return new ResultSetBuilder(this.Connection, resultSet).ApplyFilterAndSort(formulaBuilder, columnResolver, this.expandedParser.GetStatement(), true).GetResultSet();
		}

		private EvdeFen.Sql.IDataAccess GetAccess() {
			if (this.access != null) {
				return this.access;
			}
			return this.session;
		}

		/// <summary>
		/// Works on a clone, so the input keeps its formulas. For SELECT id, JSON_EXTRACT(doc,
		/// '$.a') the new column list is id, doc; the constant '$.a' is not a SqlColumn and is
		/// dropped.
		/// </summary>
		private static EvdeFen.Sql.SqlParser ExpandJsonFunctions(EvdeFen.Sql.SqlParser sqlParser) {
			EvdeFen.Sql.SqlParser sqlParser2 = (EvdeFen.Sql.SqlParser)sqlParser.Clone();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> sqlCollection = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = sqlParser.GetStatement().GetColumns();
			for (int i = 0; i < columns.Size(); i++) {
				EvdeFen.Sql.SqlColumn column = columns.Get(i);
				if (column is EvdeFen.Sql.SqlFormulaColumn) {
					EvdeFen.Sql.SqlFormulaColumn sqlFormulaColumn = (EvdeFen.Sql.SqlFormulaColumn)column;
					String columnName = sqlFormulaColumn.GetColumnName();
					EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlExpression> parameters = sqlFormulaColumn.GetParameters();
					bool keepColumn = true;
					for (int j = 0; j < JsonFunctionNames.Length; j++) {
						if (StringUtil.Iq(JsonFunctionNames[j], columnName)) {
							foreach (EvdeFen.Sql.SqlExpression sqlExpression in parameters) {
								if (sqlExpression is EvdeFen.Sql.SqlColumn) {
									sqlCollection.Add((EvdeFen.Sql.SqlColumn)sqlExpression);
								}
							}
							keepColumn = false;
						}
					}
					if (keepColumn) {
						sqlCollection.Add(column);
					}
				} else {
					sqlCollection.Add(column);
				}
			}
			sqlParser2.GetStatement().SetColumns(sqlCollection);
			return sqlParser2;
		}

		private static EvdeFen.Sql.SqlParser NormalizeColumnNames(EvdeFen.Sql.SqlParser sqlParser, int maxLength, bool keepVowels) {
			// Clones only when a length limit or vowel stripping applies; otherwise the same
			// parser is returned.
			if (maxLength > 0 || !keepVowels) {
				sqlParser = (EvdeFen.Sql.SqlParser)sqlParser.Clone();
				ColumnNameNormalizer normalizer = new ColumnNameNormalizer();
				normalizer.SetMaxLength(maxLength);
				normalizer.SetStripVowels(!keepVowels);
				normalizer.Modify(sqlParser);
			}
			return sqlParser;
		}

		private static EvdeFen.Sql.SqlParser ApplyDefaultSchema(EvdeFen.Sql.SqlParser sqlParser, String schema) {
			// An empty or null schema leaves the parser unchanged; otherwise a clone is given the
			// schema as its default, with no default catalog.
			if (!StringUtil.IsNullOrEmpty(schema)) {
				sqlParser = (EvdeFen.Sql.SqlParser)sqlParser.Clone();
				IdentifierTruncator truncator = new IdentifierTruncator();
				truncator.SetNameFlags(7);
				truncator.SetDefaultCatalog(null);
				truncator.SetDefaultSchema(schema);
				truncator.Modify(sqlParser);
			}
			return sqlParser;
		}
	}
}
