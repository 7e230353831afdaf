/*
 * Removes target rows that match source rows, or marks them as deleted. BuildInsertSql produces a
 * parameterised DELETE, or an UPDATE of _cdatasync_deleted when the asb setting matches
 * "SoftDelete". Transfer has the base class prepare a command from that SQL and runs TransferRows
 * inside one verify transaction while holding the connection lock.
 */
using System;
using System.Data.Common;
using System.Data;
using EvdeFen.Sql;
namespace DataAccess {
	/// <summary>
	/// Delete mode to use with ADO.NET command.
	/// </summary>
	internal sealed class DeleteWriter : RowWriterBase {
		public DeleteWriter(RealDbDataAccess connection, ILogger logger, int instance) : base(connection, logger, instance) {
		}
		
		// delete or soft-delete rows matching the given column values
		public override ColumnDataResult Transfer(IResultSet rs, SqlTable baseTable, ColumnInfo[] rsColumns, int[] rsColumnIndexes, ConnectionSettings ibinput) {			
			ColumnDataResult result = null;
			DbCommand insertCommand = null;
			try {			
				// Locking the shared connection object keeps other writers that lock it from
				// interleaving their statements with these.
				lock (Database.GetDbConnection()) {
					DataTable table;
					insertCommand = PrepareCommand(baseTable, rsColumns, rsColumnIndexes, out table, ibinput);
					// The settings returned by Y have B raised to 0 when it is negative, before
					// they reach TransferRows.
					ConnectionSettings innerIbInput = ibinput.Y();
					if (innerIbInput.B < 0) {
						innerIbInput.B = 0;
					}
					bool bModified = true;
					try {
						TableHelper.BeginVerifyTransaction(Database, false, ibinput.q, Logger);
						try {
							// Table access is released for the row transfer and restored in the
							// finally, so PrepareTableAccess runs even when TransferRows throws.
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
					
			// Callers get an empty result instead of null.
			if (result == null) {
				result = new ColumnDataResult();
			}
			
			return result;
		}
		
		// create a SQL to delete (or soft-delete) a row with placeholders
		protected internal override string BuildInsertSql(
			SqlTable table,
			ColumnInfo[] rsColumns,
			int[] rsColumnIndexes,
			ConnectionSettings ibinput) {
			
			SqlConditionNode pkSql = null;

			// Only mapped columns (index not -1) join the criteria, ANDed in order, and the
			// parameter number comes from the position i rather than the column index. Example:
			// rsColumnIndexes {1, -1, 0} gives rsColumns[1] = @p1 AND rsColumns[0] = @p3.
			// rsColumnIndexes must be at least as long as rsColumns.
			for (int i = 0; i < rsColumns.Length; i++) {
				if (rsColumnIndexes[i] != -1) {
					SqlGeneralColumn column = new SqlGeneralColumn(
						rsColumns[rsColumnIndexes[i]].GetColumnName());
					SqlValueExpression value = new SqlValueExpression("@p" + (i+1));
					if (pkSql == null) {
						pkSql = new SqlCriteria(
							column, ComparisonType.EQUAL, value);
					} else {
						pkSql = new SqlCondition(
							pkSql,
							SqlLogicalOperator.And, 
							new SqlCriteria(
								column, ComparisonType.EQUAL, value));
					}
				}
			}

			// Soft delete sets _cdatasync_deleted to the database's converted true value under the
			// same criteria instead of deleting the row.
			if (StringUtil.Iq(ibinput.asb, "SoftDelete")) {
				SqlUpdateStatement upd =
					new SqlUpdateStatement((Dialect)null);
				upd.SetTable(table);

				SqlCollection<SqlColumn> cols = 
					new SqlCollection<SqlColumn>();
			
				SqlExpression syncDeleted = new SqlValueExpression(
					SqlValueType.BOOLEAN, StringUtil.@as(Database.ConvertValue(true, 3, 0)));
				SqlColumn colSyncDeleted = new SqlGeneralColumn("_cdatasync_deleted", 
					syncDeleted);

				cols.Add(colSyncDeleted);

				upd.SetColumns(cols);
				upd.SetCriteria(pkSql);

				return Database.BuildSqlText(upd);
			}

			SqlDeleteStatement deleteStatement =
				new SqlDeleteStatement((Dialect)null);
			deleteStatement.SetTable(table);
			deleteStatement.SetCriteria(pkSql);
			
			return Database.BuildSqlText(deleteStatement);
		}
	}
}
