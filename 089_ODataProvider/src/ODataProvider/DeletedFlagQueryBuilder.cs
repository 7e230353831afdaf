/*
 * Builds a LogMiner change query that returns, for each primary key seen in the mined changes,
 * only its latest change, with _cdatasync_deleted set to 1 when that change is a DELETE. subQuery1
 * lists every DELETE, INSERT or UPDATE on the table after the bound SCN, with each requested
 * column mined from the undo image for deletes and from the redo image otherwise. subQuery2 mines
 * only the primary key columns from the same rows, numbers them per key by SCN and SEQUENCE#
 * descending, and keeps the first. Joining the two on SCN and SEQUENCE# drops every change that a
 * later one on the same key supersedes. LogMinerSourceBase.ReadChanges runs the text and binds the
 * SCN bound.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;

namespace ODataProvider
{
    class DeletedFlagQueryBuilder : LogMinerSourceBase
    {
        public DeletedFlagQueryBuilder(OracleConnector connector)
            : base(connector)
        {
        }

        public override string BuildChangeQuery(string schema, string table, ItemList2<string> columns, PrimaryKeyInfo[] primaryKeys, ColumnInfo[] columnInfos, bool quoted)
        {
            string rawSchema = schema;
            string rawTable = table;
            schema = Connection.Ou(schema);
            table = Connection.Ou(table);
            // This clause is emitted twice, once per subquery, so the finished text has two ?
            // placeholders. ReadChanges binds both, as @replparam1 and @replparam2, to the same
            // SCN.
            String fromClause = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumn + " > ?";
            SqlStringBuilder sql = new SqlStringBuilder();
            sql.OGI("SELECT ").OGI(ScnColumn).OGI(", ");
            // The outer list takes SCN, the flag and the columns without qualifiers. This works
            // because subQuery2 renames its own SCN and SEQUENCE# to LAST_SCN and LAST_SEQUENCE,
            // so those names stay unambiguous after the join.
            sql.OGI("_cdatasync_deleted").OGI(", ");
            for (int i = 0; i < columns.Ux(); i++)
            {
                sql.OGI(quoted ? Connection.Ou(columns.VI(i)) : columns.VI(i));
                if (i != columns.Ux() - 1)
                {
                    sql.OGI(", ");
                }
            }

            sql.OGI(" FROM (");
            sql.OGI("SELECT ").OGI(ScnColumn);
            // The reverse of the active flag in ActiveFlagQueryBuilder: 1 for a delete, 0 for an
            // insert or update.
            sql.OGI(", CASE WHEN OPERATION = 'DELETE' THEN 1 ELSE 0 END AS ");
            sql.OGI("_cdatasync_deleted").OGI(", ");
            // SEQUENCE# is carried out of subQuery1 so that the join can compare it with
            // LAST_SEQUENCE.
            sql.OGI("SEQUENCE#, ");
            for (int j = 0; j < columns.Ux(); j++)
            {
                string columnName = quoted ? Connection.Ou(columns.VI(j)) : columns.VI(j);
                ColumnInfo info = FindColumn(columnInfos, columns.VI(j));
                string systemType = info != null ? info.GetExtraInfo("SystemDataType") : null;
                // Date types 6 and 5 are parsed back from the mined text with the format from
                // LogInfo that matches the type. ClassifyDateType gives 1 to 4, an unknown name
                // being taken as 1.
                if (info != null && (info.GetDataType() == 6 || info.GetDataType() == 5))
                {
                    int dateType = ClassifyDateType(systemType);
                    if (dateType == 3)
                    {
                        // Deletes mine UNDO_VALUE and the other operations mine REDO_VALUE, so a
                        // deleted row still reports the column values it had before the delete.
                        sql.OGI("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(columnName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.aka).OGI("')");
                        sql.OGI("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(columnName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.aka).OGI("')");
                    }
                    else if (dateType == 1 || dateType == 2)
                    {
                        sql.OGI("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(columnName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.ajz).OGI("')");
                        sql.OGI("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(columnName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.ajz).OGI("')");
                    }
                    else if (dateType == 4)
                    {
                        sql.OGI("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(columnName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.akb).OGI("')");
                        sql.OGI("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(columnName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.akb).OGI("')");
                    }

                    sql.OGI("END AS ").OGI(columnName);
                }
                else
                {
                    sql.OGI("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                    sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(columnName).OGI("') ");
                    sql.OGI("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                    sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(columnName).OGI("') ");
                    sql.OGI("END AS ").OGI(columnName);
                }

                if (j != columns.Ux() - 1)
                {
                    sql.OGI(", ");
                }
            }

            sql.OGI(StringUtil.rd(fromClause, new string[] { rawSchema, rawTable }));
            // subQuery2 decides which rows survive: the RIGHT JOIN keeps each of its
            // latest-per-key rows and attaches the subQuery1 row with the same SCN and SEQUENCE#.
            sql.OGI(") subQuery1 RIGHT JOIN (");
            sql.OGI("SELECT ").OGI(ScnColumn).OGI(" AS LAST_SCN, SEQUENCE# AS LAST_SEQUENCE FROM (");
            sql.OGI("SELECT ").OGI(ScnColumn).OGI(", SEQUENCE#, ");
            // Partitions by the mined key values. The names here must equal the aliases the
            // innermost SELECT gives the key columns, which is why both are built from
            // GetColumnName with the same quoted choice.
            sql.OGI("ROW_NUMBER() OVER(PARTITION BY ");
            for (int k = 0; k < primaryKeys.Length; k++)
            {
                sql.OGI(quoted ? Connection.Ou(primaryKeys[k].GetColumnName()) : primaryKeys[k].GetColumnName());
                if (k != primaryKeys.Length - 1)
                {
                    sql.OGI(",");
                }
            }

            // Orders newest first: the highest SCN wins and SEQUENCE# breaks ties within one SCN,
            // so _INDEX = 1 marks the last change per key. Example: key 7 inserted at SCN 100,
            // updated at 105 and deleted at 110 keeps only the SCN 110 row, which has
            // _cdatasync_deleted 1 and values mined from UNDO_VALUE.
            sql.OGI(" ORDER BY ").OGI(ScnColumn).OGI(" desc, SEQUENCE# desc) AS _INDEX FROM (");
            sql.OGI("SELECT ").OGI(ScnColumn).OGI(", SEQUENCE#, ");
            for (int n = 0; n < primaryKeys.Length; n++)
            {
                string keyName = quoted ? Connection.Ou(primaryKeys[n].GetColumnName()) : primaryKeys[n].GetColumnName();
                // The lookup uses the unprocessed key name. A key absent from columnInfos falls to
                // the plain MINE_VALUE branch.
                ColumnInfo keyInfo = FindColumn(columnInfos, primaryKeys[n].GetColumnName());
                string keySystemType = keyInfo != null ? keyInfo.GetExtraInfo("SystemDataType") : null;
                if (keyInfo != null && (keyInfo.GetDataType() == 6 || keyInfo.GetDataType() == 5))
                {
                    int keyDateType = ClassifyDateType(keySystemType);
                    if (keyDateType == 3)
                    {
                        // Key values come from UNDO_VALUE for deletes and REDO_VALUE otherwise, so
                        // a delete is grouped under the key value the row had before it was
                        // removed.
                        sql.OGI("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(keyName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.aka).OGI("')");
                        sql.OGI("ELSE TO_TIMESTAMP_TZ(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(keyName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.aka).OGI("')");
                    }
                    else if (keyDateType == 1 || keyDateType == 2)
                    {
                        sql.OGI("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(keyName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.ajz).OGI("')");
                        sql.OGI("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(keyName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.ajz).OGI("')");
                    }
                    else if (keyDateType == 4)
                    {
                        sql.OGI("CASE WHEN OPERATION = 'DELETE' THEN TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(keyName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.akb).OGI("')");
                        sql.OGI("ELSE TO_TIMESTAMP(DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                        sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(keyName).OGI("') ").OGI(", '").OGI(Connection.LogInfo.akb).OGI("')");
                    }

                    sql.OGI("END AS ").OGI(keyName);
                }
                else
                {
                    sql.OGI("CASE WHEN OPERATION = 'DELETE' THEN DBMS_LOGMNR.MINE_VALUE(UNDO_VALUE, ");
                    sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(keyName).OGI("') ");
                    sql.OGI("ELSE DBMS_LOGMNR.MINE_VALUE(REDO_VALUE, ");
                    sql.OGI("'").OGI(schema).OGI(".").OGI(table).OGI(".").OGI(keyName).OGI("') ");
                    sql.OGI("END AS ").OGI(keyName);
                }

                if (n != primaryKeys.Length - 1)
                {
                    sql.OGI(", ");
                }
            }

            sql.OGI(StringUtil.rd(fromClause, new string[] { rawSchema, rawTable }));
            // Closes the two nested derived tables and keeps rank 1 only.
            sql.OGI(")) WHERE _INDEX = 1");
            // SCN alone does not single out one change, so SEQUENCE# is compared as well.
            sql.OGI(") subQuery2 ON subQuery1.").OGI(ScnColumn).OGI("  = subQuery2.LAST_SCN");
            sql.OGI(" AND subQuery1.SEQUENCE# = subQuery2.LAST_SEQUENCE");
            return sql.ToString();
        }
    }
}
