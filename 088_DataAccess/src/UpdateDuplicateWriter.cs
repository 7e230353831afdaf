/*
 * Updates existing target rows with one UPDATE per source row, putting key columns in the WHERE
 * clause and the other columns in SET. Transfer builds and parses the statement once and maps each
 * SQL parameter to a source result-set column. Inside a single verify transaction it then binds
 * each row's values, executes the statement and sums the affected-row counts. A failure on any row
 * is logged, rolls back the whole transaction and is rethrown.
 */
using System;
using System.Data.Common;
using System.Data;
using System.Text;
using EvdeFen.Sql;
namespace DataAccess {
	/// <summary>
	/// Update mode.
	/// </summary>
	internal sealed class UpdateDuplicateWriter : RowWriterBase {

		public UpdateDuplicateWriter(RealDbDataAccess connection, ILogger logger, int instance) : base(connection, logger, instance) {
		}


		// update existing rows matched by their key columns
		public override ColumnDataResult Transfer(IResultSet rs, SqlTable baseTable, ColumnInfo[] rsColumns, int[] rsColumnIndexes, ConnectionSettings ibinput) {			
			ColumnDataResult result = new ColumnDataResult();

			lock (Database.GetDbConnection()) {
				// The SQL comes from BuildUpdateSql, and the base PrepareCommand path is not used,
				// which is why BuildInsertSql returns null.
				SqlParser sqlParser = SqlParser.Parse(BuildUpdateSql(baseTable, rsColumns, rsColumnIndexes));
				
				QueryParameterCollection queryParameters = new QueryParameterCollection();
				
				RebuildOptions rebuildOption = Database.CreateRebuildOptions();
				// Database.GetCache().R decides whether each parameter is registered under its
				// plain name or under the GetValueAsNamedParameter form.
				bool parameterize = Database.GetCache().R;
				
				ItemList2<string> columnNames = new ItemList2<string>();
				foreach(SqlValueExpression valueExpression in sqlParser.GetStatement().GetParameterList()) {
					columnNames.Add(valueExpression.GetParameterName());
					queryParameters.Add(
						new QueryParameter(
							parameterize?valueExpression.GetParameterName():valueExpression.GetValueAsNamedParameter(rebuildOption), null));
				}
				
				
				ColumnInfo[] rsColumns2 = rs.GetMetadata();
				// For each SQL parameter, this records the first position j in rsColumnIndexes for
				// which StringUtil.C matches "p" plus that index against the parameter name, or -1
				// when none does.
				int[] sqlParameterToRowColumnIndex = new int[queryParameters.Size()];
				for (int i = 0; i < queryParameters.Size(); i++) {
					string name = columnNames.yG(i);
					sqlParameterToRowColumnIndex[i] = -1;
					for (int j = 0; j < rsColumnIndexes.Length; j++) {
						if (StringUtil.C(name, 1, "p" + rsColumnIndexes[j], 0)) {
							sqlParameterToRowColumnIndex[i] = j;
							break;
						}
					}
				}
				
				// Positions in rsColumns are mapped to result-set columns by name through
				// FindColumnIndex, so the source column order need not match the target order.
				int[] rsColumnToRowColumnIndex = new int[rsColumns.Length];
				for (int i = 0; i < rsColumnIndexes.Length; i++) {
					rsColumnToRowColumnIndex[i] = TableHelper.FindColumnIndex(rs.GetMetadata(), rsColumns[i].GetColumnName(), ibinput.x);
				}
				
				SQLQuery sql = new SQLQuery(sqlParser, 1);
				
				bool bModified = true;
				try {
					TableHelper.BeginVerifyTransaction(Database, true, ibinput.q, Logger);
					Database.ReleaseTableAccess(baseTable);
					
					// All rows share one transaction, so the counts summed into result.l are
					// committed only if every row succeeds.
					while (rs.Next()) {
						IDataStatement stmt = null;
						IResultSet irs = null;
						try {
							StringBuilder sb = null;
							for (int i = 0; i < sqlParameterToRowColumnIndex.Length; i++) {
								QueryParameter queryParameter = queryParameters.Get(i);
								// Two lookups lead from parameter i to a source column: first
								// parameter to position, then position to result-set column. A -1
								// from the second lookup binds null.
								int rsColumnIndex = rsColumnToRowColumnIndex[rsColumnIndexes[sqlParameterToRowColumnIndex[i]]];
								object value = null;
								ColumnInfo rsColumn = null;
								if (rsColumnIndex != -1) {
									rsColumn = rsColumns2[rsColumnIndex];
									value = rs.GetValue(rsColumnIndex);
								}
								queryParameter.SetValue(value);
								// The data type comes from the target column description, not from
								// the source metadata.
								queryParameter.SetDataType(rsColumns[rsColumnIndexes[sqlParameterToRowColumnIndex[i]]].GetDataType());
								
								if (Logger != null) {
									if (sb == null) {
										sb = new StringBuilder();
									} else {
										sb.Append(", ");
									}
									// Parameters without a source column are logged with an
									// unknown type and a null value.
									if (rsColumn == null) {
										sb.Append(LocalizedMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[]{
												queryParameter.GetName(),
												"<UNKNOWN>",
												"<NULL>"
											}));
									} else {
										sb.Append(LocalizedMessages.Format("[Parameter Column:{0}, DataType:{1}, Value:{2}]", new object[]{
												rsColumn.GetColumnName(),
												rsColumn.GetDataType(),
												value == null ? "<NULL>" : value
											}));
									}
								}
							}
							if (Logger != null) {
								Logger.Log(RealDbDataAccess.api, LogEntry2.SqlTransaction.WithChannel(Database.GetUserName()), 
									LocalizedMessages.Format("Prepared Parameters: {0}.", new object[]{
										sb.ToString()
									})
									);
							}
							// A fresh statement is created and closed for every row, and the
							// finally closes the result before the statement.
							stmt = Database.CreateStatement(sql);
							irs = Database.ExecuteQuery(stmt, queryParameters, 0);
							
							result.l += irs.GetRowsAffected();
						} catch (Exception e) {
							if (Logger != null) {
								Logger.Log(2, LogEntry2.SqlTransaction.WithChannel(Database.GetUserName()), "Updating duplicate row is failed. Error:{0}", new object[]{
										StringUtil.sw(e)
									});
							}
							throw;
						} finally {
							if (irs != null) {
								irs.Close();
							}
							if (stmt != null) {
								stmt.Close();
							}
						}
					}
					
					TableHelper.CommitVerifyTransaction(Database, true, ibinput.q, Logger);
				} catch (Exception e) {
					TableHelper.RollbackVerifyTransaction(Database, true, ibinput.q, Logger, e);
					throw;
				} finally {
					TableHelper.NoOpHook(Database, bModified);
				}
				if (Logger != null) {
					Logger.Log(5, LogEntry2.SqlTransaction.WithChannel(Database.GetUserName()), "Updating duplicate row is successful. Effected Row: {0}", new object[]{
							result.l
						});
				}	
			}
			return result;
		}

		// update mode builds its SQL in BuildUpdateSql
		protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] rsColumns, int[] rsColumnIndexes, ConnectionSettings ibinput) {
			return null;
		}

		protected internal string BuildUpdateSql(SqlTable table, ColumnInfo[] rsColumns,
			int[] rsColumnIndexes) {
			SqlUpdateStatement stmt =
				new SqlUpdateStatement((Dialect)null);
			SqlCollection<SqlColumn> cols =
				new SqlCollection<SqlColumn>();
			
			SqlConditionNode pkSql = null;

			// Each mapped column is either a key or a SET column, never both, and keys are ANDed
			// in order. Parameter names use the column index itself rather than the insert
			// writers' position plus one. Example: rsColumnIndexes {0, 2}, with column 0 as key Id
			// and column 2 as Name, gives SET Name = @p2 WHERE Id = @p0.
			for (int i = 0; i < rsColumnIndexes.Length; i++) {
				if (rsColumnIndexes[i] != -1) {
					ColumnInfo column = rsColumns[rsColumnIndexes[i]];
				
				
					if (column.GetIsKey()) {
						SqlCriteria criteria = new SqlCriteria(
							new SqlGeneralColumn(column.GetColumnName()), 
							ComparisonType.EQUAL,
							new SqlValueExpression("@p" + rsColumnIndexes[i]));
						if (pkSql == null) {
							pkSql = criteria;
						} else {
							pkSql = new SqlCondition(pkSql,
								SqlLogicalOperator.And, 
								criteria);
						}
					} else {
						SqlColumn c = new SqlGeneralColumn(
							column.GetColumnName(), 
							new SqlValueExpression("@p" + rsColumnIndexes[i]));
						
						cols.Add(c);
					}
				}
			}
			
			// With no key columns, pkSql stays null and is set as the criteria unchanged.
			stmt.SetColumns(cols);
			stmt.SetTable(table);
			stmt.SetCriteria(pkSql);
			
			SqlBuilder sqlb = SqlBuilder.CreateBuilder();
			sqlb.SetStatement(stmt);
			return sqlb.Build();
		}
	}
}
