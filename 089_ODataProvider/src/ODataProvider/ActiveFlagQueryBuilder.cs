/*
 * Builds the LogMiner change query for one table in which every mined change row carries an active
 * flag, and wraps the change results that the base class returns. BuildChangeQuery writes an inner
 * SELECT over V$LOGMNR_CONTENTS for the table's segment. For each change row it yields
 * _cdatasync_active (0 for DELETE, 1 otherwise), an optional one-letter _cdatasync_operation, the
 * commit time as a GMT timestamp, and each requested column mined from the undo image for deletes
 * or the redo image otherwise. The outer SELECT only picks those aliases out. ReadChanges lets
 * LogMinerSourceBase run that query, then hands its ChangeResultSet to OperationResultSet along
 * with the two flags given to the constructor.
 */
using System;
using EvdeFen;
using EvdeFen.Sql;

namespace ODataProvider
{
    sealed class ActiveFlagQueryBuilder : LogMinerSourceBase
    {
        /// <summary>
        /// Set by the constructor. If either this or keepHistory is true, the _cdatasync_operation
        /// column is added at both SELECT levels; both values are also passed on to
        /// OperationResultSet.
        /// </summary>
        private bool includeOperation;
        private bool keepHistory;

        public ActiveFlagQueryBuilder(OracleConnector connector, bool operation, bool history)
            : base(connector)
        {
            includeOperation = operation;
            this.keepHistory = history;
        }

        public override IResultSet ReadChanges(IDataStatement statement, QueryParameterCollection parameters)
        {
            // The cast holds because LogMinerSourceBase.ReadChanges always returns a
            // ChangeResultSet, even when the statement has no select and the inner result is null.
            return new OperationResultSet((ChangeResultSet)base.ReadChanges(statement, parameters), includeOperation, this.keepHistory);
        }

        public override string BuildChangeQuery(string schema, string table, ItemList2<string> columns, PrimaryKeyInfo[] primaryKeys, ColumnInfo[] columnInfos, bool quoted)
        {
            // The unprocessed names are kept for the SEG_OWNER and SEG_NAME filters, while the
            // names passed through Connection.Ou are used inside the MINE_VALUE column paths.
            string rawSchema = schema;
            string rawTable = table;
            schema = Connection.Ou(schema);
            table = Connection.Ou(table);
            // Only one ? placeholder appears in this query, and it stands for the lower SCN bound.
            // ReadChanges still binds both @replparam1 and @replparam2 to that same value.
            String fromClause = " FROM V$LOGMNR_CONTENTS WHERE SEG_OWNER = '{0}' AND SEG_NAME = '{1}' AND OPERATION IN ('DELETE','INSERT','UPDATE') AND " + ScnColumn + " > ?";
            SqlStringBuilder sql = new SqlStringBuilder();
            // The outer SELECT repeats the inner aliases in a fixed order: SCN, the requested
            // columns, _cdatasync_active, _cdatasync_start, and _cdatasync_operation only when a
            // flag asks for it.
            sql.OGI("SELECT ").OGI(ScnColumn).OGI(", ");
            for (int i = 0; i < columns.Ux(); i++)
            {
                sql.OGI(quoted ? Connection.Ou(columns.VI(i)) : columns.VI(i));
                if (i != columns.Ux() - 1)
                {
                    sql.OGI(", ");
                }
            }

            sql.OGI(" ,").OGI("_cdatasync_active").OGI(", ");
            sql.OGI("_cdatasync_start");
            if (includeOperation || this.keepHistory)
            {
                sql.OGI(" ,").OGI("_cdatasync_operation");
            }

            sql.OGI(" FROM (");
            sql.OGI("SELECT ").OGI(ScnColumn);
            // Deletes give 0 and every INSERT or UPDATE gives 1. Each change row keeps its own
            // flag; the rows are not reduced to the last change per key.
            sql.OGI(", CASE WHEN OPERATION = 'DELETE' THEN 0 ELSE 1 END AS ");
            sql.OGI("_cdatasync_active").OGI(", ");
            if (includeOperation || this.keepHistory)
            {
                sql.OGI("CASE OPERATION WHEN 'DELETE' THEN 'D' WHEN 'INSERT' THEN 'I' WHEN 'UPDATE' THEN 'U' END AS ").OGI("_cdatasync_operation").OGI(", ");
            }

            sql.OGI("SEQUENCE#, ");
            // COMMIT_TIMESTAMP is turned into text and back with the same pattern, so FROM_TZ
            // receives a plain TIMESTAMP, which it marks as GMT.
            sql.OGI("FROM_TZ(TO_TIMESTAMP(TO_CHAR(COMMIT_TIMESTAMP, 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'yyyy-mm-dd\"T\"HH24:MI:SS'), 'GMT') AS _cdatasync_start").OGI(", ");
            for (int j = 0; j < columns.Ux(); j++)
            {
                string columnName = quoted ? Connection.Ou(columns.VI(j)) : columns.VI(j);
                // A column missing from columnInfos gets null here and takes the untyped
                // MINE_VALUE branch below.
                ColumnInfo info = FindColumn(columnInfos, columns.VI(j));
                string systemType = info != null ? info.GetExtraInfo("SystemDataType") : null;
                if (info != null && (info.GetDataType() == 6 || info.GetDataType() == 5))
                {
                    // For date types the mined text is parsed with a LogInfo format. A dateType of
                    // 3 uses TO_TIMESTAMP_TZ with aka, 1 and 2 use TO_TIMESTAMP with ajz, and 4
                    // uses TO_TIMESTAMP with akb. For example, a system type of DATE normalizes to
                    // DATE and gets 4.
                    int dateType = ClassifyDateType(systemType);
                    if (dateType == 3)
                    {
                        // Deletes read UNDO_VALUE, the image before the change, so a deleted row
                        // still reports the values it had. Inserts and updates read REDO_VALUE.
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

            // The filtering FROM clause closes the inner SELECT; the derived table is given no
            // alias.
            sql.OGI(StringUtil.rd(fromClause, new string[] { rawSchema, rawTable }));
            sql.OGI(")");
            return sql.ToString();
        }

        /// <summary>
        /// Tells callers that the rows carry _cdatasync_active; the base class answers false.
        /// </summary>
        public override bool HasActiveFlag()
        {
            return true;
        }
    }
}
