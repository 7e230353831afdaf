/*
 * Builds the LogMiner contents query that returns, for each primary key of one table, only its
 * most recent captured change, with a flag that marks deletes. The base class supplies the SCN
 * column name, the type codes, the column lookup and the time zone test. Its ExecuteReader calls
 * BuildContentsQuery once per read, after it has resolved the columns and primary keys. The SQL
 * joins two scans of V$LOGMNR_CONTENTS on SCN and SEQUENCE#: one mines every requested column, and
 * the other ranks the changes per key so that only the newest is kept.
 */
namespace DataAccess
{
    using System;

    using EvdeFen.Sql;

    /// <summary>
    /// Rows from this reader carry _cdatasync_deleted instead of the active, start and operation
    /// columns that LogMinerSyncReader emits.
    /// </summary>
    internal class LogMinerReader : LogMinerReaderBase
    {
        public LogMinerReader(OracleProvider provider) : base(provider)
        {
        }

        /// <summary>
        /// Returns SQL text with three levels of nesting; the order of columns fixes the output
        /// order, and each entry of primaryKeys becomes one term of the PARTITION BY list.
        /// </summary>
        public override string BuildContentsQuery(string schema, string table, ItemList2<string> columns, PrimaryKeyInfo[] primaryKeys, ColumnInfo[] columnInfos)
        {
            // Do not add non-ASCII characters in this statement.
            string fromClause = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumn + " > ?";

            // The outer projection reads SCN, the delete flag and then the requested columns, in
            // the caller's order, from subQuery1 after the join.
            TextBuffer sql = new TextBuffer();
            sql.Append("SELECT ").Append(ScnColumn).Append(", ");
            sql.Append("_cdatasync_deleted").Append(", ");
            for (int index = 0; index < columns.tG(); index++)
            {
                sql.Append(columns.yG(index));
                if (index != columns.tG() - 1)
                {
                    sql.Append(", ");
                }
            }
            // subQuery1 opens here and yields one row per DELETE, INSERT or UPDATE on the segment
            // above the SCN parameter.
            sql.Append(" FROM (");

            sql.Append("SELECT ").Append(ScnColumn);
            // DELETE maps to 1 and INSERT or UPDATE map to 0, so _cdatasync_deleted is 1 only for
            // removed rows.
            sql.Append(", CASE WHEN OPERATION = 'DELETE' THEN 1 ELSE 0 END AS ");
            sql.Append("_cdatasync_deleted").Append(", ");
            // SEQUENCE# is carried along so that the join can tell apart several changes that
            // share one SCN.
            sql.Append("SEQUENCE#, ");

            for (int index = 0; index < columns.tG(); index++)
            {
                string columnName = columns.yG(index);
                ColumnInfo column = FindColumn(columnInfos, columnName);
                // The SystemDataType extra info decides the time zone handling; a column that is
                // absent from columnInfos falls to the plain MINE_VALUE branch.
                string systemType = column != null ? column.GetExtraInfo("SystemDataType") : null;
                bool withTimeZone = systemType != null && IsTimestampWithTimeZone(systemType);
                // Date and datetime columns are converted back from the text that MINE_VALUE
                // returns. A DELETE reads the before-image in UNDO_VALUE, so a deleted row still
                // reports its last values; INSERT and UPDATE read the after-image in REDO_VALUE.
                if (column != null && (column.GetDataType() == DateTimeTypeCode || column.GetDataType() == DateTypeCode))
                {
                    // Time zone columns use FF9 fractional seconds plus TZR and upper-case the
                    // schema and table in the MINE_VALUE path; other datetimes use FF6 and pass
                    // the names as given.
                    if (withTimeZone)
                    {
                        sql.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(columnName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF9 AM TZR')");
                    }
                    else
                    {
                        sql.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(columnName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
                    }
                    if (withTimeZone)
                    {
                        sql.Append("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.Append("'").Append(schema.ToUpper()).Append(".").Append(table.ToUpper()).Append(".").Append(columnName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF9 AM TZR')");
                    }
                    else
                    {
                        sql.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(columnName).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
                    }
                    // The alias repeats the requested name so the outer SELECT can refer to it.
                    sql.Append("END AS ").Append(columns.yG(index));
                }
                else
                {
                    // Non-date columns pass through as the text MINE_VALUE yields, again taking
                    // the undo value for DELETE and the redo value otherwise.
                    sql.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                    sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(columnName).Append("') ");
                    sql.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                    sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(columnName).Append("') ");
                    sql.Append("END AS ").Append(columns.yG(index));
                }
                if (index != columns.tG() - 1)
                {
                    sql.Append(", ");
                }
            }
            // Closes subQuery1 with the FROM clause built from fromClause, with schema and table
            // passed to StringUtil.YR; its SCN > ? holds the lower bound.
            sql.Append(StringUtil.YR(fromClause, new string[]
            {
                schema,
                table
            }));
            // The RIGHT JOIN keeps every row of subQuery2, which is the newest change per key, and
            // subQuery1 supplies the column values where SCN and SEQUENCE# match.
            sql.Append(") subQuery1 RIGHT JOIN (");

            sql.Append("SELECT ").Append(ScnColumn).Append(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
            sql.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
            // ROW_NUMBER restarts for each distinct primary key value and numbers that key's
            // changes from the highest SCN down, with the highest SEQUENCE# first on a tie. For a
            // key changed at SCN 100, and twice at SCN 250 with sequences 4 and 7, the change at
            // SCN 250 sequence 7 gets 1.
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

            // The innermost scan mines only the key columns, with the same date and time zone
            // rules as subQuery1, so the partition values are the key as it stood before a delete
            // or after an insert or update.
            sql.Append("SELECT ").Append(ScnColumn).Append(", SEQUENCE#, ");
            for (int index = 0; index < primaryKeys.Length; index++)
            {
                string keyName = primaryKeys[index].GetColumnName();
                ColumnInfo column;
                column = FindColumn(columnInfos, keyName);
                string systemType = column != null ? column.GetExtraInfo("SystemDataType") : null;
                bool withTimeZone = systemType != null && IsTimestampWithTimeZone(systemType);
                if (column != null && (column.GetDataType() == DateTimeTypeCode || column.GetDataType() == DateTypeCode))
                {
                    if (withTimeZone)
                    {
                        sql.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(primaryKeys[index].GetColumnName()).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF9 AM TZR')");
                    }
                    else
                    {
                        sql.Append("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(primaryKeys[index].GetColumnName()).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
                    }
                    if (withTimeZone)
                    {
                        sql.Append("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(primaryKeys[index].GetColumnName()).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF9 AM TZR')");
                    }
                    else
                    {
                        sql.Append("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(primaryKeys[index].GetColumnName()).Append("') ").Append(", 'DD-MON-RR HH.MI.SS.FF6 AM')");
                    }
                    sql.Append("END AS ").Append(primaryKeys[index].GetColumnName());
                }
                else
                {
                    sql.Append("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                    sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(primaryKeys[index].GetColumnName()).Append("') ");
                    sql.Append("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                    sql.Append("'").Append(schema).Append(".").Append(table).Append(".").Append(primaryKeys[index].GetColumnName()).Append("') ");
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
            // Keeps only the first-ranked row per key, renamed LAST_SCN and LAST_SEQUENCE for the
            // join.
            sql.Append(")) WHERE _INDEX = 1");
            sql.Append(") subQuery2 ON subQuery1.").Append(ScnColumn).Append("  = subQuery2.LAST_SCN");
            sql.Append(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");
            return sql.ToString();
        }
    }
}
