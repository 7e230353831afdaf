using System;
using EvdeFen.Sql;

namespace DataAccess
{
	/// <summary>
	/// BatchControl: the bulk batch manager ProviderConnection.CreateBatchOperation makes when the statement's kind is
	/// among the bulk modes. It follows its readable twin 087's MemoryBatchManager (ProviderConnection2 makes it at the same
	/// place): each batched row is staged in a table of the connection's local access (PseudoTableMetadataAccess, 087's
	/// VirtualDataAccess), one table per target table and statement kind; ExecuteBatch runs one INSERT/UPSERT/UPDATE/DELETE
	/// ... SELECT per staged table and spreads the rows of the results table (BulkRowsTable.ResultsTable) over the operations.
	/// 087's BatchValidator is QueryTracker here, its CommandBuilder the connection's statement cache (IRowLocator.LocateRow),
	/// its CachedRowReader RowSetReader, ColumnMap2 ColumnMap, DataRow2 ConnectionProperties2.
	/// </summary>
	internal class BatchControl : IBatchOperationMgr, IParserState, IPageSizer
	{
		private ProviderConnection connection;
		private KeyValueMap<string, TableBatch> tableBatches;
		private KeyValueMap<string, StatementBinding> bindings;
		private ItemList2<BatchOperation> operations;
		private bool executed;
		private PseudoTableMetadataAccess dataAccess;
		private StatementBinding preparedBinding;
		private int insertFlags;
		private int updateFlags;
		private System.Globalization.CultureInfo culture;
		private ItemList2<ConnectionProperties2> results;
		private ILogger logger;
		private readonly bool disableAutoCommit;
		private int batchNumber = 1;
		private bool keepResults = true;
		private bool useTransactions = true;

		// 087's MemoryBatchManager(connection): the local access, the culture, the auto-commit option, and a logger only at
		// verbosity 4 or more.
		public BatchControl(ProviderConnection connection)
		{
			this.connection = connection;
			this.tableBatches = new KeyValueMap<string, TableBatch>();
			this.bindings = new KeyValueMap<string, StatementBinding>();
			this.operations = new ItemList2<BatchOperation>();
			this.executed = false;
			this.dataAccess = this.connection.HL().GetLocalAccess();
			this.culture = this.connection.GetTransactionState().Culture();
			this.disableAutoCommit = this.connection.GetBoolSetting("DisableAutoCommitInBatch", this.connection.GetBoolOption(DbOptions.DisableAutoCommitInBatch, true));
			if (this.connection.GetLogVerbosity() >= 4)
			{
				this.logger = this.connection.GetLogger();
			}
		}

		// 087's Attach: one statement fixed for the rest of the batch (after the keyed-filter check); a second is ignored.
		public void AttachParser(SqlParser parser)
		{
			if (this.preparedBinding != null)
			{
				return;
			}
			QueryTracker.a(parser, this.connection);
			StatementBinding binding = new StatementBinding();
			try
			{
				binding.Bind(parser.GetStatement(), this.tableBatches);
			}
			catch (Exception ex)
			{
				throw new Exception(ErrorFactory.a("The query cannot be executed: {0} is not supported.", new object[] { parser.GetOriginal() }), ex);
			}
			this.preparedBinding = binding;
			LogStaging(binding, parser);
		}

		// 087's SetStrict: the argument is ignored; results are always kept.
		public void SetStrict(bool strict)
		{
			this.keepResults = true;
		}

		// 087's Clear2: the attached statement dropped first, so ClearBatch removes the staged tables.
		public void Reset()
		{
			this.preparedBinding = null;
			this.ClearBatch();
		}

		// 087's GetErrors: the result rows of the last bulk statement (null before execution and after a clear).
		public ItemList2<ConnectionProperties2> GetTokens()
		{
			return this.results;
		}

		// 087's MemoryBatchManager.AddBatch.
		public void AddBatch(SqlParser parser)
		{
			this.AddBatch(parser, (QueryParameterCollection)null);
		}

		// 087's AddBatch: after an ExecuteBatch a new batch starts; the row is staged in its table (written at the attached
		// statement's positions with its filter columns, else appended under the table's columns).
		public void AddBatch(SqlParser parser, QueryParameterCollection parameters)
		{
			if (this.executed)
			{
				this.ClearBatch();
			}
			StatementBinding binding = this.preparedBinding;
			if (binding == null)
			{
				binding = this.GetBinding(parser);
				LogStaging(binding, parser);
			}
			TableBatch batch = binding.GetTableBatch();
			BatchOperation operation = new BatchOperation();
			batch.AddOperation(operation);
			this.operations.Add(operation);
			ColumnMap table = batch.GetTableHandle(this.dataAccess);
			ObjectList values;
			if (this.preparedBinding != null)
			{
				values = this.BuildRowValues(table, binding, parameters, false);
				this.dataAccess.StoreRows(table, binding.GetColumns(), binding.GetCriteriaColumns(), values, 1);
			}
			else
			{
				values = this.BuildRowValues(table, binding, parameters, true);
				this.dataAccess.PopulateRows(table, binding.GetColumns(), values, 0);
			}
			if (this.logger != null)
			{
				System.Text.StringBuilder text = new System.Text.StringBuilder("Inserted data. Parameters:");
				for (int i = 0; i < values.GetCount(); i++)
				{
					if (i != 0)
					{
						text.Append(",");
					}
					object value = values.GetAt(i);
					text.Append(value == ExplicitNullMarker.O ? "EXPLICIT_NULL" : value == null ? "[null]" : value);
				}
				text.Append(".");
				this.connection.ReportMessage(text.ToString(), 4);
			}
		}

		// 087's staging trace (at verbosity 4).
		private void LogStaging(StatementBinding binding, SqlParser parser)
		{
			if (this.logger != null)
			{
				this.connection.ReportMessage("Inserting data into memory table " + binding.GetTableBatch().tempTable.GetFullName() + "." + " Query:" + parser.GetStatement().ToString() + ".", 4);
			}
		}

		// 087's ClearBatch: without an attached statement the staged tables are removed and the bindings forgotten; with one
		// only their rows and operations are emptied.
		public void ClearBatch()
		{
			try
			{
				foreach (string key in this.tableBatches.GetKeyList())
				{
					TableBatch batch = this.tableBatches.Get(key);
					if (batch == null)
					{
						continue;
					}
					if (this.preparedBinding != null)
					{
						batch.GetOperations().Clear();
					}
					ColumnMap table = this.dataAccess.GetTable(batch.tempTable, false);
					if (table == null)
					{
						continue;
					}
					if (this.preparedBinding == null)
					{
						this.dataAccess.RemoveTable(table);
					}
					else
					{
						table.ClearRows();
					}
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (this.preparedBinding == null)
				{
					this.bindings.Clear();
					this.tableBatches.Clear();
				}
			}
			this.operations.Clear();
			this.results = null;
			this.executed = false;
		}

		// 087's ExecuteBatch: inserts, upserts, updates, deletes (kinds 1, 4, 2, 3), under one transaction when auto-commit
		// was on and is to be disabled; any failure rolls back. One entry per AddBatch since the last clear.
		public int[] ExecuteBatch()
		{
			if (this.executed)
			{
				return new int[0];
			}
			bool autocommit = false;
			try
			{
				if (this.disableAutoCommit && this.IsAutoCommitEnabled())
				{
					autocommit = this.SetAutoCommit(false);
				}
			}
			catch (Exception ex)
			{
				this.connection.ReportMessage(ex.Message, 2);
			}
			try
			{
				this.ExecuteBatches(1);
				this.ExecuteBatches(4);
				this.ExecuteBatches(2);
				this.ExecuteBatches(3);
				if (autocommit)
				{
					this.connection.CommitTransaction();
				}
				int[] affected = new int[this.operations.GetCount()];
				for (int i = 0; i < affected.Length; i++)
				{
					affected[i] = this.operations.GetAt(i).GetAffectedRows();
				}
				this.executed = true;
				return affected;
			}
			catch (Exception ex)
			{
				this.connection.RollbackTransaction();
				throw new ProviderException("Batch", ExceptionMessages.J(ex), ex);
			}
			finally
			{
				this.batchNumber++;
				if (autocommit)
				{
					this.SetAutoCommit(true);
				}
			}
		}

		// 087's MemoryBatchManager.GetBatchAffectedRows.
		public int GetBatchAffectedRows(int batchIndex)
		{
			return batchIndex <= -1 || batchIndex >= this.operations.GetCount() ? 0 : this.operations.GetAt(batchIndex).GetAffectedRows();
		}

		// 087's MemoryBatchManager.GetBatchError.
		public Exception GetBatchError(int batchIndex)
		{
			return batchIndex <= -1 || batchIndex >= this.operations.GetCount() ? null : this.operations.GetAt(batchIndex).GetError();
		}

		// 087's MemoryBatchManager.GetBatchCount.
		public int GetBatchCount()
		{
			return this.operations.GetCount();
		}

		// 087's SetPageSize: the null and empty handling flags of INSERT (1) and UPDATE (2) values (QueryTracker.Y).
		public void SetPageSize(int statementType, int flags)
		{
			if (1 == statementType)
			{
				this.insertFlags = flags;
			}
			else if (2 == statementType)
			{
				this.updateFlags = flags;
			}
		}

		// 087's SetUseTransactions: whether the bulk statements run locked.
		public void SetUseTransactions(bool useTransactions)
		{
			this.useTransactions = useTransactions;
		}

		// BatchDataAdapter's Y and GoogleAnalyticsBatchCommand's Configure: 087's BatchingDataAdapter passes the first execution
		// to SetUseTransactions at the same place.
		public void Y(bool firstExecution) { SetUseTransactions(firstExecution); }
		public void Configure(bool firstExecution) { SetUseTransactions(firstExecution); }

		// 087's ExecuteBatches: one bulk statement per staged table of the kind, then the results table's rows spread over
		// that table's operations (a row covers its affected count of operations, at least one).
		private void ExecuteBatches(int statementType)
		{
			int verbosity = this.connection.GetLogVerbosity();
			ItemList2<TableBatch> batches = this.GetBatches(statementType);
			for (int batchIndex = 0; batchIndex < batches.GetCount(); batchIndex++)
			{
				TableBatch batch = batches.GetAt(batchIndex);
				QueryExecutor command = null;
				try
				{
					try
					{
						command = this.connection.GetStatementCache().LocateRow(this.connection, 1, batch.BuildSql());
						command.SetCacheKey("" + this.batchNumber);
						command.SetStatementCaching(false);
						command.SetResultCaching(this.useTransactions);
						command.Execute(QueryParameterCollection.Empty);
					}
					catch (Exception ex)
					{
						if (verbosity > 0)
						{
							this.connection.ReportMessage(ExceptionMessages.J(ex), 0);
						}
						throw;
					}
					ItemList2<BatchOperation> list = batch.GetOperations();
					int count = list.GetCount();
					ColumnMap resultsTable = this.dataAccess.GetTable(BulkRowsTable.ResultsTable, false);
					if (resultsTable == null)
					{
						for (int i = 0; i < count; i++)
						{
							list.GetAt(i).SetAffectedRows(0);
						}
						break;
					}
					if (this.keepResults)
					{
						this.results = resultsTable.GetRows();
					}
					ResultReader reader = new RowSetReader(resultsTable);
					int successColumn = reader.GetOrdinal("Success");
					int messageColumn = reader.GetOrdinal("ErrorMessage");
					int codeColumn = reader.GetOrdinal("ErrorStatusCode");
					int affectedColumn = reader.GetOrdinal("AffectedRows");
					int position = 0;
					while (reader.MoveNext())
					{
						Exception error = null;
						int affected = StringUtil.Kh(reader.GetString(affectedColumn), 1);
						bool success = StringUtil.Id(reader.GetString(successColumn), false);
						if (!success)
						{
							string code = StringUtil.II(reader.GetString(codeColumn), "BatchException");
							string message = reader.GetString(messageColumn);
							error = StringUtil.IsNullOrEmpty(message) ? ErrorFactory.Y(code, "An unknown exception occurred.") : ErrorFactory.Y(code, message);
						}
						for (int end = position + (affected > 0 ? affected : 1); position < end && position < count; position++)
						{
							BatchOperation operation = list.GetAt(position);
							operation.SetAffectedRows(success ? 1 : 0);
							operation.SetError(error);
						}
					}
					if (verbosity >= 2)
					{
						string kind = statementType == 1 ? "INSERT" : statementType == 2 ? "UPDATE" : statementType == 4 ? "UPSERT" : statementType == 3 ? "DELETE" : "UNKNOWN";
						int affectedRows = 0;
						int failures = 0;
						for (int i = 0; i < count; i++)
						{
							affectedRows += list.GetAt(i).GetAffectedRows();
							if (list.GetAt(i).GetError() != null)
							{
								failures++;
							}
						}
						string summary = MessageCatalog.Format("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[] { kind, batch.sourceTable.GetFullName(), count, affectedRows, failures });
						this.connection.LogEvent(2, LogEntry2.SqlBulk, summary, Array.Empty<object>());
					}
				}
				finally
				{
					if (command != null)
					{
						command.Close();
					}
				}
			}
		}

		// 087's GetBatches: the staged tables of one kind.
		private ItemList2<TableBatch> GetBatches(int statementType)
		{
			ItemList2<TableBatch> batches = new ItemList2<TableBatch>();
			foreach (string key in this.tableBatches.GetKeyList())
			{
				TableBatch batch = this.tableBatches.Get(key);
				if (batch.operationType == statementType)
				{
					batches.Add(batch);
				}
			}
			return batches;
		}

		// 087's BuildRowValues: one row in binding order (SET or VALUES columns, then the filter's), each parameter's value
		// as text (a parameter of type 1 as it is), under the kind's null policy; mapped onto the staged table's columns
		// (unknown names in new slots after them) when mapColumns.
		private ObjectList BuildRowValues(ColumnMap table, StatementBinding binding, QueryParameterCollection parameters, bool mapColumns)
		{
			SqlCollection<SqlColumn> columns = binding.GetColumns();
			ItemList2<object> values = binding.GetValues();
			int flags = 0;
			if (1 == binding.GetTableBatch().operationType)
			{
				flags = this.insertFlags;
			}
			else if (2 == binding.GetTableBatch().operationType)
			{
				flags = this.updateFlags;
			}
			int count = columns.Size();
			int[] positions = new int[count];
			int width;
			if (mapColumns)
			{
				width = table.GetCount();
				for (int i = 0; i < count; i++)
				{
					positions[i] = table.IndexOf(columns.Get(i).GetColumnName());
					if (positions[i] < 0)
					{
						positions[i] = width++;
					}
				}
			}
			else
			{
				width = count;
				for (int i = 0; i < count; i++)
				{
					positions[i] = i;
				}
			}
			ObjectList row = new ObjectList(width);
			row.Resize(width);
			for (int i = 0; i < count; i++)
			{
				object value = values.GetAt(i);
				if (value is SqlValueExpression)
				{
					string name = ((SqlValueExpression)value).GetParameterName();
					QueryParameter match = null;
					for (int j = 0; parameters != null && j < parameters.Size(); j++)
					{
						QueryParameter parameter = parameters.Get(j);
						if (parameter != null && StringUtil.C(name, 1, parameter.GetName(), 0))
						{
							match = parameter;
							break;
						}
					}
					if (match == null)
					{
						throw new Exception(ErrorFactory.a("Unable to bind the parameter: {0}.", new object[] { name }));
					}
					value = match.GetDataType() == 1 ? match.GetOriginalValue() : SqlValue.GetValueAsString(match.GetOriginalValue(), (string)null, this.connection.GetTimeFormats(), this.culture);
				}
				row.SetAt(positions[i], QueryTracker.S(value, flags));
			}
			return row;
		}

		// 087's GetBinding: bindings cached by the SQL text (UPDATE and DELETE filters normalized first under
		// NormalizeBatchStatement), so identical text shares one staged table.
		private StatementBinding GetBinding(SqlParser parser)
		{
			if (this.connection.GetBoolSetting("NormalizeBatchStatement", false))
			{
				SqlStatement statement = parser.GetStatement();
				if (statement is SqlUpdateStatement || statement is SqlDeleteStatement)
				{
					new BatchFilterModifier(this.connection.PrepareStatement(statement), statement.GetTable()).Modify(parser);
				}
			}
			string key = parser.GetOriginal();
			if (this.bindings.ContainsKey(key))
			{
				return this.bindings.Get(key);
			}
			StatementBinding binding = new StatementBinding();
			binding.Bind(parser.GetStatement(), this.tableBatches);
			this.bindings.Put(key, binding);
			return binding;
		}

		// 087's MemoryBatchManager.IsAutoCommitEnabled.
		private bool IsAutoCommitEnabled()
		{
			IDataAccess access = this.connection.GetPrimaryAccess();
			return access != null && access.GetAutoCommit();
		}

		// 087's SetAutoCommit: false without a read access, so nothing is committed or restored.
		private bool SetAutoCommit(bool autoCommit)
		{
			IDataAccess access = this.connection.GetPrimaryAccess();
			if (access != null)
			{
				access.SetAutoCommit(autoCommit);
				return true;
			}
			return false;
		}

		// 087's BatchOperation2: one batched row's outcome.
		internal sealed class BatchOperation
		{
			private int affectedRows;
			private Exception error;

			// 087's BatchOperation2.SetAffectedRows.
			public void SetAffectedRows(int affectedRows) { this.affectedRows = affectedRows; }

			// 087's BatchOperation2.SetError.
			public void SetError(Exception error) { this.error = error; }

			// 087's BatchOperation2.GetAffectedRows.
			public int GetAffectedRows() { return this.affectedRows; }

			// 087's BatchOperation2.GetError.
			public Exception GetError() { return this.error; }
		}

		// 087's MemoryBatchManager.StatementBinding: a statement mapped onto its staged table; columns and values run in
		// parallel, the assigned columns first, then the filter's column comparisons.
		internal sealed class StatementBinding
		{
			private TableBatch tableBatch;
			private SqlCollection<SqlColumn> columns;
			private ItemList2<object> values;
			private ItemList2<string> criteriaColumns;
			private SqlTable tempTable;
			private string key;

			// 087's MemoryBatchManager.StatementBinding.GetTableBatch.
			public TableBatch GetTableBatch() { return this.tableBatch; }

			// 087's MemoryBatchManager.StatementBinding.GetColumns.
			public SqlCollection<SqlColumn> GetColumns() { return this.columns; }

			// 087's MemoryBatchManager.StatementBinding.GetValues.
			public ItemList2<object> GetValues() { return this.values; }

			// 087's MemoryBatchManager.StatementBinding.GetCriteriaColumns.
			public ItemList2<string> GetCriteriaColumns() { return this.criteriaColumns; }

			// Each kind of a table is staged apart (T@INSERT, T@UPDATE, ...); statements of one kind on one table share a batch.
			public void Bind(SqlStatement statement, KeyValueMap<string, TableBatch> batches)
			{
				int operationType;
				string suffix;
				if (statement is SqlInsertStatement)
				{
					operationType = 1;
					suffix = "@INSERT";
				}
				else if (statement is SqlUpdateStatement)
				{
					operationType = 2;
					suffix = "@UPDATE";
				}
				else if (statement is SqlDeleteStatement)
				{
					operationType = 3;
					suffix = "@DELETE";
				}
				else if (statement is SqlUpsertStatement)
				{
					operationType = 4;
					suffix = "@UPSERT";
				}
				else
				{
					throw new Exception(ErrorFactory.a("Unsupported statement type.", new object[0]));
				}
				SqlTable table = statement.GetTable();
				string catalog = StringUtil.IsNullOrEmpty(table.GetCatalog()) ? null : table.GetCatalog();
				string schema = StringUtil.IsNullOrEmpty(table.GetSchema()) ? null : table.GetSchema();
				string name = StringUtil.IsNullOrEmpty(table.GetName()) ? null : table.GetName() + suffix;
				this.tempTable = new SqlTable(catalog, schema, name);
				this.columns = new SqlCollection<SqlColumn>();
				this.values = new ItemList2<object>();
				this.criteriaColumns = new ItemList2<string>();
				this.AddColumnValues(statement.GetColumns());
				this.AddCriteriaValues(statement.GetCriteria());
				string batchKey = this.GetKey();
				if (batches.ContainsKey(batchKey))
				{
					this.tableBatch = batches.Get(batchKey);
					return;
				}
				this.tableBatch = new TableBatch(table, this.tempTable, operationType);
				batches.Put(batchKey, this.tableBatch);
			}

			// Upper-cased, so table names differing in case share one batch.
			private string GetKey()
			{
				if (this.key == null)
				{
					this.key = this.tempTable.GetFullName('[', ']').ToUpper();
				}
				return this.key;
			}

			// Parameters kept as expressions (resolved per row); literals evaluated once, as text or null.
			private void AddColumnValues(SqlCollection<SqlColumn> source)
			{
				for (int i = 0; i < source.Size(); i++)
				{
					SqlColumn column = source.Get(i);
					this.columns.Add(new SqlGeneralColumn(column.GetColumnName()));
					if (column.IsValueParameter())
					{
						this.values.Add(column.GetValueExpr());
					}
					else
					{
						SqlValue value = column.EvaluateValue();
						this.values.Add(value.GetValueType() == SqlValueType.NULL ? null : value.GetValueAsString(""));
					}
				}
			}

			// The filter walked left to right: only a column compared with a parameter or a value adds an entry.
			private void AddCriteriaValues(SqlConditionNode node)
			{
				if (node is SqlCriteria)
				{
					SqlCriteria criteria = (SqlCriteria)node;
					string columnName = null;
					SqlValueExpression parameter = null;
					SqlValue value = null;
					if (criteria.IsLeftParameter())
						parameter = (SqlValueExpression)criteria.GetLeft();
					else if (criteria.GetLeft() is SqlGeneralColumn)
						columnName = ((SqlGeneralColumn)criteria.GetLeft()).GetColumnName();
					else if (criteria.GetLeft() is SqlValueExpression)
						value = ((SqlValueExpression)criteria.GetLeft()).Evaluate();
					else if (criteria.GetLeft() is SqlFormulaColumn)
						value = ((SqlFormulaColumn)criteria.GetLeft()).Evaluate();
					if (criteria.IsRightParameter())
						parameter = (SqlValueExpression)criteria.GetRight();
					else if (criteria.GetRight() is SqlGeneralColumn)
						columnName = ((SqlGeneralColumn)criteria.GetRight()).GetColumnName();
					else if (criteria.GetRight() is SqlValueExpression)
						value = ((SqlValueExpression)criteria.GetRight()).Evaluate();
					else if (criteria.GetRight() is SqlFormulaColumn)
						value = ((SqlFormulaColumn)criteria.GetRight()).Evaluate();
					if (!StringUtil.IsNullOrEmpty(columnName) && (parameter != null || value != null))
					{
						this.columns.Add(new SqlGeneralColumn(columnName));
						this.criteriaColumns.Add(columnName);
						if (parameter != null)
						{
							this.values.Add(parameter);
						}
						else
						{
							this.values.Add(value.GetValueType() == SqlValueType.NULL ? null : value.GetValueAsString((string)null));
						}
					}
				}
				else if (node is SqlCondition)
				{
					SqlCondition condition = (SqlCondition)node;
					if (condition.GetLeft() is SqlConditionNode)
						this.AddCriteriaValues((SqlConditionNode)condition.GetLeft());
					if (condition.GetRight() is SqlConditionNode)
						this.AddCriteriaValues((SqlConditionNode)condition.GetRight());
				}
			}
		}

		// 087's MemoryBatchManager.TableBatch: the staged table of one target table and kind, with its operations.
		internal sealed class TableBatch
		{
			public readonly SqlTable sourceTable;
			public readonly SqlTable tempTable;
			public readonly int operationType;
			private ColumnMap columnMap;
			private ItemList2<BatchOperation> operations = new ItemList2<BatchOperation>();

			// 087's MemoryBatchManager.TableBatch.TableBatch.
			public TableBatch(SqlTable sourceTable, SqlTable tempTable, int operationType)
			{
				this.sourceTable = sourceTable;
				this.tempTable = tempTable;
				this.operationType = operationType;
			}

			// 087's MemoryBatchManager.TableBatch.GetTableHandle.
			public ColumnMap GetTableHandle(PseudoTableMetadataAccess dataAccess)
			{
				if (this.columnMap == null)
				{
					this.columnMap = dataAccess.GetTable(this.tempTable, true);
				}
				return this.columnMap;
			}

			// 087's MemoryBatchManager.TableBatch.AddOperation.
			public void AddOperation(BatchOperation operation)
			{
				this.operations.Add(operation);
			}

			// 087's MemoryBatchManager.TableBatch.GetOperations.
			public ItemList2<BatchOperation> GetOperations()
			{
				return this.operations;
			}

			// The bulk statement of the kind, reading the staged table's "#Temp" companion, its columns bracketed.
			public string BuildSql()
			{
				System.Text.StringBuilder columnList = new System.Text.StringBuilder();
				foreach (ColumnInfo column in this.columnMap.GetColumns())
				{
					if (columnList.Length > 0)
					{
						columnList.Append(", ");
					}
					columnList.Append("[").Append(Quote(column.GetColumnName())).Append("]");
				}
				string target = QuoteName(this.sourceTable);
				string source = QuoteName(new SqlTable(this.tempTable.GetCatalog(), this.tempTable.GetSchema(), this.tempTable.GetName() + "#Temp"));
				string columns = columnList.ToString();
				switch (this.operationType)
				{
					case 1:
						return "INSERT INTO " + target + " (" + columns + ") SELECT " + columns + " FROM " + source;
					case 2:
						return "UPDATE " + target + " (" + columns + ") SELECT " + columns + " FROM " + source;
					case 3:
						return "DELETE FROM " + target + " WHERE EXISTS SELECT " + columns + " FROM " + source;
					case 4:
						return "UPSERT INTO " + target + " (" + columns + ") SELECT " + columns + " FROM " + source;
				}
				throw new Exception(ErrorFactory.a("Invalid query [{0}].", new object[] { target }));
			}

			// A bracketed name part: "]" doubled, as DataAccess.DataAccessBase.cs quotes its key columns.
			private static string Quote(string name)
			{
				return name == null ? null : name.Replace("]", "]]");
			}

			// A bracketed, dot-separated name without its empty parts ([s].[t]).
			private static string QuoteName(SqlTable table)
			{
				System.Text.StringBuilder text = new System.Text.StringBuilder();
				foreach (string part in new string[] { table.GetCatalog(), table.GetSchema(), table.GetName() })
				{
					if (StringUtil.IsNullOrEmpty(part))
					{
						continue;
					}
					if (text.Length != 0)
					{
						text.Append('.');
					}
					text.Append('[').Append(Quote(part)).Append(']');
				}
				return text.ToString();
			}
		}
	}

	/// <summary>
	/// 087's BatchSqlModifier (BatchControl under NormalizeBatchStatement): the filter's comparisons on columns that are no
	/// key of the table dropped, and of two tests on one column the "=" kept.
	/// </summary>
	internal sealed class BatchFilterModifier : SqlModifier
	{
		private readonly KeyValueMap<string, ColumnInfoCollection> tableColumns;
		private readonly SqlTable table;

		// 087's BatchSqlModifier(tableColumns, table).
		public BatchFilterModifier(KeyValueMap<string, ColumnInfoCollection> tableColumns, SqlTable table)
		{
			this.tableColumns = tableColumns;
			this.table = table;
		}

		// 087's BatchSqlModifier.Visit(SqlConditionNode).
		protected override SqlConditionNode Visit(SqlConditionNode node)
		{
			if (node is SqlCondition)
			{
				SqlCondition condition = (SqlCondition)node;
				SqlExpression left = this.Visit(condition.GetLeft());
				SqlExpression right = this.Visit(condition.GetRight());
				if (left != condition.GetLeft() || right != condition.GetRight())
				{
					if (left != null && right != null)
						return new SqlCondition(left, condition.GetLogicOp(), right);
					if (left != null)
						return (SqlConditionNode)(object)left;
					return right != null ? (SqlConditionNode)(object)right : null;
				}
				if (left is SqlCriteria && right is SqlCriteria)
				{
					SqlCriteria first = (SqlCriteria)left;
					SqlCriteria second = (SqlCriteria)right;
					if (first.GetLeft() is SqlGeneralColumn && second.GetLeft() is SqlGeneralColumn && StringUtil.Iq(((SqlGeneralColumn)first.GetLeft()).GetColumnName(), ((SqlGeneralColumn)second.GetLeft()).GetColumnName()))
					{
						if (first.GetOperator() == ComparisonType.EQUAL)
							return first;
						if (second.GetOperator() == ComparisonType.EQUAL)
							return second;
					}
				}
				return condition;
			}
			if (!(node is SqlCriteria))
			{
				return base.Visit(node);
			}
			SqlCriteria criteria = (SqlCriteria)node;
			SqlExpression criteriaLeft = this.Visit(criteria.GetLeft());
			SqlExpression criteriaRight = this.Visit(criteria.GetRight());
			if (criteriaLeft == criteria.GetLeft() && criteriaRight == criteria.GetRight())
			{
				return criteria;
			}
			return criteriaLeft == null || criteriaRight == null ? null : new SqlCriteria(criteriaLeft, criteria.GetOperator(), criteriaRight);
		}

		// Inside the filter only: a column unknown to the cached columns of the table, or no key, is dropped.
		protected override SqlColumn Visit(SqlColumn node)
		{
			if (CLAUSE_TYPE.CRITERIA == this._clause && node is SqlGeneralColumn)
			{
				string key = this.table.GetName() == null ? null : this.table.GetName().ToLower();
				if (key != null && this.tableColumns.ContainsKey(key))
				{
					ColumnInfo column = this.tableColumns.Get(key).GetColumnByName(node.GetColumnName());
					if (column == null || !column.GetIsKey())
						return null;
				}
			}
			return base.Visit(node);
		}
	}
}
