/*
 * Provides the LogMiner reader whose rows describe each primary key's latest change with an active
 * flag, a commit time and, when asked, an operation code. ExecuteReader reuses the base pipeline
 * and wraps its ColumnMappedResultSet in a SyncResultSet that receives the same two flags.
 * BuildContentsQuery follows the base layout: a mined scan of every requested column, right-joined
 * to a per-key ranking that keeps only the newest SCN and SEQUENCE#.
 */
namespace DataAccess
{
    using System;

    using EvdeFen.Sql;

    internal sealed class LogMinerSyncReader : LogMinerReaderBase
    {
        /// <summary>
        /// Either flag adds the _cdatasync_operation column to the generated SQL, and both flags
        /// are handed to SyncResultSet.
        /// </summary>
        private bool includeOperation;
        private bool keepHistory;

        public LogMinerSyncReader(OracleProvider provider, bool includeOperation, bool keepHistory) : base(provider)
        {
            this.includeOperation = includeOperation;
            this.keepHistory = keepHistory;
        }

        public override IResultSet ExecuteReader(IDataStatement statement, QueryParameterCollection parameters)
        {
            // The cast holds because the base ExecuteReader always returns a
            // ColumnMappedResultSet.
            return new SyncResultSet((ColumnMappedResultSet)base.ExecuteReader(statement, parameters), this.includeOperation, this.keepHistory);
        }

        /// <summary>
        /// Schema, table and key names are upper-cased in every MINE_VALUE path here, while the
        /// output aliases keep the names as requested.
        /// </summary>
        public override string BuildContentsQuery(string schema, string table, ItemList2<string> columns, PrimaryKeyInfo[] primaryKeys, ColumnInfo[] columnInfos)
        {
            // Do not add non-ASCII characters in this statement.
            string fromClause = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumn + " > ?";
            TextBuffer sql = new TextBuffer();
            // The outer column order is SCN, the requested columns, _cdatasync_active,
            // _cdatasync_start and then _cdatasync_operation when it is present.
            sql.Append("SELECT ").Append(ScnColumn).Append(", ");

            for (int index = 0; index < columns.tG(); index++)
            {
                sql.Append(columns.yG(index));
                if (index != columns.tG() - 1)
                {
                    sql.Append(", ");
                }
            }

            sql.Append(" ,").Append("_cdatasync_active").Append(", ");
            sql.Append("_cdatasync_start");
            // This condition must match the one at the inner select, or the outer SELECT would
            // name a column that subQuery1 does not produce.
            if (includeOperation || keepHistory)
            {
                sql.Append(" ,").Append("_cdatasync_operation");
            }
            sql.Append(" FROM (");

            sql.Append("SELECT ").Append(ScnColumn);
            // Active is the inverse of the base reader's deleted flag: DELETE gives 0, and INSERT
            // or UPDATE give 1.
            sql.Append(", CASE WHEN OPERATION = 'DELETE' THEN 0 ELSE 1 END AS ");
            sql.Append("_cdatasync_active").Append(", ");
            if (includeOperation || keepHistory)
            {
                sql.Append("CASE OPERATION WHEN 'DELETE' THEN 'D' WHEN 'INSERT' THEN 'I' WHEN 'UPDATE' THEN 'U' END AS ").Append("_cdatasync_operation").Append(", ");
            }
            // SEQUENCE# orders changes that share an SCN and joins the two halves of the query.
            sql.Append("SEQUENCE#, ");
            // Reformats COMMIT_TIMESTAMP through text and stamps it as GMT. Both patterns use
            // HH24, so an afternoon 15:04:05 keeps its hour.
            sql.Append("FROM_TZ(TO_TIMESTAMP(TO_CHAR(COMMIT_TIMESTAMP, 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'GMT') AS _cdatasync_start").Append(", ");

            for (int index = 0; index < columns.tG(); index++)
            {
                string columnName = columns.yG(index);
                ColumnInfo column = FindColumn(columnInfos, columnName);
                string systemType = column != null ? column.GetExtraInfo("SystemDataType") : null;
                bool withTimeZone = systemType != null && IsTimestampWithTimeZone(systemType);
                // Date and datetime columns are parsed back from MINE_VALUE text. A DELETE reads
                // UNDO_VALUE so a removed row keeps its last values, and other operations read
                // REDO_VALUE. Time zone types use FF9 with TZR, and the others use FF6.
                if (column != null && (column.GetDataType() == DateTimeTypeCode || column.GetDataType() == DateTypeCode))
                {
                    if (withTimeZone)
                    {
                        sql.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(columnName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF9 AM TZR')");
                    }
                    else
                    {
                        sql.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(columnName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
                    }
                    if (withTimeZone)
                    {
                        sql.Append("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(columnName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF9 AM TZR')");
                    }
                    else
                    {
                        sql.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(columnName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
                    }
                    sql.Append("END AS ").Append(columns.yG(index));
                }
                else
                {
                    // Other types are returned as MINE_VALUE text with the same choice between
                    // undo and redo.
                    sql.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                    sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(columnName).Append("') ");
                    sql.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                    sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(columnName).Append("') ");
                    sql.Append("END AS ").Append(columns.yG(index));
                }
                if (index != columns.tG() - 1)
                {
                    sql.Append(", ");
                }
            }
            // subQuery1 takes every qualifying change above the SCN parameter, with schema and
            // table passed to StringUtil.YR to build the clause.
            sql.Append(StringUtil.YR(fromClause, new string[]
            {
                schema,
                table
            }));
            // The RIGHT JOIN keeps the newest change for each key and pulls its mined columns from
            // subQuery1 by SCN and SEQUENCE#.
            sql.Append(") subQuery1 RIGHT JOIN (");

            sql.Append("SELECT ").Append(ScnColumn).Append(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
            sql.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
            // Ranks each key's changes by SCN and then SEQUENCE#, both descending; with two
            // changes at SCN 300 with sequences 2 and 5, the one with sequence 5 ranks 1.
            sql.Append("ROW_NUMBER() OVER(PARTITION BY ");
            for (int index = 0; index < primaryKeys.Length; index++)
            {
                sql.Append(primaryKeys[index].GetColumnName());
                if (index != primaryKeys.Length - 1)
                {
                    sql.Append(",");
                }
            }
            sql.Append(" ORDER BY ").Append(ScnColumn).Append(" desc, SEQUENCE# desc) AS _INDEX FROM (");

            sql.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
            for (int index = 0; index < primaryKeys.Length; index++)
            {
                // The upper-cased key name serves both the column lookup and the MINE_VALUE path,
                // while the END AS alias keeps the original spelling so that PARTITION BY can
                // refer to it.
                string keyName = primaryKeys[index].GetColumnName().ToUpper();
                ColumnInfo column;
                column = FindColumn(columnInfos, keyName);
                string systemType = column != null ? column.GetExtraInfo("SystemDataType") : null;
                bool withTimeZone = systemType != null && IsTimestampWithTimeZone(systemType);
                if (column != null && (column.GetDataType() == DateTimeTypeCode || column.GetDataType() == DateTypeCode))
                {
                    if (withTimeZone)
                    {
                        sql.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(keyName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF9 AM TZR')");
                    }
                    else
                    {
                        sql.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(keyName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
                    }
                    if (withTimeZone)
                    {
                        sql.Append("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(keyName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF9 AM TZR')");
                    }
                    else
                    {
                        sql.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(keyName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
                    }
                    sql.Append("END AS ").Append(primaryKeys[index].GetColumnName());
                }
                else
                {
                    sql.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                    sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(keyName).Append("') ");
                    sql.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                    sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(keyName).Append("') ");
                    sql.Append("END AS ").Append(primaryKeys[index].GetColumnName());
                }
                if (index != primaryKeys.Length - 1)
                {
                    sql.Append(", ");
                }
            }
            sql.Append(StringUtil.YR(fromClause, new string[]
            {
                schema,
                table
            }));
            // Only rank 1 survives, and it is exposed as LAST_SCN and LAST_SEQUENCE for the join.
            sql.Append(")) WHERE _INDEX = 1");
            sql.Append(") subQuery2 ON subQuery1.").Append(ScnColumn).Append("  = subQuery2.LAST_SCN");
            sql.Append(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");
            return sql.ToString();
        }
    }
}
