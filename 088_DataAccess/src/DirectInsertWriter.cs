/*
 * Inserts source rows into the target table, either through the base class's command and adapter
 * path or, when the database supplies a table builder, through that builder. Transfer picks the
 * builder once per call and runs the row transfer in one verify transaction under the connection
 * lock. FlushBatch, given a DataTable batch, routes it according to whether BulkCopier is null.
 */
using System;
using System.Data;
using System.Data.Common;

using EvdeFen.Sql;
namespace DataAccess {
	/// <summary>
	/// Insert mode to use ADO.NET with Command.
	/// </summary>
	internal sealed class DirectInsertWriter : RowWriterBase {
		public DirectInsertWriter(RealDbDataAccess connection, ILogger logger, int instance) : base(connection, logger, instance) {
		}
		
		// insert rows into the table
		public override ColumnDataResult Transfer(IResultSet rs, SqlTable baseTable, ColumnInfo[] rsColumns, int[] rsColumnIndexes, ConnectionSettings ibinput) {			
			ColumnDataResult result = null;
			DbCommand insertCommand = null;
			try {			
				lock (Database.GetDbConnection()) {
					DataTable table;
					insertCommand = PrepareCommand(baseTable, rsColumns, rsColumnIndexes, out table, ibinput);
					ConnectionSettings innerIbInput = ibinput.Y();
					if (innerIbInput.B < 0) {
						innerIbInput.B = 0;
					}
					// BulkCopier is a field, so the choice made here governs every FlushBatch call
					// until the next Transfer. A null builder leaves the base adapter path in use.
					BulkCopier = Database.CreateTableBuilder(ibinput);
					if (BulkCopier != null) {
						BulkCopier.Qu(baseTable);
						BulkCopier.QW(TableHelper.SelectColumns(rsColumns, rsColumnIndexes));
						if (Logger != null) {
							Logger.Log(RealDbDataAccess.api, LogEntry2.SqlBulk.WithChannel(Database.GetUserName()).WithPayload("[Insert Mode]"), "Use the BulkCopy mode to insert data to table {0}", new object[]{
								BulkCopier.rA()
							});
						}
					}
					bool bModified = true;
					try {
						TableHelper.BeginVerifyTransaction(Database, false, ibinput.q, Logger);
						try {
							// Access is released only for the row transfer and is restored in the
							// finally even when the transfer throws.
							Database.ReleaseTableAccess(baseTable);
							result = TransferRows(insertCommand, table, rs, rsColumns, rsColumnIndexes, innerIbInput);
						} 
						finally {
							Database.PrepareTableAccess(baseTable);
						}
		
		
						TableHelper.CommitVerifyTransaction(Database, false, ibinput.q, Logger);
					} catch (Exception e) {
						TableHelper.RollbackVerifyTransaction(Database, false, ibinput.q, Logger, e);
						throw;
					} finally {
						TableHelper.NoOpHook(Database, bModified);
					}
				}
			} finally {
				if (insertCommand != null) {
					insertCommand.Dispose();
				}
			}			
					
			if (result == null) {
				result = new ColumnDataResult();
			}
			
			return result;
		}

		// create a SQL to insert row with placeholder
		protected internal override string BuildInsertSql(
			SqlTable table,
			ColumnInfo[] rsColumns,
			int[] rsColumnIndexes,
			ConnectionSettings ibinput) {
			SqlCollection<SqlColumn> columns = new SqlCollection<SqlColumn>();
			
			// Each mapped column becomes an INSERT column bound to @p(i+1), where i is its
			// position in rsColumns, so skipped columns leave gaps: {0, -1, 1} yields @p1 and @p3.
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
		protected internal override ColumnDataResult FlushBatch(DbDataAdapter kp, DbTransaction transaction,
			DataTable d) {
			if (BulkCopier == null) {
				return base.FlushBatch(kp, transaction, d);
			}
			// Rows are counted before the finally clears them. Clearing them even on failure
			// leaves the DataTable empty for the next batch.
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

		
		/// <summary>
		/// The values array becomes one row, so its order must match the DataTable's column order.
		/// </summary>
		protected internal override void AddRow(DataTable dt,object[] values) {
			dt.Rows.Add(values);
		}
	}
}
