/*
 * Base for providers that fetch a query's rows page by page through the abstract FetchPage and
 * cache the first usable page as the result. GetRows skips empty pages while IsFinished() returns
 * true, splits leading rows marked "@isschema" from data rows, builds column metadata when
 * QueryRewriter.z holds, and trims the result by flag options. Failures matched against
 * InternalException can become an empty result, with the error kept for GetException. Prepare
 * clears the cached result and the state store so the next GetRows fetches again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EvdeFen.Sql;
namespace SqlFunctions {
	internal abstract class PageProviderBase : IRecordStatus, IPageProvider, IIdentifierSink {
		protected internal DataAccessBase executionContext;
		protected internal ProviderConnection2 connectionContext;
		protected internal SynchronizedHashtable propertyBag;
		protected internal ConnectionProperties services;
		protected internal object state;
		protected internal IDataStatement statement;
		protected internal SQLQuery query;
		protected internal int flags;
		protected internal int retryCount;
		protected internal long elapsedTicks;
		protected internal long startTime;
		protected internal System.Exception error;
		/// <summary>
		/// Set once GetRows has settled on a page; after that, GetRows takes the shorter path that
		/// skips splitting and metadata.
		/// </summary>
		protected internal bool finished;
		/// <summary>
		/// Cached page returned by GetRows; null makes the next GetRows fetch again.
		/// </summary>
		protected internal ItemList<DataRow2> result;
		protected internal ItemList<DataRow2> schemaResult;
		/// <summary>
		/// Column metadata built by BuildSchemaInfo and exposed through GetResult; set to null when
		/// rows carry schema markers.
		/// </summary>
		protected internal ColumnInfoCollection schemaInfo;
		protected internal Queue<string> pendingMessages;
		protected internal PageProviderBase(DataAccessBase executionContext, ProviderConnection2 connectionContext, ConnectionProperties services, SynchronizedHashtable propertyBag, IDataStatement statement, SQLQuery query, object state, int flags) {
			this.executionContext = executionContext;
			this.connectionContext = connectionContext;
			this.propertyBag = propertyBag;
			this.statement = statement;
			this.query = query;
			this.flags = flags;
			this.services = services;
			this.state = state;
			this.finished = false;
			this.startTime = SystemHelpers.NowUnixMillis();
			this.pendingMessages = new Queue<string>();
			// Runs before any subclass constructor body, so the registered "pageprovider" object
			// is not yet fully constructed.
			this.services.SetRawProperty("pageprovider", this);
		}
		/// <summary>
		/// Returns the leading schema rows that GetRows split off, or null before any split.
		/// </summary>
		public ItemList<DataRow2> GetFailed() {
			return this.schemaResult;
		}
		public ColumnInfoCollection GetResult() {
			return this.schemaInfo;
		}
		public ItemList<DataRow2> GetRows() {
			if (this.result != null) {
				return this.result;
			}
			ItemList<DataRow2> rows = null;
			try {
				rows = this.FetchPage();
			} catch (ProviderException ex) {
				// A matched exception becomes an empty page, with the error kept for GetException,
				// only when the ThrowsKeyNotFound option is off; otherwise it propagates
				// unchanged.
				if (StringUtil2.QP(ex, typeof(InternalException)) && (!this.connectionContext.GetBoolOption("ThrowsKeyNotFound", false))) {
					rows = new ItemList<DataRow2>();
					this.error = ex;
				}
				else {
					throw;
				}
			}
			// Taken on later calls, for example after Prepare. Here only empty pages are skipped,
			// nothing is split or rebuilt, and a fetch failure is not caught.
			if (this.finished) {
				while (((rows == null) || (rows.CM() == 0)) && this.IsFinished()) {
					rows = this.FetchPage();
				}
				this.result = rows;
				return this.result;
			}
			while (!this.finished) {
				if (QueryRewriter.z(this.query, this.connectionContext)) {
					SqlTable table = null;
					// Without a parsed statement the original text is tokenized. Only names with
					// at least three parts give a table, built from the name alone; anything else
					// falls back to "DUMMY".
					if (this.query.GetQuery().GetStatement() == null) {
						SqlTable parsed = AliasHelper.Y(new SqlTokenizer(this.query.GetQuery().GetOriginal()));
						if (parsed.GetParts().Length >= 3) {
							table = new EvdeFen.Sql.SqlTable(parsed.GetName());
						}
					}
					else {
						table = this.query.GetQuery().GetStatement().GetTable();
					}
					if (table == null) {
						table = new EvdeFen.Sql.SqlTable("DUMMY");
					}
					// Metadata is built only when no row is marked as schema.
					if (this.HasSchemaRows(rows)) {
						this.schemaInfo = null;
					}
					else {
						this.schemaInfo = this.BuildSchemaInfo(table.GetCatalog(), table.GetSchema(), table.GetName(), rows);
					}
					// Option 2 yields an empty result. Option 8 keeps only the first row and
					// leaves result unchanged on an empty page. Otherwise all rows are kept. The
					// same choice repeats in the two branches below.
					if (FlagHelpers.HasOption2(this.flags)) {
						this.result = new ItemList<DataRow2>();
					}
					else {
						if (FlagHelpers.HasOption8(this.flags)) {
							if ((rows != null) && (rows.CM() > 0)) {
								ItemList<DataRow2> firstRow = new ItemList<DataRow2>();
								firstRow.Add(rows.hx(0));
								this.result = firstRow;
							}
						}
						else {
							this.result = rows;
						}
					}
				}
				else {
					if (this.HasSchemaRows(rows)) {
						// Unmarked rows before the first marked one don't end the schema run: [S,
						// S, D, S] gives schema [S, S] and data [D, S], while [D, S, D] gives
						// schema [S] and data [D, D].
						var inSchema = true;
						this.schemaResult = new ItemList<DataRow2>();
						ItemList<DataRow2> dataRows = new ItemList<DataRow2>();
						for (var i = 0; i < rows.CM(); i++) {
							DataRow2 row = rows.hx(i);
							if (inSchema && (row.UM("@isschema") != null)) {
								this.schemaResult.Add(row);
							}
							else {
								if (this.schemaResult.CM() > 0) {
									inSchema = false;
								}
								dataRows.Add(row);
							}
						}
						if (FlagHelpers.HasOption2(this.flags)) {
							this.result = new ItemList<DataRow2>();
						}
						else {
							if (FlagHelpers.HasOption8(this.flags)) {
								if ((dataRows != null) && (dataRows.CM() > 0)) {
									ItemList<DataRow2> firstRow = new ItemList<DataRow2>();
									firstRow.Add(dataRows.hx(0));
									this.result = firstRow;
								}
							}
							else {
								this.result = dataRows;
							}
						}
					}
					else {
						if (FlagHelpers.HasOption2(this.flags)) {
							this.result = new ItemList<DataRow2>();
						}
						else {
							if (FlagHelpers.HasOption8(this.flags)) {
								if ((rows != null) && (rows.CM() > 0)) {
									ItemList<DataRow2> firstRow = new ItemList<DataRow2>();
									firstRow.Add(rows.hx(0));
									this.result = firstRow;
								}
							}
							else {
								this.result = rows;
							}
						}
					}
				}
				// A non-empty page ends the loop. An empty one triggers another fetch while
				// IsFinished() is true, and the same processing then runs on the new page.
				if ((rows != null) && (rows.CM() > 0)) {
					this.finished = true;
				}
				else {
					if (this.IsFinished()) {
						rows = this.FetchPage();
					}
					else {
						this.finished = true;
					}
				}
			}
			return this.result;
		}
		/// <summary>
		/// Runs one Step of a RetryingRequestExecutor and throws the first recorded error, if any;
		/// records are not returned.
		/// </summary>
		protected internal static void ExecuteLoader(ProviderConnection2 connection, IReaderStepper stepper) {
			RetryingRequestExecutor executor = new RetryingRequestExecutor(connection, stepper);
			executor.Step();
			ItemList<ExecutionError> errors = executor.GetRecordedErrors();
			if (errors.CM() > 0) {
				throw errors.hx(0);
			}
		}
		/// <summary>
		/// Does not call Step itself; throws the first recorded error, otherwise returns the
		/// executor's records.
		/// </summary>
		protected internal ItemList<DataRow2> CollectResult(RetryingRequestExecutor executor) {
			ItemList<DataRow2> records = executor.GetRecords();
			ItemList<ExecutionError> errors = executor.GetRecordedErrors();
			if (errors.CM() > 0) {
				throw errors.hx(0);
			}
			return records;
		}
		/// <summary>
		/// Copies every key and value into a new table; a null source gives an empty table rather
		/// than null.
		/// </summary>
		protected internal static SynchronizedHashtable CloneProperties(SynchronizedHashtable source) {
			if (source == null) {
				return new SynchronizedHashtable();
			}
			SynchronizedHashtable copy = new SynchronizedHashtable();
			ItemEnumerator keys = source.GetKeyReader();
			while (keys.lA()) {
				object key = keys.lV();
				copy.Put(key, source.GetValue(key));
			}
			return copy;
		}
		public virtual void Prepare() {
			if (this.result != null) {
				this.result = null;
			}
			// Calls ClearAll on the "statestore" service when it is present.
			INamedLocks stateStore = (INamedLocks)this.services.UR("statestore");
			if (stateStore != null) {
				stateStore.ClearAll();
			}
		}
		public System.Exception GetException() {
			return this.error;
		}
		protected internal bool HasSchemaRows(ItemList<DataRow2> rows) {
			if ((rows != null) && (rows.CM() > 0)) {
				for (var i = 0; i < rows.CM(); i++) {
					DataRow2 row = rows.hx(i);
					try {
						if (row.UM("@isschema") != null) {
							return true;
						}
					} catch (ProviderException) {
					}
				}
			}
			return false;
		}
		/// <summary>
		/// Columns come first from procedure parameters with type code 6, which keep their own
		/// sizes, ordinals and types. Then they come from the first row's attributes in sorted
		/// order if that row is a record, else from the names in every row. These added columns are
		/// all "string" with size "2000" and positions counted from 0, and names already present
		/// are skipped.
		/// </summary>
		private ColumnInfoCollection BuildSchemaInfo(string catalog, string schema, string tableName, ItemList<DataRow2> rows) {
			ProcedureParameterCollection parameters = this.connectionContext.GetProcedureParameterList(catalog, schema, tableName);
			ItemList<ColumnInfo> columns = new ItemList<ColumnInfo>();
			var names = new ItemList<string>();
			if (((ComparableList<SpParameterInfo>)parameters).a() > 0) {
				for (var i = 0; i < ((ComparableList<SpParameterInfo>)parameters).a(); i++) {
					if (parameters.GetParamTypeAt(i) == 6) {
						var paramCatalog = parameters.GetCatalogNameAt(i);
						var paramSchema = parameters.GetSchemaNameAt(i);
						var procedureName = parameters.GetProcedureNameAt(i);
						var parameterName = parameters.GetParameterNameAt(i);
						var columnSize = parameters.GetColumnSizeAt(i);
						var ordinal = parameters.GetOrdinalAt(i);
						var typeName = SqlMetadataHelpers.CodeToTypeName(parameters.GetDataTypeAt(i));
						columns.Add(SqlMetadataHelpers.CreateColumn(paramCatalog, paramSchema, procedureName, parameterName, string.Concat(columnSize), ordinal, typeName, false, true, null, "", "", "", false, null, false));
						names.Add(parameterName);
					}
				}
			}
			// A null catalog or schema falls back to the connection's own names for the added
			// columns.
			var catalogName = catalog;
			if (catalogName == null) {
				catalogName = this.connectionContext.GetCatalogName();
			}
			var schemaName = schema;
			if (schemaName == null) {
				schemaName = this.connectionContext.GetSchemaName();
			}
			var position = 0;
			Hashtable attributes = null;
			if ((rows != null) && (rows.CM() > 0) && ((MirorelItemAdapter)rows.hx(0)).IsRecord()) {
				attributes = ((MirorelItemAdapter)rows.hx(0)).GetAttributes();
			}
			if (attributes != null) {
				HashtableComparer sorted = new HashtableComparer(attributes);
				sorted.i();
				for (var i = 0; i < sorted.a(); i++) {
					var attributeName = sorted.Y(i);
					if (!this.ContainsName(names, attributeName)) {
						columns.Add(SqlMetadataHelpers.CreateColumn(catalogName, schemaName, tableName, sorted.Y(i), "2000", position++, "string", false, true, null, "", "", "", false, null, false));
						names.Add(attributeName);
					}
				}
			}
			else if (rows != null) {
				using(var rowEnumerator = rows.i()) {
					while (rowEnumerator.MoveNext()) {
						DataRow2 row = rowEnumerator.Current;
						foreach (string name in row.BV()) {
							// attributes is always null in this branch, so count comes from
							// row.Ux(name); when IsSuppressed holds, count is clamped to 0 or 1.
							var count = (attributes == null) ? row.Ux(name) : 1;
							if (this.connectionContext.IsSuppressed()) {
								count = (count <= 0) ? 0 : 1;
							}
							// A repeated name adds a "name#" column, then one column per
							// occurrence: count 3 for "tag" adds "tag#" and then "tag#" followed
							// by StringUtil2.gN of 1, 2 and 3.
							if (count > 1) {
								string arrayName = name + "#";
								if (!this.ContainsName(names, arrayName)) {
									columns.Add(SqlMetadataHelpers.CreateColumn(catalogName, schemaName, tableName, arrayName, "2000", position++, "string", false, true, null, "", "", "", false, null, false));
									names.Add(arrayName);
								}
							}
							for (var j = 0; j < count; j++) {
								string columnName;
								if (count > 1) {
									columnName = name + "#" + StringUtil2.gN(j + 1);
								}
								else {
									columnName = name;
								}
								// Names matching "rows@next" by StringUtil2.ch are never added as
								// columns.
								if ((!StringUtil2.ch(columnName, "rows@next")) && (!this.ContainsName(names, columnName))) {
									columns.Add(SqlMetadataHelpers.CreateColumn(catalogName, schemaName, tableName, columnName, "2000", position++, "string", false, true, null, "", "", "", false, null, false));
									names.Add(columnName);
								}
							}
						}
					}
				}
			}
			return new ColumnInfoCollection(columns.f(typeof(ColumnInfo)));
		}
		/// <summary>
		/// Linear scan using StringUtil2.ch, so the cost grows with the number of columns already
		/// added.
		/// </summary>
		private bool ContainsName(ItemList<string> names, string name) {
			using(var enumerator = names.i()) {
				while (enumerator.MoveNext()) {
					if (StringUtil2.ch(enumerator.Current, name)) {
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// After an empty page, GetRows fetches another only while this returns true.
		/// </summary>
		public abstract bool IsFinished();
		public abstract string GetName();
		protected internal abstract ItemList<DataRow2> FetchPage();
		public abstract void Accept(string identifier);
	}
}
