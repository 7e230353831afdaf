/*
 * Runs statements through the data access chain, on top of the paths chosen in QueryExecutionBase.
 * After the base refresh, RefreshTable normalizes literals and resolves pseudo columns using
 * metadata from the first RelationalDataAccess in the chain. ModifyQuery expands wildcards, folds
 * constant criteria, and sets Timeout to 2 for a false criterion or LIMIT 0. ExecuteDirect reuses
 * a stored statement when the query text is unchanged.
 */
using System;
using CData = EvdeFen;
using DataAccess;
namespace DataAccess {
internal class QueryExecutor3 : QueryExecutionBase {
	protected internal override void BeforeExecute() {
		// Binding is skipped when Connection.@is() is true; ModifyQuery binds again whenever the
		// statement object changes.
		if (!this.Connection.@is()) {
			this.BindParameters();
		}
	}

	protected internal override void RefreshTable() {
		base.RefreshTable();
		if (this.SourceFormats.i()) {
			return;
		}
		// Only statements of these kinds are processed. The GetNext chain is walked to the first
		// RelationalDataAccess and left there, whether or not metadata was found. Lookups are
		// keyed by table name alone, and exceptions are swallowed, so the pseudo-column modifier
		// may get partial or empty metadata.
		if (this.Parser.GetSelect() != null || this.Parser.GetInsert() != null || this.Parser.GetUpdate() != null || this.Parser.GetDelete() != null || this.Parser.GetUpsert() != null || this.Parser.GetGetDeleted() != null) {
			new SqlLiteralNormalizer(this.Host).Modify(this.Parser);
			CData.Sql.IDataAccess dataAccess = this.GetDataAccess();
			KeyValueMap<string, ColumnInfoCollection> tableNameMetadataMapping = new KeyValueMap<string, ColumnInfoCollection>();
			while (dataAccess != null) {
				if (dataAccess is RelationalDataAccess) {
					try {
						RelationalDataAccess sqlDataConnection = new RelationalDataAccess(this.Host, null);
						CData.Sql.SqlCollection<CData.Sql.SqlTable> sourceTables = CData.Sql.SqlUtilities.GetSourceTables(this.Parser.GetStatement());
						if (sourceTables != null) {
							foreach (CData.Sql.SqlTable sqlTable in sourceTables) {
								CData.Sql.ColumnInfo[] columns = sqlDataConnection.GetColumns(sqlTable.GetCatalog(), sqlTable.GetSchema(), sqlTable.GetName(), null);
								if (columns != null) {
									tableNameMetadataMapping.x(sqlTable.GetName(), new ColumnInfoCollection(columns));
								}
							}
						}
					} catch (Exception) {
					}
					break;
				}
				dataAccess = dataAccess.GetNext();
			}
			new SqlPseudoColumnModifier(this.Host, tableNameMetadataMapping).Modify(this.Parser);
		}
	}

	protected internal override CData.Sql.IResultSet WrapResultSet(CData.Sql.IResultSet e) {
		e = base.WrapResultSet(e);
		this.Host.HG().T(this.Table, this.Parser, e);
		return e;
	}

	protected internal override CData.Sql.IResultSet ExecuteDirect() {
		int num = this.GetTimeout();
		CData.Sql.IDataAccess dataAccess = this.GetDataAccess();
		// The stored Statement is reused only when a prepared result exists and its original query
		// text matches the current parser's under StringUtil.Iq. Otherwise a new query carrying
		// GetMetadata() under DataMetadata replaces Statement.
		if (this.Statement != null && this.PreparedResult != null && StringUtil.Iq(this.Statement.GetQuery().GetQuery().GetOriginal(), this.Parser.GetOriginal())) {
			return dataAccess.ExecuteQuery(this.Statement, this.iva, num);
		}
		CData.Sql.SQLQuery query = new CData.Sql.SQLQuery(this.Parser, this.GetMaxRows(), (string) null, (string) null);
		SqlFunctions.TypedHashtable<string, object> settings = new SqlFunctions.TypedHashtable<string, object>();
		settings.x("DataMetadata", this.GetMetadata());
		query.SetSettings(settings);
		this.Statement = this.CreateStatementWithContext(dataAccess, query);
		return dataAccess.ExecuteQuery(this.Statement, this.iva, num);
	}

	public override bool ModifyQuery() {
		// result tells the caller whether the statement was changed. The statement object is
		// captured before normalization, so any later replacement triggers BindParameters again.
		bool result = false;
		if (this.Parser.GetSelect() != null) {
			CData.Sql.SqlUtilities.CheckQuerySemantic(this.Parser.GetSelect());
		}
		CData.Sql.SqlStatement statement = this.Parser.GetStatement();
		this.Normalize(this.Parser);
		if (this.Table != null && !StringUtil.IsNullOrEmpty(this.Table.GetName()) && !this.Table.IsFunctionValueTable() && this.Host.yN(CData.Sql.DbOptions.ExpandAsteriskColumn, false) && !this.SourceFormats.i()) {
			CData.Sql.SqlParser sqlParser = WildcardExpander.ApplyMetaFilter(this.Parser, this);
			if (!sqlParser.Equals(this.Parser)) {
				result = true;
				this.ReplaceParser(sqlParser);
			}
		}
		// A criterion such as 1 = 0 evaluates false and sets Timeout to 2 while keeping the query.
		// One such as 1 = 1 evaluates true, so the criteria are removed and the parser is
		// replaced. A non-boolean result changes nothing.
		if (this.CanEvaluateCriteria()) {
			CData.Sql.SqlValue sqlValue = this.Parser.GetSelect().GetCriteria().Evaluate();
			if (sqlValue.GetValueType() == CData.Sql.SqlValueType.BOOLEAN) {
				if (!sqlValue.GetValueAsBool(true)) {
					this.Timeout = 2;
				} else {
					this.Parser.GetSelect().SetCriteria(null);
					this.ReplaceParser(this.Parser);
					result = true;
				}
			}
		}
		if (this.Parser.GetSelect() != null && this.Parser.GetSelect().GetLimit() == 0) {
			this.Timeout = 2;
		}
		if (statement != this.Parser.GetStatement()) {
			result = true;
			this.BindParameters();
		}
		result |= base.ModifyQuery();
		return result;
	}

	/// <summary>
	/// Returns false only for a select with no table or a no-table name, when the host lacks
	/// SupportNoTableQuery and SourceFormats.i() is false.
	/// </summary>
	public override bool UsesNormalization() {
		bool flag = this.Host.yN(CData.Sql.DbOptions.SupportNoTableQuery, false);
		if (!this.SourceFormats.i() && !flag && this.Parser.GetSelect() != null && (this.Parser.GetSelect().GetTable() == null || CData.Sql.SqlUtilities.IsNoTable(this.Parser.GetSelect().GetTable().GetName()))) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// Folding requires the host option (true by default), a select with criteria, a resolved table
	/// that is not a function value table, and criteria that report themselves evaluatable.
	/// </summary>
	private bool CanEvaluateCriteria() {
		if (!this.Host.yN(CData.Sql.DbOptions.AllowEvaluateCriteria, true)) {
			return false;
		}
		CData.Sql.SqlQueryStatement select = this.Parser.GetSelect();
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
} //end of root namespace
