/*
 * Loads source rows into a staging table and then moves them into the target table, using three
 * verify transactions under the connection lock. The first prepares the staging table through
 * PrepareTable. The second writes the rows into it through the command or the database's table
 * builder. The third runs MergeTableRows and then drops the staging table. MergeTableRows either
 * copies the staged rows into an existing target or, when the target is absent or was dropped,
 * renames the staging table into its place. Any failure is logged as a row-transfer failure and
 * rethrown, and the prepared command is disposed in every case.
 */
using System;
using System.Data;
using System.Data.Common;
using EvdeFen.Sql;
namespace DataAccess {
	/// <summary>
	/// Insert mode by using a temporary table.
	/// </summary>
	internal sealed class TempTableInsertWriter : RowWriterBase {
		public TempTableInsertWriter(RealDbDataAccess connection, ILogger logger, int instance) : base(connection, logger, instance) {
		}
		
		// insert row by temporary table
		public override ColumnDataResult Transfer(IResultSet rs, SqlTable baseTable, ColumnInfo[] rsColumns, int[] rsColumnIndexes, ConnectionSettings ibinput) {
			ColumnDataResult result = null;
			DbCommand insertCommand = null;

			// Suffix for the temporary table name; "evdefen_d_temp" is used when the setting is
			// null or empty.
			string model = ibinput.ary;
			if (StringUtil.IsNullOrEmpty(model)) {
				model = "evdefen_d_temp";
			}
			
			SqlTable tempTable = null;
			
			// Without a schema the name is table_suffix; with one, the schema is also put into the
			// name, for example schema "dbo", table "T" gives "dbo_T_evdefen_d_temp" inside
			// schema "dbo".
			if (StringUtil.IsNullOrEmpty(baseTable.GetSchema())) {
				tempTable = new SqlTable(baseTable.GetCatalog(),
					baseTable.GetSchema(), baseTable.GetName()
					+ "_" + model);
			} else {
				tempTable = new SqlTable(baseTable.GetCatalog(), baseTable.GetSchema(),
					baseTable.GetSchema()
					+ "_" + baseTable.GetName()
					+ "_" + model);
			}

			
			try {
				if (Logger != null) {
					Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
						Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
						"Begin to transfer rows into the table {0}.", new object[]{
						baseTable.GetFullName('[', ']')
					});
				}
				
				lock (Database.GetDbConnection()) {
					{
						bool bModified = true;
						try {
							// The flag is true for staging preparation and for the merge, and
							// false for the row write in between. ibinput.q is passed through
							// unchanged to every helper call.
							TableHelper.BeginVerifyTransaction(Database, true, ibinput.q, Logger);
							// PrepareTable is called with recreate true, so a staging table left
							// from an earlier run is dropped before Interceptor.V is applied.
							tempTable = PrepareTable(tempTable,
								rsColumns, true, ibinput);
							TableHelper.CommitVerifyTransaction(Database, true, ibinput.q, Logger);
						} catch (Exception e) {
							TableHelper.RollbackVerifyTransaction(Database, true, ibinput.q, Logger, e);
							throw;
						} finally {
							TableHelper.NoOpHook(Database, bModified);
						}
					}
					
					DataTable table;
					// The insert command and its DataTable are built against the staging table,
					// not baseTable, so the rows land in the staging table.
					insertCommand = PrepareCommand(tempTable, rsColumns, rsColumnIndexes, out table, ibinput);
					// The settings returned by Y have B raised to 0 when it is negative, before
					// they reach TransferRows.
					ConnectionSettings innerIbInput = ibinput.Y();
					if (innerIbInput.B < 0) {
						innerIbInput.B = 0;
					}
					// BulkCopier stays set on this instance, so FlushBatch applies the same choice
					// to every batch of this transfer.
					BulkCopier = Database.CreateTableBuilder(ibinput);
					if (BulkCopier != null) {
						BulkCopier.Qu(tempTable);
						BulkCopier.QW(TableHelper.SelectColumns(rsColumns, rsColumnIndexes));
						if (Logger != null) {
							Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
								"Use the BulkCopy mode to insert data to temporary table {0}",
								new object[]{
									BulkCopier.rA()
							});
						}
					}
					
					
					{		
						bool bModified = true;
						try {
							TableHelper.BeginVerifyTransaction(Database, false, ibinput.q, Logger);
							try {
								// Access to the staging table is released only while rows are
								// written, and it is restored in the finally even when writing
								// fails.
								Database.ReleaseTableAccess(tempTable);
								
								result = TransferRows(insertCommand, table, rs, rsColumns, rsColumnIndexes, innerIbInput);
							} 
							finally {
								Database.PrepareTableAccess(tempTable);
							}
							
							TableHelper.CommitVerifyTransaction(Database, false, ibinput.q, Logger);
						} catch (Exception e) {
							TableHelper.RollbackVerifyTransaction(Database, false, ibinput.q, Logger, e);
							throw;
						} finally {
							TableHelper.NoOpHook(Database, bModified);
						}
					}

					// Both count logs print 0 when result is null.
					if (Logger != null) {
						Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
							Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
                                       "{0} row(s) is inserted into the temporary table {1}", new object[]{
							result == null ? "0" : ""+result.l,
							tempTable.GetFullName('[', ']')
						});
					}
						
					
					{
						bool bModified = true;
						try{
							TableHelper.BeginVerifyTransaction(Database, true, ibinput.q, Logger);
			
							// rs.GetMetadata() supplies the source columns that Interceptor.n
							// receives when the target already exists.
							MergeTableRows(tempTable, baseTable, rs.GetMetadata(), ibinput);
							

							if (Logger != null) {
								// The count logged for the target is the staging count from
								// result, not a recount taken after the merge.
								Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"),
									"{0} row(s) is inserted into the table {1}.",
								new object[]{
									result == null ? "0" : ""+result.l,
									baseTable.GetFullName('[', ']')
								});
							}

					
							if (tempTable != null) {
								try {
									// The existence check matters because MergeTableRows may have
									// renamed the staging table into the target, after which
									// nothing exists under the staging name.
									if(TableHelper.TableExists(Database, tempTable)){
										TableHelper.DropTable(Database, tempTable);
									}
									if (Logger != null) {
										Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"),
												"The temporary table {0} is deleted.",
												new object[]{
													tempTable.GetFullName('[', ']')
												});
									}
								} catch (Exception e) {
									if (Logger != null) {
										Logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(
											Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
											"Unable to delete the temporary table: {0}. Error: {1}",
											new object[]{
												tempTable.GetFullName('[', ']'),
												StringUtil.sw(e)
											});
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
					}					
				}
			} catch (Exception e) {
				if (Logger != null) {
					Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
						Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
						"Unable to transfer rows. " + StringUtil.sw(e)
						);
				}
				throw;
			} finally {
				if (insertCommand != null) {
					insertCommand.Dispose();
				}
			}

			// Callers get an empty result rather than null.
			if (result == null) {
				result = new ColumnDataResult();
			}
			return result;
		}

		// create a SQL to insert row with placeholder
		protected internal override string BuildInsertSql(SqlTable table, ColumnInfo[] rsColumns, int[] rsColumnIndexes, ConnectionSettings ibinput) {
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			
			// Parameter numbers follow the position i and skip unmapped columns: {2, -1, 0} binds
			// rsColumns[2] to @p1 and rsColumns[0] to @p3.
			for (int i = 0; i < rsColumns.Length; i++) {
				if (rsColumnIndexes[i] != -1) {
					columns.Add(
						new SqlGeneralColumn(
							rsColumns[rsColumnIndexes[i]].GetColumnName(), 
							new SqlValueExpression("@p"+(i+1))));
				}
			}
			
			SqlInsertStatement insertStatement = new SqlInsertStatement((Dialect)null);
			insertStatement.SetTable(table);
			insertStatement.SetColumns(columns);
			
			return Database.BuildSqlText(insertStatement);
		}

		// update a table by DataTable with the adapter.
		protected internal override ColumnDataResult FlushBatch(DbDataAdapter kp, DbTransaction transaction, DataTable d) {
			if (BulkCopier == null) {
				return base.FlushBatch(kp, transaction, d);
			}
			// With a builder, the batch goes through the builder's calls along with the current
			// transaction. The row count is taken before the finally empties the DataTable for the
			// next batch.
			try {
				ColumnDataResult result = new ColumnDataResult();
				BulkCopier.QL(transaction);
				BulkCopier.Qc(d);
				result.l = d.Rows.Count;
				return result;
			} finally {
				d.Rows.Clear();
			}
		}

		// a row writer for DataTable
		protected internal override void AddRow(DataTable dt,object[] values) {
			// The values array must follow the DataTable's column order.
			dt.Rows.Add(values);
		}


		// create the temp table
		private SqlTable PrepareTable(SqlTable table, ColumnInfo[] rsColumns,
			bool recreate, ConnectionSettings ibinput) {
			
			// A failed drop is logged and ignored, so Interceptor.V still runs against whatever
			// table exists under that name.
			if (recreate) {
				try {
					if(TableHelper.TableExists(Database, table)){
						TableHelper.DropTable(Database, table);
					}

					if (Logger != null) {
						Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
							Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
							"The temporary table {0} was dropped.",
							new object[]{
								table.GetFullName('[', ']')
							});
					}
				} catch (Exception) {
					if (Logger != null) {
						Logger.Log(RealDbDataAccess.columnLogLevel, LogEntry2.SqlBulk.WithChannel(
							Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
							"Unable to drop the temporary table {0}.",
							new object[]{
								table.GetFullName('[', ']')
							});

					}
				}
			}

			Interceptor.V(table, rsColumns, ibinput);
			
			if (Logger != null) {
				Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
					Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
					"The temporary table {0} was created.",
					new object[]{
						table.GetFullName('[', ']')
					});
			}
			return table;
		}
		
		// merge temporary table rows into table
		private void MergeTableRows(SqlTable tempTable, SqlTable table, ColumnInfo[] templateColumns, ConnectionSettings ibinput) {
			ColumnInfo[] oldColumns;
			// A failure to read the target's columns counts the same as a missing table and leads
			// to the rename path.
			try {
				oldColumns = Database.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName(), null);
			} catch (Exception) {
				oldColumns = null;
			}
			
			bool existTable = (oldColumns != null && oldColumns.Length > 0);
			if(existTable) {
				// When b(1) and C(1) both hold, the existing target is dropped and existTable
				// becomes false, so the staging table is renamed into its place. Otherwise, when
				// b(2) and a(1) hold, the target is emptied but kept, so the copy leaves only the
				// staged rows in it.
				if (ibinput.b(1) && ibinput.C(1)) {
					TableHelper.DropTable(Database, table);
					existTable = false;
					if (Logger != null) {
						Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
							Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
							"Drop table {0}",
							new object[]{
								table.GetFullName('[', ']')
							});
					}
				} else if(ibinput.b(2) && ibinput.a(1)) {
					TableHelper.DeleteAllRows(Database, table);
					if (Logger != null) {
						Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
							Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
							"Truncate table {0}",
							new object[]{
								table.GetFullName('[', ']')
							});
					}
				}
			}
			// Interceptor.n is given the source and existing target columns before the copy only
			// when b(1) holds.
			if (existTable) {
				if (ibinput.b(1)) {
					Interceptor.n(table, templateColumns, oldColumns, ibinput);
				}
				if (Logger != null) {
					Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
						Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
						"Ensure the schema for the table {0}",
						new object[]{
							table.GetFullName('[', ']')
						});
				}

				TableHelper.CopyTableData(Database, tempTable, table);
				
				if (Logger != null) {
					Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
						Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
						"Copy table rows from table {0} to {1}",
						new object[]{
							tempTable.GetFullName('[', ']'),
							table.GetFullName('[', ']')
						});
				}
			} else {
				// Renaming moves the staged rows without copying them, and afterwards no table is
				// left under the staging name.
				TableHelper.RenameTable(Database, tempTable, table);
				if (Logger != null) {
					Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(
						Database.GetUserName()).WithPayload("[Insert Temporary Table Mode]"), 
						"Rename table {0} to {1}",
						new object[]{
							tempTable.GetFullName('[', ']'),
							table.GetFullName('[', ']')
						});
				}
			}
		}
	}
}
