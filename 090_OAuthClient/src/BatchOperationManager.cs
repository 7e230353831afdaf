/*
 * Supplies data-access helpers built around a batch executor. AttributeCollector flattens an
 * item's attributes into alternating name and value strings. ItemFactory makes writable wrapped
 * items, either fresh or merged from a source record. BatchOperationManager queues parsers with
 * cloned parameter collections through AddBatch, rewriting insert or update column values
 * according to option bit masks. ExecuteBatch then runs each entry through one executor per
 * statement kind, records rows and errors by index, writes a result row per entry and may log
 * per-table summaries. The indexed lists order and key schema, procedure and parameter metadata,
 * SchemaProxy binds two reflected methods before calling them, and MultipleResultSet2 forwards
 * cursor calls to its current result.
 */
using System;
using System.Collections.Generic;
using MelmeTro;

namespace OAuthClient
{
	/// <summary>
	/// Holds only the names to skip, set once in the constructor, so one collector can be reused
	/// across many items.
	/// </summary>
	internal sealed class AttributeCollector
	{
		public AttributeCollector(string[] excludedNames)
		{
			this.excludedNames = excludedNames;
		}

		/// <summary>
		/// Builds a flat list in which each kept attribute adds its name and then its value, so
		/// attributes a=1 and b=2 with b excluded give [a, 1]. Vector items are walked through the
		/// keys of their key index and other items through ListAttrs. When nothing is kept the
		/// result is null rather than an empty list, so callers must check for null.
		/// </summary>
		public List<string> CollectAttributes(MIRORELItem item)
		{
			ItemList<string> list = new ItemList<string>(30);
			if (item.IsVectorItem())
			{
				foreach (object key in item.GetKeyIndex().Keys)
				{
					string name = (string)key;
					AttributeCollector.AddAttribute(list, item, name, this.excludedNames);
				}
			}
			else
			{
				string[] names = item.ListAttrs();
				for (int i = 0; i < names.Length; i++)
				{
					AttributeCollector.AddAttribute(list, item, names[i], this.excludedNames);
				}
			}
			List<string> result;
			if (list.yC() > 0)
			{
				result = (List<string>)list;
			}
			else
			{
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Name and value are appended together or not at all, which keeps the list length even.
		/// That happens only when StringUtil2.Tk returns false for the name, StringUtil2.ki finds
		/// no match in the excluded list, and Tk also returns false for the value read with
		/// GetAttr(name, 0).
		/// </summary>
		private static void AddAttribute(ItemList<string> list, MIRORELItem item, string name, string[] excluded)
		{
			if (!StringUtil2.Tk(name) && !StringUtil2.ki(excluded, name))
			{
				string attr = item.GetAttr(name, 0);
				if (!StringUtil2.Tk(attr))
				{
					list.Add(name);
					list.Add(attr);
				}
			}
		}

		private readonly string[] excludedNames;
	}

	internal class ItemFactory
	{
		/// <summary>
		/// The wrapper is marked writable before it is returned, so callers can set attributes on
		/// it right away.
		/// </summary>
		public static MIRORELItem CreateEmptyItem()
		{
			ItemWrapper wrapper = new ItemWrapper(new Item());
			wrapper.SetWritable(true);
			return wrapper;
		}

		/// <summary>
		/// The source must be an ItemWrapper, otherwise the cast throws InvalidCastException. Its
		/// record is merged with the flag true into a new Item, and that new Item, not the source's
		/// record, is wrapped and marked writable.
		/// </summary>
		public static MIRORELItem CloneItem(MIRORELItem source)
		{
			Item item = new Item();
			Item record = ((ItemWrapper)source).GetRecord();
			item.MergeFrom(record, true);
			ItemWrapper wrapper = new ItemWrapper(item);
			wrapper.SetWritable(true);
			return wrapper;
		}
	}

	/// <summary>
	/// Indexed list of schema metadata, keyed by schema name and ordered by catalog name and then
	/// schema name.
	/// </summary>
	internal class SchemaList : IndexedList<EvdeFen.Sql.SchemaInfo>
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="schemas"></param>
		public SchemaList(EvdeFen.Sql.SchemaInfo[] schemas) : base(schemas)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public SchemaList() : base(new EvdeFen.Sql.SchemaInfo[0])
		{
		}

		/// <summary>
		/// 获得 SchemaInfo
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public EvdeFen.Sql.SchemaInfo GetSchemaAt(int index)
		{
			return this.S(index);
		}

		/// <summary>
		/// 返回 EvdeFen.Sql.SchemaInfo 数组
		/// </summary>
		/// <returns></returns>
		public EvdeFen.Sql.SchemaInfo[] GetAllSchemas()
		{
			return (EvdeFen.Sql.SchemaInfo[])System.Array.Empty<EvdeFen.Sql.SchemaInfo>();
		}

		/// <summary>
		/// 查找匹配目录与模式名的索引
		/// </summary>
		/// <param name="catalogName"></param>
		/// <param name="schemaName"></param>
		/// <returns></returns>
		public int FindSchemaIndex(string catalogName, string schemaName)
		{
			int count = base.D();
			for (int i = 0; i < count; i++)
			{
				// An entry that throws while being read is skipped rather than ending the scan.
				// The first index whose catalog and schema names both match through StringUtil2.kC
				// is returned, and -1 means no match.
				try
				{
					EvdeFen.Sql.SchemaInfo schemaInfo = this.GetSchemaAt(i);
					if (StringUtil2.kC(catalogName, schemaInfo.GetCatalogName()))
					{
						if (StringUtil2.kC(schemaName, schemaInfo.GetSchemaName()))
						{
							return i;
						}
					}
				}
				catch (Exception)
				{
				}
			}
			return -1;
		}

		public override int Compare(EvdeFen.Sql.SchemaInfo left, EvdeFen.Sql.SchemaInfo right) { return CompareSchemas(left, right); }
		/// <summary>
		/// A null entry sorts before any non-null one and two nulls are equal. Otherwise the
		/// catalog names decide, and the schema names break ties, both compared through the base
		/// method r.
		/// </summary>
		public int CompareSchemas(EvdeFen.Sql.SchemaInfo left, EvdeFen.Sql.SchemaInfo right)
		{
			int result;
			if (left == null)
			{
				if (right == null)
				{
					result = 0;
				}
				else
				{
					result = -1;
				}
			}
			else if (right != null)
			{
				int comparison = base.r(left.GetCatalogName(), right.GetCatalogName());
				if (comparison == 0)
				{
					comparison = base.r(left.GetSchemaName(), right.GetSchemaName());
				}
				result = comparison;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		protected internal override string GetKey(EvdeFen.Sql.SchemaInfo schema) { return GetSchemaKey(schema); }
		/// <summary>
		/// Only the schema name forms the key, so two schemas with the same name in different
		/// catalogs share one key.
		/// </summary>
		protected internal string GetSchemaKey(EvdeFen.Sql.SchemaInfo schema)
		{
			return schema.GetSchemaName();
		}

		protected internal override string GetField(EvdeFen.Sql.SchemaInfo schema, string fieldName) { return GetSchemaField(schema, fieldName); }
		/// <summary>
		/// Field names matched by StringUtil2.kC against CatalogName or SchemaName return those
		/// values, and any other field name yields an empty string.
		/// </summary>
		protected internal string GetSchemaField(EvdeFen.Sql.SchemaInfo schema, string fieldName)
		{
			if (StringUtil2.kC("CatalogName", fieldName))
			{
				return schema.GetCatalogName();
			}
			if (StringUtil2.kC("SchemaName", fieldName))
			{
				return schema.GetSchemaName();
			}
			return string.Empty;
		}
	}

	/// <summary>
	/// Calls listSchemas and getSchema on a wrapped target through method slots 0 and 1, binding
	/// them lazily on first use. Any exception is logged as a warning when a logger is set and
	/// becomes an empty list or null.
	/// </summary>
	internal class SchemaProxy : MethodInvoker, ISchemaProvider
	{
		public SchemaProxy(object target) : base(target, 2)
		{
			this.initialized = false;
			this.syncRoot = new object();
		}

		/// <summary>
		/// A return value that is not a List&lt;string&gt;, including null, yields an empty list,
		/// and so does any exception, so this method never returns null.
		/// </summary>
		public ItemList<string> ListSchemas()
		{
			ItemList<string> result;
			try
			{
				this.EnsureMethodsBound();
				object value = this.Invoke2(0, new object[0]);
				if (!(value is List<string>))
				{
					result = new ItemList<string>();
				}
				else
				{
					result = new ItemList<string>((List<string>)value);
				}
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(3, LogCategory.MetaSchema.WithMessage("ListSchemas"), MessageFormatter.r("Warning: {0}", new object[]
					{
						StringUtil2.wZ(ex)
					}), new object[0]);
				}
				result = new ItemList<string>();
			}
			return result;
		}

		public string GetSchema(string name)
		{
			string result;
			try
			{
				this.EnsureMethodsBound();
				// Slot 1 is bound to getSchema(string) in EnsureMethodsBound. A return value that
				// is not a string makes the cast throw, and the catch below turns that into null.
				result = (string)this.Invoke2(1, new object[]
				{
					name
				});
			}
			catch (Exception ex)
			{
				if (this.logger != null)
				{
					this.logger.Log(3, LogCategory.MetaSchema.WithMessage("GetSchema"), MessageFormatter.r("Warning: {0}", new object[]
					{
						StringUtil2.wZ(ex)
					}), new object[0]);
				}
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Uses double-checked locking so the methods are bound only once, even when several
		/// threads call at the same time. The flag is set once binding ends, even when it fails.
		/// </summary>
		private void EnsureMethodsBound()
		{
			if (this.initialized)
			{
				return;
			}
			lock (this.syncRoot)
			{
				if (this.initialized)
				{
					return;
				}
				try
				{
					this.BindMethod(0, "listSchemas", new Type[0]);
					this.BindMethod(1, "getSchema", new Type[]
					{
						typeof(string)
					});
				}
				finally
				{
					// Since the flag is set here even after a failure, binding is never retried,
					// and later calls go straight to Invoke2.
					this.initialized = true;
				}
			}
		}

		/// <summary>
		/// Volatile so that the unlocked first check sees the value written inside the lock by
		/// another thread.
		/// </summary>
		private volatile bool initialized;

		private EvdeFen.Sql.ILogger logger;

		/// <summary>
		/// Private lock object, so no outside code can take the same lock and block binding.
		/// </summary>
		private object syncRoot;
	}

	internal class UtilityHolder2
	{
		/// <summary>
		/// With a private constructor and no other members, this class cannot be instantiated from
		/// outside.
		/// </summary>
		private UtilityHolder2()
		{
		}
	}

	internal partial class BatchOperationManager : EvdeFen.Sql.IBatchOperationMgr, IBatchSink, IBatchRunner, BatchPreparable
	{
		/// <summary>
		/// Both option masks start at zero, so AddBatch queues parsers unchanged until
		/// SetOptionValue sets a mask.
		/// </summary>
		public BatchOperationManager(IConnection connection)
		{
			this.connection = connection;
			this.insertOptions = 0;
			this.updateOptions = 0;
			this.parsers = new ItemList<EvdeFen.Sql.SqlParser>();
			this.parameterCollections = new ItemList<EvdeFen.Sql.QueryParameterCollection>();
		}

		/// <summary>
		/// Option 1 sets the insert mask and option 2 sets the update mask. Any other option number
		/// is ignored. AdjustValue reads the mask bits.
		/// </summary>
		public void SetOptionValue(int option, int value)
		{
			if (1 == option)
			{
				this.insertOptions = value;
			}
			else if (2 == option)
			{
				this.updateOptions = value;
			}
		}

		public void AddBatch(EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.SqlParser parser)
		{
			this.AddBatch(dataStatement, parser, null);
		}

		/// <summary>
		/// Queues a parser together with a clone of its parameters, and the two lists stay paired
		/// by index for ExecuteBatch. When a mask is set and the parser holds an update (checked
		/// first) or an insert, each column value goes through AdjustValue. The first changed value
		/// copies the statement, so removals and replacements touch only the copy's collections,
		/// and the queued parser is rebuilt around that copy.
		/// </summary>
		public void AddBatch(EvdeFen.Sql.IDataStatement dataStatement, EvdeFen.Sql.SqlParser parser, EvdeFen.Sql.QueryParameterCollection parameters)
		{
			EvdeFen.Sql.SqlStatement sqlStatement = null;
			if (this.updateOptions > 0 && parser.GetUpdate() != null)
			{
				sqlStatement = parser.GetUpdate();
			}
			else if (this.insertOptions > 0 && parser.GetInsert() != null)
			{
				sqlStatement = parser.GetInsert();
			}
			if (sqlStatement != null)
			{
				EvdeFen.Sql.SqlStatement copy = null;
				EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = sqlStatement.GetColumns();
				for (int i = 0; i < columns.Size(); i++)
				{
					EvdeFen.Sql.SqlColumn sqlColumn = columns.Get(i);
					EvdeFen.Sql.QueryParameter queryParameter;
					object value;
					// A parameter column takes its value from the matching query parameter. A
					// column with no matching parameter is left as it is.
					if (sqlColumn.IsValueParameter())
					{
						queryParameter = ProviderUtilities.FindParameterFor(parameters, (EvdeFen.Sql.SqlValueExpression)sqlColumn.GetValueExpr());
						if (queryParameter == null)
						{
							continue;
						}
						value = queryParameter.GetOriginalValue();
					}
					else
					{
						queryParameter = null;
						// A literal that is already a SqlGeneralColumn is skipped, as is an
						// expression that evaluates to null. A NULL-typed value becomes a CLR null
						// so that AdjustValue can act on it.
						if ((object)sqlColumn.GetValueExpr() is EvdeFen.Sql.SqlGeneralColumn)
						{
							continue;
						}
						EvdeFen.Sql.SqlValue sqlValue = sqlColumn.GetValueExpr().Evaluate();
						if (sqlValue == null)
						{
							continue;
						}
						if (EvdeFen.Sql.SqlValueType.NULL == sqlValue.GetValueType())
						{
							value = null;
						}
						else
						{
							value = sqlValue.GetOriginalValue();
						}
					}
					// AdjustValue returns either the same object, RemovedMarker, "" or null, so a
					// reference comparison detects any change. For example, an update mask of 1
					// turns a null into "", which triggers the copy.
					object adjustedValue = this.AdjustValue(value, this.updateOptions);
					if (adjustedValue != value)
					{
						if (copy == null)
						{
							copy = BatchOperationManager.CopyStatement(sqlStatement);
						}
						// RemovedMarker drops both the value expression and the column from the
						// copy, so the rewritten statement no longer names that column.
						if (adjustedValue == BatchOperationManager.RemovedMarker)
						{
							copy.GetParameterList().Remove((EvdeFen.Sql.SqlValueExpression)sqlColumn.GetValueExpr());
							copy.GetColumns().Remove(sqlColumn);
						}
						else if (sqlColumn.IsValueParameter())
						{
							// The adjusted value is set on the query parameter that was found,
							// before the collection is cloned below.
							queryParameter.SetValue(adjustedValue);
						}
						else
						{
							EvdeFen.Sql.SqlValue newValue;
							if (adjustedValue == null)
							{
								newValue = EvdeFen.Sql.SqlValue.GetNullValueInstance();
							}
							else
							{
								// Only an empty-string result is rewritten here. Any other
								// non-null value leaves the literal column unchanged.
								if (!"".Equals(adjustedValue))
								{
									continue;
								}
								newValue = EvdeFen.Sql.SqlValue.GetEmptyStringInstance();
							}
							// The literal at position i is replaced by a general column that wraps
							// the NULL or empty-string value and keeps the original column name
							// and alias.
							copy.GetColumns().Set(i, new EvdeFen.Sql.SqlGeneralColumn(null, sqlColumn.GetColumnName(), sqlColumn.GetAlias(), new EvdeFen.Sql.SqlValueExpression(newValue)));
						}
					}
				}
				if (copy != null)
				{
					// The rebuilt parser keeps the original text and statement type but carries
					// the adjusted copy.
					parser = new EvdeFen.Sql.SqlParser(parser.GetOriginal(), copy, parser.GetStatementType());
				}
			}
			this.parsers.Add(parser);
			this.parameterCollections.Add((EvdeFen.Sql.QueryParameterCollection)parameters.Clone());
		}

		/// <summary>
		/// Both lists are cleared together so their indexes stay paired. The affected-row counts
		/// and errors from the last run are kept.
		/// </summary>
		public void ClearBatch()
		{
			this.parsers.Clear();
			this.parameterCollections.Clear();
		}

		/// <summary>
		/// Runs the queued entries in order and returns one affected-row count per entry. Executors
		/// are created lazily, one per statement kind, and reused for later entries of that kind
		/// within this call. A MIRORELException is caught per entry and stored in errors with zero
		/// rows, and later entries still run. An insert that reports zero rows is also recorded as
		/// an error.
		/// </summary>
		public int[] ExecuteBatch()
		{
			int count = this.parsers.yC();
			this.affectedRows = new int[count];
			this.errors = new MIRORELException[count];
			// The results table and key columns are built from the first queued parser, and only
			// until ResetState clears the flag, so key columns come from that entry's table.
			if (!this.initialized)
			{
				this.InitializeResultsTable(this.parsers.bf(0));
			}
			bool isInsert = false;
			AdoStatement insertStatement = null;
			AdoStatement updateStatement = null;
			AdoStatement deleteStatement = null;
			AdoStatement upsertStatement = null;
			for (int i = 0; i < count; i++)
			{
				isInsert = false;
				EvdeFen.Sql.SqlParser sqlParser = this.parsers.bf(i);
				AdoStatement statement;
				EvdeFen.Sql.QueryParameterCollection parameters = this.parameterCollections.bf(i);
				if (sqlParser.GetInsert() != null)
				{
					if (insertStatement == null)
					{
						insertStatement = new InsertExecutor();
						insertStatement.D(1);
						insertStatement.F(this.connection);
					}
					statement = insertStatement;
					isInsert = true;
				}
				else if (sqlParser.GetUpdate() != null)
				{
					if (updateStatement == null)
					{
						updateStatement = new UpdateExecutor();
						updateStatement.F(this.connection);
					}
					statement = updateStatement;
				}
				else if (sqlParser.GetDelete() != null)
				{
					if (deleteStatement == null)
					{
						deleteStatement = new DeleteExecutor();
						deleteStatement.F(this.connection);
					}
					statement = deleteStatement;
				}
				else if (sqlParser.GetUpsert() != null)
				{
					if (upsertStatement == null)
					{
						upsertStatement = new UpsertExecutor();
						upsertStatement.F(this.connection);
					}
					statement = upsertStatement;
				}
				else
				{
					// Parsers that are none of the four kinds get no executor. Their count stays
					// 0, their error stays null and no result row is written for them.
					statement = null;
				}
				EvdeFen.Sql.IResultSet resultSet = null;
				if (statement != null)
				{
					statement.D(1);
					statement.x(this.contextVariables);
					statement.nnU(sqlParser);
					statement.nQA();
					try
					{
						try
						{
							resultSet = statement.nnK(parameters);
							this.affectedRows[i] = resultSet.GetRowsAffected();
							if (isInsert && this.affectedRows[i] == 0)
							{
								this.errors[i] = new MIRORELException("SimulationDbBatch", "The affectedRows for Input statement is zero.");
							}
						}
						catch (MIRORELException ex)
						{
							this.affectedRows[i] = 0;
							this.errors[i] = ex;
						}
						ItemList<MIRORELItem> rows = null;
						// Rows are read from the connection only after a change that affected
						// rows. With capture on, they are appended to capturedResults, which is
						// created on first use and kept across calls until ResetState.
						if (this.affectedRows[i] > 0)
						{
							rows = this.connection.Up().B();
							if (this.captureResults && rows != null)
							{
								if (this.capturedResults == null)
								{
									this.capturedResults = new ItemList<MIRORELItem>();
								}
								this.capturedResults.B(rows);
							}
						}
						BulkRowsManager bulkRows = this.connection.Tb();
						ItemList2 resultRow = new ItemList2();
						// The first five cells are a success flag, an error code, the error text,
						// an empty cell and the count as text. For example, success with 3 rows
						// gives true, null, null, null, "3", while a failure gives false, its
						// code, its text, null, "0".
						if (this.errors[i] == null)
						{
							resultRow.Add("true");
							resultRow.Add(null);
							resultRow.Add(null);
							resultRow.Add(null);
							resultRow.Add(StringUtil2.TE(this.affectedRows[i]));
						}
						else
						{
							resultRow.Add("false");
							resultRow.Add(this.errors[i].GetCode());
							resultRow.Add(StringUtil2.wZ(this.errors[i]));
							resultRow.Add(null);
							resultRow.Add("0");
						}
						// When key columns exist, the row is padded with nulls up to the column
						// count reported by BuildResultColumns(null). It then gets one value per
						// key column, in order, taken from the first returned row.
						if (this.keyColumns != null && this.keyColumns.Length != 0)
						{
							int columnCount = bulkRows.BuildResultColumns(null).Length;
							while (resultRow.D() < columnCount)
							{
								resultRow.Add(null);
							}
							if (rows != null && rows.yC() > 0)
							{
								MIRORELItem row = rows.bf(0);
								for (int j = 0; j < this.keyColumns.Length; j++)
								{
									resultRow.Add(row.GetAttr(this.keyColumns[j].GetColumnName()));
								}
							}
						}
						bulkRows.ApplyUpdate(BulkRowsManager.ResultInfoTable, resultRow);
					}
					finally
					{
						if (resultSet != null)
						{
							// Errors from closing are swallowed so they cannot replace an
							// exception already leaving the try block or stop the loop.
							try
							{
								resultSet.Close();
							}
							catch (Exception)
							{
							}
						}
					}
				}
			}
			// Summaries are logged only when connection.gi() returns 2 or more, one pass per
			// statement kind.
			if (this.connection.gi() >= 2)
			{
				this.LogBatchSummary(EvdeFen.Sql.StatementType.INSERT);
				this.LogBatchSummary(EvdeFen.Sql.StatementType.UPDATE);
				this.LogBatchSummary(EvdeFen.Sql.StatementType.DELETE);
				this.LogBatchSummary(EvdeFen.Sql.StatementType.UPSERT);
			}
			return this.affectedRows;
		}

		/// <summary>
		/// For each unhandled entry of the given type, this collects that entry and every later
		/// unhandled entry whose lower-cased table name matches. It marks them handled and logs one
		/// line with the operation count, summed rows and failures, and each failure is also sent
		/// through bU. For example, with INSERT entries on t1, T1 and t2, it logs t1 with 2
		/// operations and t2 with 1.
		/// </summary>
		private void LogBatchSummary(EvdeFen.Sql.StatementType statementType)
		{
			// Fresh for each call, so every statement kind starts with no entries handled.
			bool[] handled = new bool[this.parsers.yC()];
			string operationName = "UNKNOWN";
			switch (statementType)
			{
			case EvdeFen.Sql.StatementType.INSERT:
				operationName = "INSERT";
				break;
			case EvdeFen.Sql.StatementType.UPDATE:
				operationName = "UPDATE";
				break;
			case EvdeFen.Sql.StatementType.DELETE:
				operationName = "DELETE";
				break;
			case EvdeFen.Sql.StatementType.UPSERT:
				operationName = "UPSERT";
				break;
			}
			for (int i = 0; i < this.parsers.yC(); i++)
			{
				if (!handled[i])
				{
					EvdeFen.Sql.SqlParser sqlParser = this.parsers.bf(i);
					if (sqlParser.GetStatementType() != statementType)
					{
						handled[i] = true;
					}
					else
					{
						string tableName;
						if (sqlParser.GetStatement().GetTable() != null)
						{
							tableName = sqlParser.GetStatement().GetTable().GetFullName();
						}
						else
						{
							// Entries without a table use this label, whose lower-cased form
							// equals the key used for other tableless entries below, so they group
							// together.
							tableName = "UNKNOWN TABLE";
						}
						string tableKey = tableName.ToLower();
						int operations = 0;
						int affected = 0;
						int failures = 0;
						for (int j = i; j < this.parsers.yC(); j++)
						{
							if (!handled[j])
							{
								EvdeFen.Sql.SqlParser otherParser = this.parsers.bf(j);
								string otherTableKey;
								if (otherParser.GetStatement().GetTable() != null)
								{
									otherTableKey = otherParser.GetStatement().GetTable().GetFullName().ToLower();
								}
								else
								{
									otherTableKey = "unknown table";
								}
								if (tableKey.Equals(otherTableKey))
								{
									handled[j] = true;
									operations++;
									affected += this.affectedRows[j];
									if (this.errors[j] != null)
									{
										this.connection.bU("Executing batch failed. Error: " + StringUtil2.wZ(this.errors[j]), 1);
										failures++;
									}
								}
							}
						}
						string message = MessageFormatter.r("Executed batch {0} on [{1}]. Operations: {2}. Affected rows: {3}. Failures: {4}.", new object[]
						{
							operationName,
							tableName,
							operations,
							affected,
							failures
						});
						this.connection.O(2, LogCategory.SqlBulk, message, new object[0]);
					}
				}
			}
		}

		/// <summary>
		/// Returns 0 before the first ExecuteBatch or when the index is at or beyond the count of
		/// the last run.
		/// </summary>
		public int GetBatchAffectedRows(int index)
		{
			if (this.affectedRows != null && index < this.affectedRows.Length)
			{
				return this.affectedRows[index];
			}
			return 0;
		}

		/// <summary>
		/// Returns null before the first run, for an index at or beyond the last run's count, or
		/// for an entry that succeeded.
		/// </summary>
		public Exception GetBatchError(int index)
		{
			if (this.errors != null && index < this.errors.Length)
			{
				return this.errors[index];
			}
			return null;
		}

		/// <summary>
		/// Counts the queued entries, which can differ from the last run's array length after
		/// AddBatch or ClearBatch.
		/// </summary>
		public int GetBatchCount()
		{
			if (this.parsers == null)
			{
				return 0;
			}
			return this.parsers.yC();
		}

		/// <summary>
		/// Names are lower-cased before they are stored, so names that differ only in case
		/// overwrite each other. The dictionary is created on first use and handed to each executor
		/// in ExecuteBatch.
		/// </summary>
		public void SetContextVariable(string name, string value)
		{
			if (this.contextVariables == null)
			{
				this.contextVariables = new VariableDictionary<string, string>();
			}
			string key = name.ToLower();
			this.contextVariables.S(key, value);
		}

		/// <summary>
		/// Builds a new insert or update statement with the same dialect processor, table and
		/// criteria, plus new column and parameter collections filled with the same element
		/// objects. Removing or replacing entries in the copy therefore leaves the source's
		/// collections unchanged. Any other statement kind is returned as is.
		/// </summary>
		private static EvdeFen.Sql.SqlStatement CopyStatement(EvdeFen.Sql.SqlStatement statement)
		{
			EvdeFen.Sql.SqlStatement copy;
			if (statement is EvdeFen.Sql.SqlInsertStatement)
			{
				copy = new EvdeFen.Sql.SqlInsertStatement(statement.GetDialectProcessor());
			}
			else if (statement is EvdeFen.Sql.SqlUpdateStatement)
			{
				copy = new EvdeFen.Sql.SqlUpdateStatement(statement.GetDialectProcessor());
			}
			else
			{
				return statement;
			}
			int count = statement.GetColumns().Size();
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn> columns = new EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlColumn>();
			for (int i = 0; i < count; i++)
			{
				columns.Add(statement.GetColumns().Get(i));
			}
			EvdeFen.Sql.SqlCollection<EvdeFen.Sql.SqlValueExpression> parameterList = copy.GetParameterList();
			count = statement.GetParameterList().Size();
			for (int i = 0; i < count; i++)
			{
				parameterList.Add(statement.GetParameterList().Get(i));
			}
			copy.SetColumns(columns);
			copy.SetTable(statement.GetTable());
			copy.SetCriteria(statement.GetCriteria());
			return copy;
		}

		/// <summary>
		/// Option bits act as follows. For a null value, bit 4 removes the column and otherwise bit
		/// 1 turns it into "". For the empty string, bit 8 removes the column and otherwise bit 2
		/// turns it into null. Removal wins, so options 5 with null give RemovedMarker. Zero or
		/// negative options, and any other value, return the input unchanged.
		/// </summary>
		private object AdjustValue(object value, int options)
		{
			if (options > 0)
			{
				if (value == null)
				{
					if ((options & 4) > 0)
					{
						return BatchOperationManager.RemovedMarker;
					}
					if ((options & 1) > 0)
					{
						value = "";
					}
				}
				else if ("".Equals(value))
				{
					if ((options & 8) > 0)
					{
						return BatchOperationManager.RemovedMarker;
					}
					if ((options & 2) > 0)
					{
						value = null;
					}
				}
			}
			return value;
		}

		public void OnBatchItemAdded(EvdeFen.Sql.SqlParser parser)
		{
		}

		public void ResetBatch()
		{
			this.ClearBatch();
		}

		/// <summary>
		/// Affects only later ExecuteBatch calls. Rows captured earlier stay until ResetState.
		/// </summary>
		public void SetCaptureResults(bool capture)
		{
			this.captureResults = capture;
		}

		/// <summary>
		/// Clearing the flag makes the next ExecuteBatch rebuild the key columns and the results
		/// table. Queued entries are left in place.
		/// </summary>
		public void ResetState()
		{
			this.capturedResults = null;
			this.keyColumns = null;
			this.initialized = false;
		}

		public ItemList<MIRORELItem> GetCapturedResults()
		{
			return this.capturedResults;
		}

		/// <summary>
		/// Any existing results table is dropped before RecreateResultsTable builds it with the key
		/// columns found for this parser's table.
		/// </summary>
		private void InitializeResultsTable(EvdeFen.Sql.SqlParser parser)
		{
			this.keyColumns = BatchOperationManager.GetKeyColumns(parser, this.connection).GetColumnArray();
			BulkRowsManager bulkRows = this.connection.Tb();
			if (bulkRows.HasTable(BulkRowsManager.ResultInfoTable))
			{
				bulkRows.DropTable(BulkRowsManager.ResultInfoTable);
			}
			bulkRows.RecreateResultsTable(this.keyColumns);
			this.initialized = true;
		}

		/// <summary>
		/// Keeps, in their listed order, the entries whose GetIsKey is true from the collection
		/// that connection.t returns for the table's catalog, schema and name. A table with no such
		/// entries yields an empty collection.
		/// </summary>
		private static ColumnInfoCollection GetKeyColumns(EvdeFen.Sql.SqlParser parser, IConnection connection)
		{
			EvdeFen.Sql.SqlTable table = parser.GetStatement().GetTable();
			ColumnInfoCollection keyColumns = new ColumnInfoCollection();
			ColumnInfoCollection tableColumns = connection.t(table.GetCatalog(), table.GetSchema(), table.GetName());
			for (int i = 0; i < tableColumns.D(); i++)
			{
				EvdeFen.Sql.ColumnInfo columnInfo = tableColumns.GetColumnAt(i);
				if (columnInfo.GetIsKey())
				{
					keyColumns.u(columnInfo);
				}
			}
			return keyColumns;
		}

		private IConnection connection;

		private ItemList<EvdeFen.Sql.SqlParser> parsers;

		private ItemList<EvdeFen.Sql.QueryParameterCollection> parameterCollections;

		private int[] affectedRows;

		private MIRORELException[] errors;

		private int insertOptions;

		private int updateOptions;

		/// <summary>
		/// Null until InitializeResultsTable runs and again after ResetState. While it is null or
		/// empty, result rows get no key cells.
		/// </summary>
		private EvdeFen.Sql.ColumnInfo[] keyColumns = null;

		private bool initialized;

		private ItemList<MIRORELItem> capturedResults = null;

		/// <summary>
		/// On by default, so successful changes collect their returned rows unless
		/// SetCaptureResults(false) is called.
		/// </summary>
		private bool captureResults = true;

		private VariableDictionary<string, string> contextVariables = null;

		/// <summary>
		/// A unique sentinel compared by reference, so it can never be equal to a real column
		/// value.
		/// </summary>
		private static object RemovedMarker = new object();
	}

	/// <summary>
	/// Indexed list of procedure metadata, keyed by procedure name, ordered by catalog, schema and
	/// procedure name, and throwing MIRORELException with procedure-specific messages for bad
	/// indexes or names.
	/// </summary>
	internal class StoredProcedureList : IndexedList<EvdeFen.Sql.SpInfo>
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="procedures"></param>
		public StoredProcedureList(EvdeFen.Sql.SpInfo[] procedures) : base(procedures)
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		public StoredProcedureList() : base(new EvdeFen.Sql.SpInfo[0])
		{
		}

		/// <summary>
		/// 返回 EvdeFen.Sql.SpInfo 数组
		/// </summary>
		/// <returns></returns>
		public EvdeFen.Sql.SpInfo[] GetAllProcedures()
		{
			return (EvdeFen.Sql.SpInfo[])System.Array.Empty<EvdeFen.Sql.SpInfo>();
		}

		public string[] ListExtraInfoNamesByIndex(int index, string name)
		{
			return this.S(index).ListExtraInfoNames();
		}

		public string[] ListExtraInfoNamesByName(string procedureName)
		{
			return this.N(procedureName).ListExtraInfoNames();
		}

		public override int Compare(EvdeFen.Sql.SpInfo left, EvdeFen.Sql.SpInfo right) { return CompareProcedures(left, right); }
		/// <summary>
		/// A null entry sorts first. Otherwise catalog, schema and procedure names are compared in
		/// turn, and each later name is used only when all the earlier ones tie.
		/// </summary>
		public int CompareProcedures(EvdeFen.Sql.SpInfo left, EvdeFen.Sql.SpInfo right)
		{
			int result;
			if (left == null)
			{
				if (right == null)
				{
					result = 0;
				}
				else
				{
					result = -1;
				}
			}
			else if (right != null)
			{
				int comparison = base.r(left.GetCatalogName(), right.GetCatalogName());
				if (comparison == 0)
				{
					comparison = base.r(left.GetSchemaName(), right.GetSchemaName());
				}
				if (comparison == 0)
				{
					comparison = base.r(left.GetProcedureName(), right.GetProcedureName());
				}
				result = comparison;
			}
			else
			{
				result = 1;
			}
			return result;
		}

		protected internal override string GetKey(EvdeFen.Sql.SpInfo procedure) { return GetProcedureKey(procedure); }
		protected internal string GetProcedureKey(EvdeFen.Sql.SpInfo procedure)
		{
			return procedure.GetProcedureName();
		}

		protected internal override void ThrowInvalidIndex(int index) { ThrowInvalidProcedureIndex(index); }
		protected internal void ThrowInvalidProcedureIndex(int index)
		{
			throw new MIRORELException("SqlException", ErrorFactory.c("Invalid procedure index [{0}].", new object[]
			{
				index
			}));
		}

		protected internal override void ThrowInvalidName(string name) { ThrowInvalidProcedureName(name); }
		protected internal void ThrowInvalidProcedureName(string name)
		{
			throw new MIRORELException("SqlException", ErrorFactory.c("Invalid procedure name '{0}'", new object[]
			{
				name
			}));
		}

		protected internal override bool JJ(EvdeFen.Sql.SpInfo procedure, int filter, string catalogName, string schemaName) { return IsProcedureVisible(procedure, filter, catalogName, schemaName); }
		/// <summary>
		/// A filter value of 1001 keeps only procedures not marked hidden and ignores the catalog
		/// and schema names. Every other filter value goes to the base check.
		/// </summary>
		protected internal bool IsProcedureVisible(EvdeFen.Sql.SpInfo procedure, int filter, string catalogName, string schemaName)
		{
			if (filter == 1001)
			{
				return !procedure.GetIsHidden();
			}
			return base.JJ(procedure, filter, catalogName, schemaName);
		}

		public string GetExtraInfoByIndex(int index, string name)
		{
			return this.S(index).GetExtraInfo(name);
		}

		public string GetExtraInfoByName(string procedureName, string name)
		{
			return this.N(procedureName).GetExtraInfo(name);
		}

		protected internal override string GetField(EvdeFen.Sql.SpInfo procedure, string fieldName) { return GetProcedureField(procedure, fieldName); }
		/// <summary>
		/// Unknown field names fall back to the procedure name rather than to an empty string.
		/// </summary>
		protected internal string GetProcedureField(EvdeFen.Sql.SpInfo procedure, string fieldName)
		{
			if (StringUtil2.kC("CatalogName", fieldName))
			{
				return procedure.GetCatalogName();
			}
			if (StringUtil2.kC("SchemaName", fieldName))
			{
				return procedure.GetSchemaName();
			}
			if (StringUtil2.kC("ProcedureName", fieldName))
			{
				return procedure.GetProcedureName();
			}
			if (StringUtil2.kC("ProcedureType", fieldName))
			{
				return procedure.GetProcedureType();
			}
			return procedure.GetProcedureName();
		}
	}

	/// <summary>
	/// Presents a list of result sets as one, forwarding cursor and metadata calls to the current
	/// one and wrapping failures in a MIRORELException with the category MultipleResultSet.
	/// </summary>
	internal class MultipleResultSet2 : EvdeFen.Sql.IResultSet, EvdeFen.Sql.IMultipleResultSet
	{
		/// <summary>
		/// Clears the slot of the result being left so the list no longer holds it, then moves on;
		/// with no list or a negative index it returns false. With two results at index 0, the
		/// first call returns true on the second result, and the next call returns false but keeps
		/// currentResult pointing at that second result.
		/// </summary>
		public bool NextResult()
		{
			if (this.resultSets == null || this.currentIndex < 0)
			{
				return false;
			}
			this.resultSets.j(this.currentIndex, null);
			this.currentIndex++;
			bool result;
			if (this.currentIndex >= this.resultSets.yC())
			{
				result = false;
			}
			else
			{
				this.currentResult = this.resultSets.bf(this.currentIndex);
				result = true;
			}
			return result;
		}

		/// <summary>
		/// 当前结果集是否为存储过程的结果集。
		/// </summary>
		/// <returns>
		/// 如果为true，表示当前结果集是入参多结果集的存储过程；
		/// 如果为false，表示当前结果集非存储过程结果集。
		/// </returns>
		public bool IsSPResult()
		{
			return this.currentResult != null && this.currentResult is EvdeFen.Sql.ISPResultSet;
		}

		public bool Previous()
		{
			bool result;
			try
			{
				if (this.currentResult != null)
				{
					result = this.currentResult.Previous();
				}
				else
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				throw new MIRORELException("MultipleResultSet", ErrorText.H(ex), ex);
			}
			return result;
		}

		public bool Next()
		{
			bool result;
			try
			{
				if (this.currentResult != null)
				{
					result = this.currentResult.Next();
				}
				else
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				throw new MIRORELException("MultipleResultSet", ErrorText.H(ex), ex);
			}
			return result;
		}

		public bool Absolute(int row)
		{
			bool result;
			try
			{
				if (this.currentResult != null)
				{
					result = this.currentResult.Absolute(row);
				}
				else
				{
					result = false;
				}
			}
			catch (Exception ex)
			{
				throw new MIRORELException("MultipleResultSet", ErrorText.H(ex), ex);
			}
			return result;
		}

		public void Close()
		{
			try
			{
				if (this.currentResult != null)
				{
					this.currentResult.Close();
				}
			}
			catch (Exception ex)
			{
				throw new MIRORELException("MultipleResultSet", ErrorText.H(ex), ex);
			}
		}

		public EvdeFen.Sql.ColumnInfo[] GetMetadata()
		{
			EvdeFen.Sql.ColumnInfo[] result;
			try
			{
				if (this.currentResult != null)
				{
					result = this.currentResult.GetMetadata();
				}
				else
				{
					result = null;
				}
			}
			catch (Exception ex)
			{
				throw new MIRORELException("MultipleResultSet", ErrorText.H(ex), ex);
			}
			return result;
		}

		public object GetValue(int column)
		{
			object result;
			try
			{
				// There is no null check here, so with no current result the resulting exception
				// is wrapped like any other failure.
				result = this.currentResult.GetValue(column);
			}
			catch (Exception ex)
			{
				throw new MIRORELException("MultipleResultSet", ErrorText.H(ex), ex);
			}
			return result;
		}

		public object GetValue(int column, int type)
		{
			object result;
			try
			{
				result = this.currentResult.GetValue(column, type);
			}
			catch (Exception ex)
			{
				throw new MIRORELException("MultipleResultSet", ErrorText.H(ex), ex);
			}
			return result;
		}

		public int GetColumnCount()
		{
			int result;
			if (this.currentResult != null)
			{
				result = this.currentResult.GetColumnCount();
			}
			else
			{
				result = 0;
			}
			return result;
		}

		public int GetRowsAffected()
		{
			int result;
			if (this.currentResult != null)
			{
				result = this.currentResult.GetRowsAffected();
			}
			else
			{
				// Reports -1 when there is no current result, while GetColumnCount reports 0 in
				// that case.
				result = -1;
			}
			return result;
		}

		public void AddNextPageWatcher(EvdeFen.Sql.INextPageWatcher watcher)
		{
			// Not wrapped, so exceptions from the current result reach the caller unchanged.
			this.currentResult.AddNextPageWatcher(watcher);
		}

		private int currentIndex;

		private EvdeFen.Sql.IResultSet currentResult;

		private ItemList<EvdeFen.Sql.IResultSet> resultSets;
	}

	/// <summary>
	/// Indexed list of stored-procedure parameter metadata keyed by parameter name. Its error
	/// messages name the procedure of the first entry whenever the list is not empty.
	/// </summary>
	internal class ProcedureParameterList : IndexedList<EvdeFen.Sql.SpParameterInfo>
	{
		/// <summary>
		/// 构造函数
		/// </summary>
		public ProcedureParameterList() : base(new EvdeFen.Sql.SpParameterInfo[0])
		{
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="parameters"></param>
		public ProcedureParameterList(EvdeFen.Sql.SpParameterInfo[] parameters) : base(parameters)
		{
		}

		/// <summary>
		/// 返回 SpParameterInfo
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public EvdeFen.Sql.SpParameterInfo GetParameterInfo(int index)
		{
			return base.S(index);
		}

		/// <summary>
		/// 返回 目录 名
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetCatalogNameAt(int index)
		{
			return base.S(index).GetCatalogName();
		}

		/// <summary>
		/// 返回 模式 名
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetSchemaNameAt(int index)
		{
			return base.S(index).GetSchemaName();
		}

		/// <summary>
		/// 返回 过程 名
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetProcedureNameAt(int index)
		{
			return base.S(index).GetProcedureName();
		}

		/// <summary>
		/// 返回 参数 名
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetParameterNameAt(int index)
		{
			return base.S(index).GetParameterName();
		}

		/// <summary>
		/// 返回 EvdeFen.Sql 的 数据类型
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int GetDataTypeAt(int index)
		{
			return base.S(index).GetDataType();
		}

		/// <summary>
		/// 返回 长度
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int GetColumnSizeAt(int index)
		{
			return base.S(index).GetColumnSize();
		}

		/// <summary>
		/// 返回 方向
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int GetParamTypeAt(int index)
		{
			return base.S(index).GetParamType();
		}

		/// <summary>
		/// 返回 序号
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public int GetOrdinalAt(int index)
		{
			return base.S(index).GetOrdinal();
		}

		/// <summary>
		/// 获得指定 名 的值
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string GetExtraInfoByIndex(int index, string name)
		{
			return base.S(index).GetExtraInfo(name);
		}

		/// <summary>
		/// 获得指定 名 的值
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public string GetExtraInfoByName(string parameterName, string name)
		{
			return this.N(parameterName).GetExtraInfo(name);
		}

		/// <summary>
		/// 获得在索引中的指定参数对应的 名 名字的列表
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		public string[] ListExtraInfoNamesByIndex(int index, string name)
		{
			return base.S(index).ListExtraInfoNames();
		}

		/// <summary>
		/// 获得指定名称索引中对应的存储过程参数的值名的名字列表
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public string[] ListExtraInfoNamesByName(string parameterName)
		{
			return this.N(parameterName).ListExtraInfoNames();
		}

		public override int Compare(EvdeFen.Sql.SpParameterInfo left, EvdeFen.Sql.SpParameterInfo right) { return CompareParameters(left, right); }
		/// <summary>
		/// Orders by parameter name only, with null entries first, so parameters of different
		/// procedures that share a name compare equal.
		/// </summary>
		public int CompareParameters(EvdeFen.Sql.SpParameterInfo left, EvdeFen.Sql.SpParameterInfo right)
		{
			int result;
			if (left == null)
			{
				if (right == null)
				{
					result = 0;
				}
				else
				{
					result = -1;
				}
			}
			else if (right != null)
			{
				result = base.r(left.GetParameterName(), right.GetParameterName());
			}
			else
			{
				result = 1;
			}
			return result;
		}

		protected internal override string GetField(EvdeFen.Sql.SpParameterInfo parameter, string fieldName) { return GetParameterField(parameter, fieldName); }
		/// <summary>
		/// ColumnName maps to the parameter name and Direction to the parameter type as a decimal
		/// string. Unknown field names fall back to the procedure name.
		/// </summary>
		protected internal string GetParameterField(EvdeFen.Sql.SpParameterInfo parameter, string fieldName)
		{
			if (StringUtil2.kC("CatalogName", fieldName))
			{
				return parameter.GetCatalogName();
			}
			if (StringUtil2.kC("SchemaName", fieldName))
			{
				return parameter.GetSchemaName();
			}
			if (StringUtil2.kC("ProcedureName", fieldName))
			{
				return parameter.GetProcedureName();
			}
			if (StringUtil2.kC("ColumnName", fieldName))
			{
				return parameter.GetParameterName();
			}
			if (StringUtil2.kC("Direction", fieldName))
			{
				return string.Concat(parameter.GetParamType());
			}
			return parameter.GetProcedureName();
		}

		/// <summary>
		/// 查找参数位置
		/// </summary>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public int FindParameterIndex(string parameterName)
		{
			return this.FindParameterIndexIn(null, parameterName);
		}

		/// <summary>
		/// 查找存储过程中指定参数位置
		/// </summary>
		/// <param name="procedureName"></param>
		/// <param name="parameterName"></param>
		/// <returns></returns>
		public int FindParameterIndexIn(string procedureName, string parameterName)
		{
			try
			{
				// When StringUtil2.Tk returns true for procedureName, every entry's procedure
				// matches. Otherwise StringHelper.i must match both the procedure name and the
				// parameter name. A null parameter name never matches, and any exception also ends
				// in -1.
				for (int i = 0; i < base.D(); i++)
				{
					EvdeFen.Sql.SpParameterInfo spParameterInfo = base.S(i);
					if (StringUtil2.Tk(procedureName) || StringHelper.i(procedureName, spParameterInfo.GetProcedureName()))
					{
						if (parameterName != null)
						{
							if (StringHelper.i(parameterName, spParameterInfo.GetParameterName()))
							{
								return i;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}
			return -1;
		}

		/// <summary>
		/// 返回 EvdeFen.Sql.SpParameterInfo 数组
		/// </summary>
		/// <returns></returns>
		public EvdeFen.Sql.SpParameterInfo[] GetAllParameters()
		{
			return (EvdeFen.Sql.SpParameterInfo[])System.Array.Empty<EvdeFen.Sql.SpParameterInfo>();
		}

		protected internal override string GetKey(EvdeFen.Sql.SpParameterInfo parameter) { return GetParameterKey(parameter); }
		protected internal string GetParameterKey(EvdeFen.Sql.SpParameterInfo parameter)
		{
			return parameter.GetParameterName();
		}

		protected internal override void ThrowInvalidIndex(int index) { ThrowInvalidParameterIndex(index); }
		protected internal void ThrowInvalidParameterIndex(int index)
		{
			// The procedure name is read from entry 0 only when entries exist, because
			// GetProcedureNameAt(0) itself needs a valid index.
			if (this.D() > 0)
			{
				throw new MIRORELException("SqlException", ErrorFactory.c("Invalid parameter index [{0}] for procedure '{1}'.", new object[]
				{
					index,
					this.GetProcedureNameAt(0)
				}));
			}
			throw new MIRORELException("SqlException", ErrorFactory.c("Invalid parameter index [{0}].", new object[]
			{
				index
			}));
		}

		protected internal override void ThrowInvalidName(string name) { ThrowInvalidParameterName(name); }
		protected internal void ThrowInvalidParameterName(string name)
		{
			// Uses the same guard as the index message, naming the first entry's procedure only
			// when the list has entries.
			if (this.D() > 0)
			{
				throw new MIRORELException("SqlException", ErrorFactory.c("Invalid parameter name '{0}' for procedure '{1}'", new object[]
				{
					name,
					this.GetProcedureNameAt(0)
				}));
			}
			throw new MIRORELException("SqlException", ErrorFactory.c("Invalid parameter name '{0}'.", new object[]
			{
				name
			}));
		}
	}
}
