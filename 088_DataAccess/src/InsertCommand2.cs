/*
 * Runs an INSERT statement using one of four strategies. It can run the parsed statement as is,
 * stage its VALUES rows into a table of the connection's bulk store and copy them with INSERT ...
 * SELECT, run one parameterized INSERT per row, or hand every row to a batch operation manager.
 * RefreshTable prepares the statement by binding parameters, rewriting the query, and checking
 * views and columns, then stores DetermineMode's choice in ExecutionMode, which ExecuteResult
 * dispatches on. When "UpdateLastResultInfo" is on, status rows go to the bulk store's results
 * table, and ReleaseLock empties or creates that table first. Column metadata is fetched once into
 * columnInfos; if fetching it throws and supportsInsertWithoutTable is set, columns are inferred
 * from the inserted values instead.
 */
using System;
using System.Text;
using EvdeFen.Sql;

namespace DataAccess {
	internal class InsertCommand2 : QueryExecutor {
		/// <summary>
		/// Strategy chosen by RefreshTable: 0 runs the statement directly, 1 stages rows and copies
		/// them, 3 uses the batch manager, and any other value (2 included) runs one INSERT per
		/// row.
		/// </summary>
		protected internal int ExecutionMode;
		/// <summary>
		/// Option key whose value can override the mode computed by GetInsertMode; see
		/// DetermineMode.
		/// </summary>
		protected internal DbOptions OptimizationOption;
		/// <summary>
		/// Filled on the first GetColumnMetadata call; later calls return this same array whatever
		/// metadata object they are given.
		/// </summary>
		protected internal ColumnInfo[] columnInfos;
		/// <summary>
		/// Only ever switched on, in ResolveTable; once set, each batch row's parameter collection
		/// is cleared right after AddBatch.
		/// </summary>
		protected internal bool preBuildParameters;
		/// <summary>
		/// Zero means not yet computed; GetBatchLimit fills it on demand.
		/// </summary>
		protected internal int batchLimit;
		protected internal bool supportsInsertWithoutTable;

		public InsertCommand2() {
			ExecutionMode = 0;
			OptimizationOption = DbOptions.InsertOptimizationBehavior;
		}

		public override void ResolveTable() {
			base.ResolveTable();
			this.supportsInsertWithoutTable = base.Connection.yN(DbOptions.SupportInsertWithoutCreateTable, false);
			if (StringUtil.Im(base.Connection.yX(DbOptions.OptimizationEtc, null), "PreBuildBatchParameters")) {
				preBuildParameters = true;
			}
		}

		public override void Close() {
			// Drops the SELECT's source table from the bulk store before the base close.
			// ExecuteSingleInsert may already have dropped it in its finally block, so the
			// existence check stops a second drop.
			if (HasInsertSelect() && ive) {
				BulkRowsTable bulkRows = base.Connection.rX();
				SqlTable sqlTable = GetInsertSourceTable();
				if (sqlTable != null && bulkRows.TableExists(sqlTable)) {
					bulkRows.DropTable(sqlTable);
				}
			}
			base.Close();
		}

		protected internal override IResultSet ExecuteResult() {
			// Values other than 0, 1 and 3 fall through to the one-INSERT-per-row path.
			if (ExecutionMode == 0) {
				return ExecuteSingleInsert();
			}
			if (ExecutionMode == 1) {
				return ExecuteBulkInsert();
			}
			if (ExecutionMode == 3) {
				return this.ExecuteBatchManager();
			}
			return ExecuteMultipleInserts();
		}

		protected internal IResultSet ExecuteSingleInsert() {
			IDataAccess dataAccess = GetDataAccess();
			IResultSet j = null;
			try {
				// Reuses the statement from an earlier run when both Statement and PreparedResult
				// exist. Otherwise it resolves the table, builds a new query with MaxRows and the
				// cache key, and stores the created statement in this.Statement.
				if (this.Statement != null && PreparedResult != null) {
					j = dataAccess.ExecuteQuery(this.Statement, iva, Timeout);
				}
				else {
					this.Table = ResolveTableForParser();
					SQLQuery sQLQuery = new SQLQuery(base.Parser, MaxRows, null, GetCacheKey());
					this.Statement = this.CreateStatementWithContext(dataAccess, sQLQuery);
					j = dataAccess.ExecuteQuery(this.Statement, iva, Timeout);
				}
			}
			catch (Exception e) {
				// On failure, the results table is reset and one status row is written: "false",
				// null, StringUtil.sw of the exception, null, "0", then nulls while row.f() is
				// below g. The original exception is always rethrown.
				if (base.Connection.Nd("UpdateLastResultInfo", false) && !HasInsertSelect()) {
					BulkRowsTable bulkRows = base.Connection.rX();
					ReleaseLock();
					int g = bulkRows.GetResultColumns().tG();
					ObjectList row = new ObjectList();
					row.Add("false");
					row.Add(null);
					row.Add(StringUtil.sw(e));
					row.Add(null);
					row.Add("0");
					while (row.f() < g) {
						row.Add(null);
					}
					bulkRows.UpdateRows(BulkRowsTable.ResultsTable, row);
				}
				throw;
			}
			finally {
				// Runs whether the insert succeeded or threw, so the SELECT's source table does
				// not outlive the statement.
				if (ive && HasInsertSelect()) {
					BulkRowsTable bulkRows = base.Connection.rX();
					SqlTable sqlTable = GetInsertSourceTable();
					if (sqlTable != null && bulkRows.TableExists(sqlTable)) {
						bulkRows.DropTable(sqlTable);
					}
				}
			}
			// If OnExecuted throws, the result set is closed before the exception propagates, and
			// any error from closing is ignored so the first one wins.
			try {
				OnExecuted();
				return j;
			}
			catch (Exception) {
				if (j != null) {
					try {
						j.Close();
					}
					catch (Exception) {
					}
				}
				throw;
			}
		}

		protected internal override void ApplyExecutionLimits() {
			// INSERT ... SELECT resets the results table before the base limits are applied.
			if (HasInsertSelect()) {
				ReleaseLock();
			}
			base.ApplyExecutionLimits();
		}

		protected internal override void BeforeExecute() {
			// Same guard as RefreshTable: no parameter binding when @is() is true.
			if (!base.Connection.@is()) {
				BindParameters();
			}
		}

		protected internal override void RefreshTable() {
			if (!base.Connection.@is()) {
				BindParameters();
				// ModifyQuery returns true when it rewrote the statement, so the target table is
				// resolved again from the new parse.
				if (ModifyQuery()) {
					this.Table = ResolveTableForParser();
				}
				if (ivf) {
					this.CheckNotView();
				}
				// Column checks run only when the option yields a non-empty list of check names.
				string[] array = base.Connection.yX(DbOptions.ValidateInsertColumns, null);
				if (array != null && array.Length != 0) {
					ValidateInsertColumns(base.Parser.GetInsert(), GetColumnMetadata(GetMetadata()), array);
				}
				// Type checks need the option on and iva present with size zero; a null iva skips
				// them.
				if (base.Connection.yN(DbOptions.ValidateColumnType, false) && iva != null && iva.Size() == 0) {
					ValidateColumnTypes(base.Parser.GetInsert(), GetColumnMetadata(GetMetadata()));
				}
				if (HasInsertSelect()) {
					SqlInsertStatement insert = base.Parser.GetInsert();
					// An explicit column list must match the SELECT's column count; for example,
					// INSERT INTO t (a, b) SELECT x FROM s fails with 2 against 1. An empty column
					// list skips the check.
					if (insert.GetColumns().Size() > 0 && insert.GetColumns().Size() != insert.GetSelect().GetColumns().Size()) {
						throw ErrorFactory.Y("Core", "Column count does not match value count.");
					}
				}
				// Kept last because the mode depends on the rewritten parser and on the checks
				// above having passed.
				ExecutionMode = DetermineMode();
			}
		}

		protected internal override void BeforePrepare() {
			base.BeforePrepare();
			// Read-only connections refuse the statement unless @is() is true.
			if (base.Connection.Nd("readonly", false) && !base.Connection.@is()) {
				throw ErrorFactory.Y("ExecuteException", "The read-only data source supports only SELECT queries.");
			}
			// With ivg set, a parsed INSERT is refused when Sd gives false for InsertFlag.
			if (ivg && !base.Connection.Sd(OperationNames.InsertFlag) && base.Parser.GetInsert() != null) {
				throw ErrorFactory.Y("InsertStatement", "The provider does not allow the \"{0}\" operation.", "INSERT");
			}
			// INSERT ... SELECT is accepted only when IsBatchMode is true.
			if (!base.Connection.@is() && HasInsertSelect() && !IsBatchMode()) {
				throw ErrorFactory.Y("", ErrorFactory.a("Batch operations are not supported."));
			}
		}

		protected internal override IResultSet WrapResultSet(IResultSet e) {
			// Captures the result into the connection's state. When "UpdateLastResultInfo" is on,
			// it writes one success row per captured result. It then returns a new result set that
			// carries only the affected-row count as its page size.
			e = base.WrapResultSet(e);
			ResultSetState state = base.Connection.HG();
			state.Capture(this.Table, base.Parser, e);
			int rowsAffected;
			if (base.Connection.Nd("UpdateLastResultInfo", false) && !HasInsertSelect()) {
				ReleaseLock();
				BulkRowsTable bulkRows = base.Connection.rX();
				ItemList2<ConnectionProperties2> results = state.GetLastResults();
				for (int i = 0; i < results.tG(); i++) {
					ConnectionProperties2 dataRow = results.yG(i);
					ObjectList row = new ObjectList();
					row.Add("true");
					row.Add(null);
					row.Add(null);
					row.Add(null);
					row.Add(string.Concat((object)state.GetResultIndex()));
					ItemList2<ColumnInfo> resultColumns = bulkRows.GetResultColumns();
					// The first five slots hold the fixed status values; each later results-table
					// column is filled by looking up its name in the captured row. A table with 7
					// columns therefore gets 2 looked-up values per row.
					for (int j = 5; j < resultColumns.tG(); j++) {
						row.Add(dataRow.dL(resultColumns.yG(j).GetColumnName()));
					}
					bulkRows.UpdateRows(BulkRowsTable.ResultsTable, row);
				}
			}
			// The wrapped result set is closed even when reading the count throws.
			try {
				rowsAffected = e.GetRowsAffected();
			}
			finally {
				e.Close();
			}
			return new ResultSetBuilder(base.Connection, null).SetPageSize(rowsAffected).GetResultSet();
		}

		public override bool ModifyQuery() {
			// Literal normalization runs only when @is() is false; "AllowNormalizeBitAsBool" also
			// gives the normalizer the table's column metadata.
			if (!base.Connection.@is()) {
				SqlLiteralNormalizer normalizer = new SqlLiteralNormalizer(base.Connection);
				if (base.Connection.Nd("AllowNormalizeBitAsBool", false)) {
					normalizer.SetColumnInfos(GetColumnMetadata(GetMetadata()));
				}
				if (normalizer.Modify(base.Parser)) {
					this.ReplaceParser(base.Parser);
				}
			}
			bool x = ExpandAsteriskSelect();
			// Uses the configured normalization options when UsesNormalization is true, otherwise
			// the defaults.
			NormalizationOption normalizationOption = NormalizationOption.BuildNormalizationOption(UsesNormalization() ? (string[])Host.Qv(DbOptions.NormalizationOptions) : NormalizationOption.DEFAULT_NORMALIZATIONS);
			base.NormalizeWith(base.Parser, normalizationOption);
			// The non-short-circuit | means base.ModifyQuery always runs, even after an earlier
			// step reported a change; the result is true if any step changed the query.
			return x | normalizationOption.NormalizeResolveObjectNames() | base.ModifyQuery();
		}

		protected internal virtual bool HasInsertSelect() {
			if (base.Parser != null && base.Parser.GetInsert() != null) {
				return base.Parser.GetInsert().GetSelect() != null;
			}
			return false;
		}

		protected internal virtual SqlTable GetInsertSourceTable() {
			if (base.Parser != null && base.Parser.GetInsert() != null && base.Parser.GetInsert().GetSelect() != null) {
				return base.Parser.GetInsert().GetSelect().GetTable();
			}
			return null;
		}

		protected internal virtual bool IsBatchMode() {
			// A BatchOperationMode matching "General" under Iq gives true without looking at the
			// statement. Otherwise the result is the Im test of the statement's own setting
			// against "BULK_INSERT".
			if (!StringUtil.Iq("General", base.Connection.AR(DbOptions.BatchOperationMode))) {
				return StringUtil.Im(base.Connection.Sc(base.Parser.GetStatement()), "BULK_INSERT");
			}
			return true;
		}

		/// <summary>
		/// For table t and columns a, b this yields INSERT INTO t (a, b) SELECT a, b FROM followed
		/// by the table built by SqlUtilities.BuildTempTable(t).
		/// </summary>
		protected internal virtual string BuildCopyStatement(SqlCollection<SqlColumn> e, ColumnInfo[] j) {
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			string text = sqlBuilder.BuildColumns(e);
			TextBuffer buffer = new TextBuffer();
			buffer.Append("INSERT INTO ").Append(sqlBuilder.BuildTable(this.Table)).Append(" (")
				.Append(text)
				.Append(") ")
				.Append("SELECT ")
				.Append(text)
				.Append(" FROM " + sqlBuilder.BuildTable(SqlUtilities.BuildTempTable(this.Table)));
			return buffer.ToString();
		}

		/// <summary>
		/// INSERT ... SELECT is always mode 0. Otherwise GetInsertMode's result stands unless the
		/// option names NONE, BULK, MULTIPLE or BATCH_MANAGER, and unrecognised values keep the
		/// computed mode. Example: three VALUES rows, no "General" mode, IsBatchMode false gives 2,
		/// and an option of "BULK" turns that into 1.
		/// </summary>
		protected internal int DetermineMode() {
			if (HasInsertSelect()) {
				return 0;
			}
			int num = GetInsertMode(GetMetadata(), base.Parser.GetStatement());
			string text = base.Connection.AR(OptimizationOption);
			if (!StringUtil.IsNullOrEmpty(text)) {
				if (StringUtil.Iq(text, "NONE")) {
					num = 0;
				}
				else if (StringUtil.Iq(text, "BULK")) {
					num = 1;
				}
				else if (StringUtil.Iq(text, "MULTIPLE")) {
					num = 2;
				}
				else if (StringUtil.Iq(text, "BATCH_MANAGER")) {
					num = 3;
				}
			}
			return num;
		}

		/// <summary>
		/// Non-INSERT statements and INSERTs with at most one VALUES row give 0. "General" is
		/// tested before IsBatchMode, so mode 1 here comes only from the statement-level
		/// "BULK_INSERT" test.
		/// </summary>
		protected internal virtual int GetInsertMode(IDataMetadata e, SqlStatement j) {
			if (j is SqlInsertStatement) {
				if (((SqlInsertStatement)j).GetValues().Size() <= 1) {
					return 0;
				}
				if (StringUtil.Iq("General", base.Connection.AR(DbOptions.BatchOperationMode))) {
					return 3;
				}
				if (IsBatchMode()) {
					return 1;
				}
				return 2;
			}
			return 0;
		}

		protected internal void CheckNotView() {
			// Skipped when Sx is true for AllowUpdateView or no table is resolved; any view
			// metadata returned for the table counts as a view.
			if (!base.Connection.Sx(DbOptions.AllowUpdateView) && this.Table != null) {
				TableInfo[] array = GetViewInfo(GetMetadata());
				if (array != null && array.Length != 0) {
					throw ErrorFactory.Y("Statement", "Views cannot be inserted, updated or deleted.");
				}
			}
		}

		protected internal virtual int GetBatchLimit() {
			// If QueryTracker.Y returns 0, the field stays 0 and the value is fetched again on
			// every call.
			if (batchLimit == 0) {
				batchLimit = QueryTracker.Y(base.Connection, 1);
			}
			return batchLimit;
		}

		protected internal override ColumnInfo[] GetColumnMetadata(IDataMetadata e) {
			if (columnInfos == null) {
				// Needs this.Table to be resolved on the first call, because it supplies the
				// catalog, schema and name.
				columnInfos = e.GetColumnMetadata(this.Table.GetCatalog(), this.Table.GetSchema(), this.Table.GetName());
			}
			return columnInfos;
		}

		/// <summary>
		/// Renders the statement back to SQL and parses it again, so normalizing and binding work
		/// on a fresh tree rather than the caller's. It also replaces this.Statement.
		/// </summary>
		protected internal IResultSet ExecuteSelectInsert(SqlParser e, QueryParameterCollection j) {
			SqlStatement statement = e.GetStatement();
			e = SqlParser.Parse(SqlBuilder.CreateBuilder().Build(statement));
			Normalize(e);
			if (j != null && j.Size() > 0) {
				this.BindValues(e, j, Host.rB());
			}
			IDataAccess dataAccess = GetDataAccess();
			SQLQuery sQLQuery = new SQLQuery(e, GetMaxRows(), null, null);
			this.Statement = this.CreateStatementWithContext(dataAccess, sQLQuery);
			return dataAccess.ExecuteQuery(this.Statement, j, GetTimeout());
		}

		/// <summary>
		/// Leaves an empty results table, either by clearing the existing one or by creating it.
		/// </summary>
		protected internal void ReleaseLock() {
			BulkRowsTable bulkRows = base.Connection.rX();
			if (bulkRows.TableExists(BulkRowsTable.ResultsTable)) {
				bulkRows.ClearRows(BulkRowsTable.ResultsTable);
			}
			else {
				bulkRows.CreateResultsTable();
			}
		}

		/// <summary>
		/// The insert's own result set is discarded; the count and any error come from the rows it
		/// left in the results table.
		/// </summary>
		protected internal IResultSet ExecuteWithRowCount(SqlParser e, QueryParameterCollection j) {
			ReleaseLock();
			ExecuteSelectInsert(e, j);
			ResultReader reader = base.Connection.rX().OpenReader(BulkRowsTable.ResultsTable);
			int i = 0;
			int num = reader.GetOrdinal("Success");
			int num2 = reader.GetOrdinal("AffectedRows");
			int num3 = reader.GetOrdinal("ErrorMessage");
			int num4 = reader.GetOrdinal("ErrorStatusCode");
			while (reader.MoveNext()) {
				// A success row adds its num5 when positive and 1 otherwise, so successes
				// reporting 3 and 0 give a total of 4.
				int num5 = StringUtil.Kh(reader.GetString(num2), 1);
				if (StringUtil.Id(reader.GetString(num), false)) {
					i += ((num5 > 0) ? num5 : 1);
					continue;
				}
				// The first failure row ends reading and throws. Its code comes from II with
				// "BatchException", and its message falls back to a generic one when ErrorMessage
				// is empty.
				string text = StringUtil.II(reader.GetString(num4), "BatchException");
				string text2 = reader.GetString(num3);
				if (StringUtil.IsNullOrEmpty(text2)) {
					throw ErrorFactory.Y(text, "An unknown exception occurred.");
				}
				throw ErrorFactory.Y(text, text2);
			}
			return new ResultSetBuilder(base.Connection, null).SetPageSize(i).GetResultSet();
		}

		/// <summary>
		/// Catalog and schema come from the table when set, otherwise from the host; empty host
		/// values become null before the view lookup.
		/// </summary>
		protected internal TableInfo[] GetViewInfo(IDataMetadata e) {
			if (this.Table == null) {
				return null;
			}
			string text;
			if (!StringUtil.IsNullOrEmpty(this.Table.GetCatalog())) {
				text = this.Table.GetCatalog();
			}
			else {
				text = this.Host.GetCatalogName();
				if (text != null && text.Length == 0) {
					text = null;
				}
			}
			string text2;
			if (!StringUtil.IsNullOrEmpty(this.Table.GetSchema())) {
				text2 = this.Table.GetSchema();
			}
			else {
				text2 = this.Host.GetSchemaName();
				if (text2 != null && text2.Length == 0) {
					text2 = null;
				}
			}
			return e.GetViewMetadata(text, text2, this.Table.GetName());
		}

		private IResultSet ExecuteBatchManager() {
			IBatchOperationMgr iBatchOperationMgr = base.Connection.SS(base.Parser.GetStatement());
			SqlInsertStatement insert = base.Parser.GetInsert();
			SqlCollection<SqlColumn> columns = insert.GetColumns();
			ColumnInfo[] array = null;
			try {
				array = GetColumnMetadata(GetMetadata());
			}
			catch (Exception ex) {
				if (!this.supportsInsertWithoutTable) {
					throw ex;
				}
				try {
					array = this.BuildColumnsFromValues(insert.GetColumns());
				}
				catch (Exception) {
					throw ex;
				}
			}
			// Matching is positional: the k-th value takes the k-th column's name and the k-th
			// matched metadata's data type.
			ColumnInfo[] array2 = MatchColumns(columns, array);
			SqlCollection<SqlExpression[]> values = insert.GetValues();
			TextBuffer buffer = new TextBuffer();
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			buffer.Append("INSERT INTO ").Append(this.Table.GetFullName()).Append(" (")
				.Append(sqlBuilder.BuildColumns(columns))
				.Append(") VALUES (");
			for (int i = 0; i < columns.Size(); i++) {
				if (i != 0) {
					buffer.Append(", ");
				}
				buffer.Append("@" + columns.Get(i).GetColumnName());
			}
			buffer.Append(")");
			SqlParser sqlParser = SqlParser.Parse(buffer.ToString());
			int num = 0;
			int num2 = values.Size();
			for (int j = 0; j < num2; j++) {
				QueryParameterCollection queryParameterCollection = new QueryParameterCollection(num2);
				SqlExpression[] array3 = values.Get(j);
				for (int k = 0; k < array3.Length; k++) {
					object originalValue = array3[k].Evaluate().GetOriginalValue();
					queryParameterCollection.Add(new QueryParameter(columns.Get(k).GetColumnName(), array2[k].GetDataType(), originalValue));
				}
				iBatchOperationMgr.AddBatch(null, sqlParser, queryParameterCollection);
				// Each processed row is released from the statement as it goes, and the list is
				// emptied once all are queued.
				values.Set(j, null);
				if (preBuildParameters) {
					queryParameterCollection.Clear();
				}
			}
			values.Clear();
			try {
				int[] array4 = iBatchOperationMgr.ExecuteBatch();
				if (array4 != null) {
					for (int l = 0; l < array4.Length; l++) {
						Exception batchError = iBatchOperationMgr.GetBatchError(l);
						if (batchError == null) {
							num += array4[l];
							continue;
						}
						throw batchError;
					}
				}
			}
			finally {
				iBatchOperationMgr.ClearBatch();
			}
			return new ResultSetBuilder(base.Connection, null).SetPageSize(num).GetResultSet();
		}

		/// <summary>
		/// Creates a table in the bulk store under the target table's name with the matched
		/// columns, fills it with every VALUES row, and copies it with BuildCopyStatement through
		/// ExecuteWithRowCount. The finally block drops that table and releases the store's
		/// resources even when a row is rejected.
		/// </summary>
		private IResultSet ExecuteBulkInsert() {
			SqlInsertStatement insert = base.Parser.GetInsert();
			SqlTable sqlTable = this.Table;
			SqlCollection<SqlColumn> columns = insert.GetColumns();
			BulkRowsTable bulkRows = base.Connection.rX();
			CoreTypeConverter converter = base.Connection.rN();
			ColumnInfo[] array = null;
			try {
				array = GetColumnMetadata(GetMetadata());
			}
			catch (Exception ex) {
				if (!this.supportsInsertWithoutTable) {
					throw ex;
				}
				try {
					array = this.BuildColumnsFromValues(insert.GetColumns());
				}
				catch (Exception) {
					throw ex;
				}
			}
			try {
				bulkRows.CreateTable(sqlTable, MatchColumns(insert.GetColumns(), array));
				SqlCollection<SqlExpression[]> values = insert.GetValues();
				for (int i = 0; i < values.Size(); i++) {
					SqlExpression[] array2 = values.Get(i);
					ObjectList row = new ObjectList();
					for (int j = 0; j < array2.Length; j++) {
						// Only literal values can be staged; any other expression throws, naming
						// the column at that position.
						if (!(array2[j] is SqlValueExpression)) {
							throw ErrorFactory.Y("Core", "Invalid value for the insert column '{0}'", columns.Get(j).GetColumnName());
						}
						SqlValue sqlValue = array2[j].Evaluate();
						// NULL literals are stored as QueryTracker.S of null and the batch limit.
						if (sqlValue.GetValueType() == SqlValueType.NULL) {
							row.Add(QueryTracker.S(null, GetBatchLimit()));
						}
						else {
							// Stream values are stored unchanged; all other values go through the
							// connection's converter.
							if (sqlValue.GetOriginalValue() is StreamWrapper) {
								row.Add(sqlValue.GetOriginalValue());
								continue;
							}
							row.Add((object)converter.FormatForOutput(sqlValue.GetOriginalValue()));
						}
					}
					bulkRows.UpdateRows(sqlTable, row);
				}
				return ExecuteWithRowCount(SqlParser.Parse(BuildCopyStatement(columns, null)), null);
			}
			finally {
				bulkRows.DropTable(sqlTable);
				bulkRows.ReleaseResources();
			}
		}

		/// <summary>
		/// Runs a separate statement per VALUES row, parsed fresh from the same text each time, and
		/// sums the affected rows. When a row throws, the rows before it have already run and the
		/// exception propagates.
		/// </summary>
		private IResultSet ExecuteMultipleInserts() {
			SqlInsertStatement insert = base.Parser.GetInsert();
			SqlCollection<SqlColumn> columns = insert.GetColumns();
			ColumnInfo[] array = null;
			try {
				// Unlike the other paths, MatchColumns sits inside the try here, so a failure
				// while matching also triggers the inferred-column fallback.
				array = MatchColumns(columns, GetColumnMetadata(GetMetadata()));
			}
			catch (Exception ex) {
				if (!this.supportsInsertWithoutTable) {
					throw ex;
				}
				try {
					array = this.BuildColumnsFromValues(columns);
				}
				catch (Exception) {
					throw ex;
				}
			}
			SqlCollection<SqlExpression[]> values = insert.GetValues();
			TextBuffer buffer = new TextBuffer();
			SqlBuilder sqlBuilder = SqlBuilder.CreateBuilder();
			buffer.Append("INSERT INTO ").Append(this.Table.GetFullName()).Append(" (")
				.Append(sqlBuilder.BuildColumns(columns))
				.Append(") VALUES (");
			for (int i = 0; i < columns.Size(); i++) {
				if (i != 0) {
					buffer.Append(", ");
				}
				buffer.Append("@" + columns.Get(i).GetColumnName());
			}
			buffer.Append(")");
			int num = 0;
			for (int j = 0; j < values.Size(); j++) {
				SqlExpression[] array2 = values.Get(j);
				QueryParameterCollection queryParameterCollection = new QueryParameterCollection();
				for (int k = 0; k < array2.Length; k++) {
					object originalValue = array2[k].Evaluate().GetOriginalValue();
					queryParameterCollection.Add(new QueryParameter(columns.Get(k).GetColumnName(), array[k].GetDataType(), originalValue));
				}
				IResultSet iResultSet = null;
				try {
					iResultSet = ExecuteSelectInsert(SqlParser.Parse(buffer.ToString()), queryParameterCollection);
					num += iResultSet.GetRowsAffected();
				}
				finally {
					if (iResultSet != null) {
						iResultSet.Close();
					}
				}
			}
			return new ResultSetBuilder(base.Connection, null).SetPageSize(num).GetResultSet();
		}

		/// <summary>
		/// With FlexibleSchema on, each SQL column becomes a new ColumnInfo from its name and
		/// alias, and the metadata is ignored. Otherwise every metadata column whose name matches
		/// under Iq is appended, in SQL column order. A name with no match adds nothing, and a
		/// repeated match adds every copy.
		/// </summary>
		private ColumnInfo[] MatchColumns(SqlCollection<SqlColumn> e, ColumnInfo[] j) {
			bool flag = base.Connection.yN(DbOptions.FlexibleSchema, false);
			ColumnInfoCollection matched = new ColumnInfoCollection();
			foreach (SqlColumn sqlColumn in e) {
				if (!flag) {
					ColumnInfo[] array = j;
					foreach (ColumnInfo columnInfo in array) {
						if (StringUtil.Iq(sqlColumn.GetColumnName(), columnInfo.GetColumnName())) {
							matched.f(columnInfo);
						}
					}
				}
				else {
					matched.f(new ColumnInfo(sqlColumn.GetColumnName(), sqlColumn.GetAlias()));
				}
			}
			return matched.GetCount();
		}

		/// <summary>
		/// Each column's value expression is evaluated to get its data type, and the size is the
		/// descriptor's default for that type. The table name and the column name each fill both of
		/// their fields.
		/// </summary>
		private ColumnInfo[] BuildColumnsFromValues(SqlCollection<SqlColumn> e) {
			ColumnInfoCollection built = new ColumnInfoCollection();
			DataTypeDescriptor descriptor = base.Connection.iq();
			for (int i = 0; i < e.Size(); i++) {
				SqlColumn sqlColumn = e.Get(i);
				SqlValue sqlValue = sqlColumn.GetValueExpr().Evaluate();
				string tableName = sqlColumn.GetTableName();
				string columnName = sqlColumn.GetColumnName();
				built.f(new ColumnInfo(tableName, tableName, columnName, columnName, sqlValue.GetDataType(), descriptor.GetDefaultColumnSize(sqlValue.GetDataType())));
			}
			return built.GetCount();
		}

		private void OnExecuted() {
		}

		/// <summary>
		/// Only INSERT ... SELECT * is changed. If ApplyMetaFilter yields a SELECT that is no
		/// longer an asterisk query, it replaces the statement's SELECT and true is returned.
		/// </summary>
		private bool ExpandAsteriskSelect() {
			bool result = false;
			SqlStatement statement = base.Parser.GetStatement();
			if (statement is SqlInsertStatement && ((SqlInsertStatement)statement).GetSelect() != null && ((SqlInsertStatement)statement).GetSelect().IsAsteriskQuery()) {
				SqlParser sqlParser = WildcardExpander.ApplyMetaFilter(new SqlParser(((SqlInsertStatement)statement).GetSelect()), this);
				result = !sqlParser.GetSelect().IsAsteriskQuery();
				if (result) {
					((SqlInsertStatement)base.Parser.GetStatement()).SetSelect(sqlParser.GetSelect());
				}
			}
			return result;
		}

		/// <summary>
		/// p turns on the checks by name: "ReadOnly", "Nullable" and "NotExists". Each inserted
		/// column is compared with every metadata column of the same name. The null check fires
		/// only when the evaluated value is == to GetNullValueInstance().
		/// </summary>
		private static void ValidateInsertColumns(SqlInsertStatement e, ColumnInfo[] j, string[] p) {
			if (e == null || j == null) {
				return;
			}
			bool flag = StringUtil.IG(p, "ReadOnly") > -1;
			bool flag2 = StringUtil.IG(p, "Nullable") > -1;
			bool flag3 = StringUtil.IG(p, "NotExists") > -1;
			foreach (SqlColumn sqlColumn in e.GetColumns()) {
				bool flag4 = false;
				ColumnInfo[] array = j;
				foreach (ColumnInfo columnInfo in array) {
					if (StringUtil.Iq(sqlColumn.GetColumnName(), columnInfo.GetColumnName())) {
						flag4 = true;
						if (flag && columnInfo.GetIsReadonly()) {
							throw ErrorFactory.Y("ReadOnlyException", "Column [{0}] could not be inserted. This column is read-only.", sqlColumn.GetColumnName());
						}
						if (flag2 && !columnInfo.GetIsNullable() && sqlColumn.GetValueExpr().Evaluate() == SqlValue.GetNullValueInstance()) {
							throw ErrorFactory.Y("NullableException", "Column [{0}] could not be inserted. This column can`t be null.", sqlColumn.GetColumnName());
						}
					}
				}
				if (flag3 && !flag4) {
					throw ErrorFactory.Y("NotExistsException", "Column [{0}] could not be inserted. This column doesn't exist.", sqlColumn.GetColumnName());
				}
			}
		}

		/// <summary>
		/// For each statement column, the first metadata column with the same name is checked
		/// against the kind of its evaluated value, and kinds without a case pass. Type 13 is
		/// rejected for NUMBER but accepted for every other listed kind. For STRING, types 17, 5
		/// and 6 pass only when TableNameParser.i of the expression is false.
		/// </summary>
		protected internal static void ValidateColumnTypes(SqlStatement e, ColumnInfo[] j) {
			if (e == null || j == null) {
				return;
			}
			foreach (SqlColumn sqlColumn in e.GetColumns()) {
				ColumnInfo[] array = j;
				foreach (ColumnInfo columnInfo in array) {
					if (!StringUtil.Iq(sqlColumn.GetColumnName(), columnInfo.GetColumnName())) {
						continue;
					}
					SqlExpression valueExpr = sqlColumn.GetValueExpr();
					SqlValue sqlValue = valueExpr.Evaluate();
					SqlValueType valueType = sqlValue.GetValueType();
					int dataType = columnInfo.GetDataType();
					switch (valueType) {
					case SqlValueType.NUMBER:
						if ((!TypeNames.b(dataType) && !TypeNames.J(dataType)) || 13 == dataType) {
							throw ErrorFactory.Y("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", sqlValue.GetValueAsString(null), columnInfo.GetColumnName(), TypeNames.f(dataType));
						}
						break;
					case SqlValueType.STRING:
						if (16 != dataType && 23 != dataType && 9 != dataType && 13 != dataType && (TableNameParser.i(valueExpr) || (17 != dataType && 5 != dataType && 6 != dataType))) {
							throw ErrorFactory.Y("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", sqlValue.GetValueAsString(null), columnInfo.GetColumnName(), TypeNames.f(dataType));
						}
						break;
					case SqlValueType.BOOLEAN:
						if (3 != dataType && 13 != dataType) {
							throw ErrorFactory.Y("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", sqlValue.GetValueAsString(null), columnInfo.GetColumnName(), TypeNames.f(dataType));
						}
						break;
					case SqlValueType.BINARY:
						if (1 != dataType && 1 != dataType && 1 != dataType && 1 != dataType && 13 != dataType) {
							throw ErrorFactory.Y("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", sqlValue.GetValueAsString(null), columnInfo.GetColumnName(), TypeNames.f(dataType));
						}
						break;
					case SqlValueType.DATETIME:
						if (17 != dataType && 5 != dataType && 6 != dataType && 13 != dataType) {
							throw ErrorFactory.Y("", "Can not insert or update the illegal value '{0}' to the column '{1}({2})'.", sqlValue.GetValueAsString(null), columnInfo.GetColumnName(), TypeNames.f(dataType));
						}
						break;
					}
					// Stops after the first metadata column with a matching name.
					break;
				}
			}
		}
	}
}
