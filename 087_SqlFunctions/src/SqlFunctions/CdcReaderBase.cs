/*
 * Reads change data for one PostgreSQL logical replication slot through Source. It works only with
 * the test_decoding or wal2json plugin, whichever the slot reports. GetCdcPosition looks up the
 * slot's plugin and then peeks the slot to record a begin and end transaction id per table key.
 * Those ranges stay in cdcInfoCache until ForgetPosition drops them. ExecuteChanges turns the
 * requested columns and a starting xid into a starting LSN and asks the subclass's
 * BuildChangeQuery for the change SQL. It then hands the open statement and result set, with a
 * decoder for the plugin, to a ChangeResultSet. Reads use pg_logical_slot_peek_changes, which
 * leaves the slot as it is; only ConsumeOldChanges, run from ForgetPosition, calls
 * pg_logical_slot_get_changes to discard changes committed more than five days ago.
 */
using System;
using EvdeFen.Sql;

namespace SqlFunctions {
    internal abstract partial class CdcReaderBase : IReplicator {
        protected internal CacheConnection Source;
        protected internal string SlotName;
        /// <summary>
        /// Keyed by BuildTableKey's lower-cased name, each value a CdcXidRange. An entry lives
        /// until ForgetPosition removes it, so repeated calls for a table reuse the xids from the
        /// first peek rather than the slot's current contents.
        /// </summary>
        private SynchronizedHashtable cdcInfoCache = new SynchronizedHashtable();
        private IDataConnection dataConnection;
        /// <summary>
        /// Null until GetCdcPosition fills it from pg_replication_slots. This class reloads it only
        /// while it is still null, so later calls keep the first plugin name that was read.
        /// </summary>
        protected internal string DecodingPlugin;

        public CdcReaderBase(CacheConnection source, string slotName, IDataConnection dataConnection) {
            Source = source;
            SlotName = slotName;
            this.dataConnection = dataConnection;
        }

        /// <summary>
        /// Returns the table's cached xid range, building it on first use. The slot-name and plugin
        /// checks run on every call, even on a cache hit, so an invalid slot name or an unsupported
        /// plugin throws before any cached value is returned.
        /// </summary>
        public CdcXidRange GetCdcPosition(string catalog, string schema, string table) {
            IResultSet resultSet = null;
            IDataStatement statement = null;
            if (StringUtil2.ge(SlotName)) {
                throw new ProviderException("[PGSQL CDC]", "The 'LogicalReplicationSlot' property cannot be empty");
            }

            // If the slot has no row in pg_replication_slots, the field stays null, the plugin
            // check below throws, and the next call runs this query again.
            if (DecodingPlugin == null) {
                try {
                    // The slot name is spliced into the SQL text, so EscapeLiteral doubles any
                    // single quotes in it first.
                    string query = "select plugin from pg_replication_slots where slot_name = '" + EscapeLiteral(SlotName) + "'";
                    statement = Source.CreateStatement(new SQLQuery(SqlParser.Parse(query), 1));
                    resultSet = Source.ExecuteQuery(statement, null, 8);
                    if (resultSet.Next()) {
                        DecodingPlugin = (string)resultSet.GetValue(0);
                    }
                } catch (Exception ex) {
                    throw new ProviderException("[PGSQL CDC]", "Failed to get the plugin, error: " + StringUtil2.QA(ex), ex);
                } finally {
                    if (resultSet != null) {
                        try {
                            resultSet.Close();
                        } catch (Exception) {
                        }
                    }

                    if (statement != null) {
                        try {
                            statement.Close();
                        } catch (Exception) {
                        }
                    }
                }
            }

            if (StringUtil2.ge(DecodingPlugin)) {
                throw new ProviderException("[PGSQL CDC]", "The decoding plugin of slot cannot be empty");
            }

            if (!StringUtil2.ch(DecodingPlugin, "test_decoding") && !StringUtil2.ch(DecodingPlugin, "wal2json")) {
                throw new ProviderException("[PGSQL CDC]", "Unsupported decoding plugin: " + DecodingPlugin);
            }

            // Every part is lower-cased, so names that differ only in letter case share one cache
            // entry.
            string tableKey = BuildTableKey(catalog, schema, table);
            if (!cdcInfoCache.ContainsKey(tableKey)) {
                CdcXidRange cdcInfo = new CdcXidRange();
                cdcInfo.Schema = schema;
                cdcInfo.Table = table;

                try {
                    // The peek is not filtered by table, so BeginXid is the xid of the first
                    // change left anywhere in the slot, not of this table's first change.
                    string query = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL) limit 1";
                    statement = Source.CreateStatement(new SQLQuery(SqlParser.Parse(query), 1));
                    resultSet = Source.ExecuteQuery(statement, null, 8);
                    if (resultSet.Next()) {
                        cdcInfo.BeginXid = (string)resultSet.GetValue(0);
                    }
                } catch (Exception ex2) {
                    throw new ProviderException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil2.QA(ex2), ex2);
                } finally {
                    if (resultSet != null) {
                        try {
                            resultSet.Close();
                        } catch (Exception) {
                        }
                    }

                    if (statement != null) {
                        try {
                            statement.Close();
                        } catch (Exception) {
                        }
                    }
                }

                try {
                    // With a begin xid found, EndXid becomes the xid of the newest change by lsn.
                    // Otherwise both are set to "-1", the marker that GetPositionStatus and
                    // ConsumeOldChanges check for.
                    if (!StringUtil2.ge(cdcInfo.BeginXid)) {
                        string query = "select xid from pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL) order by lsn desc limit 1";
                        statement = Source.CreateStatement(new SQLQuery(SqlParser.Parse(query), 1));
                        resultSet = Source.ExecuteQuery(statement, null, 8);
                        if (resultSet.Next()) {
                            cdcInfo.EndXid = (string)resultSet.GetValue(0);
                        }
                    } else {
                        cdcInfo.BeginXid = "-1";
                        cdcInfo.EndXid = cdcInfo.BeginXid;
                    }
                } catch (Exception ex3) {
                    throw new ProviderException("[PGSQL CDC]", "Failed to get the CDC info, error: " + StringUtil2.QA(ex3), ex3);
                } finally {
                    if (resultSet != null) {
                        try {
                            resultSet.Close();
                        } catch (Exception) {
                        }
                    }

                    if (statement != null) {
                        try {
                            statement.Close();
                        } catch (Exception) {
                        }
                    }
                }

                Log2("Query CDC information completed. Begin xid: " + cdcInfo.BeginXid + ", End xid: " + cdcInfo.EndXid, RealDbDataAccessBase.DebugLogLevel);
                // Put runs only after both queries succeed; a failure throws before this point, so
                // no half-filled range is cached.
                cdcInfoCache.Put(tableKey, cdcInfo);
            }

            return (CdcXidRange)cdcInfoCache.GetValue(tableKey);
        }

        public void DoNothing(object first, object second) {
        }

        public string GetStartXid(string catalog, string schema, string table) {
            return GetCdcPosition(catalog, schema, table).BeginXid;
        }

        public string GetEndXid(string catalog, string schema, string table) {
            return GetCdcPosition(catalog, schema, table).EndXid;
        }

        /// <summary>
        /// Matches the xid column that every change query from BuildChangeQuery selects.
        /// </summary>
        public string GetXidColumn(string catalog, string schema, string table) {
            return "xid";
        }

        /// <summary>
        /// Opens a change read for the table named in the statement's SELECT. The result depends on
        /// the cached or supplied begin xid and on the subclass's query.
        /// </summary>
        public virtual IResultSet ExecuteChanges(IDataStatement statement, QueryParameterCollection parameters) {
            SqlTable table = statement.GetQuery().GetQuery().GetSelect().GetTable();
            ColumnInfo[] allColumns = Source.GetColumns(table.GetCatalog(), table.GetSchema(), table.GetName());
            // This call matters beyond its result: it validates the slot and loads DecodingPlugin,
            // which the plugin branch further down relies on.
            CdcXidRange cdcInfo = GetCdcPosition(table.GetCatalog(), table.GetSchema(), table.GetName());
            ColumnInfo[] replicateColumns = null;
            SqlCollection<SqlColumn> columns = statement.GetQuery().GetQuery().GetSelect().GetColumns();
            // A lone wildcard selects all table columns. If the SELECT lists no columns,
            // replicateColumns stays null. A wildcard mixed with named columns is rejected inside
            // the loop.
            if (columns != null && columns.Size() > 0) {
                if (columns.Size() == 1 && columns.Get(0) is SqlWildcardColumn) {
                    replicateColumns = allColumns;
                } else {
                    replicateColumns = new ColumnInfo[columns.Size()];
                    for (int i = 0; i < replicateColumns.Length; i++) {
                        SqlColumn columnItem = columns.Get(i);
                        if (columnItem is SqlWildcardColumn) {
                            throw new ProviderException("[PGSQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
                        }

                        string columnName = columnItem.GetColumnName();
                        // The first table column that StringUtil2.ch matches wins; a name with no
                        // match leaves a null entry in replicateColumns.
                        foreach (ColumnInfo info in allColumns) {
                            if (StringUtil2.ch(info.GetColumnName(), columnName)) {
                                replicateColumns[i] = info;
                                break;
                            }
                        }
                    }
                }
            }

            string begin_lsn = null;
            // When the first parameter is present and set, it overrides the cached begin xid.
            // Despite its name, begin_lsn holds an xid, which is parsed as a long below.
            if (parameters == null || parameters.Size() == 0 || parameters.Get(0) == null || StringUtil2.ge((string)parameters.Get(0).GetOriginalValue())) {
                begin_lsn = cdcInfo.BeginXid;
            } else {
                begin_lsn = (string)parameters.Get(0).GetOriginalValue();
            }

            // With no begin xid cached, a ChangeResultSet with no statement, rows or decoder is
            // returned and no query runs.
            if (cdcInfo.BeginXid == null || statement == null || statement.GetQuery() == null || statement.GetQuery().GetQuery() == null || statement.GetQuery().GetQuery().GetSelect() == null) {
                return new ChangeResultSet(replicateColumns, allColumns, null, null, null);
            }

            string last_lsn = null;
            IResultSet resultSet = null;
            IDataStatement changeStatement = null;

            try {
                long xidValue;
                // Parsing to long before the xid is spliced into the SQL makes any non-numeric
                // value fail here with "Invalid xid"; "-1" passes this check.
                if (!long.TryParse(begin_lsn, out xidValue)) {
                    throw new ProviderException("[PGSQL CDC]", "Invalid xid: " + begin_lsn);
                }

                // Finds the newest LSN recorded for that xid. If the slot holds no change for it,
                // last_lsn stays null and BuildChangeQuery receives null.
                string query = "select lsn from pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL) where xid=" + xidValue + " order by lsn desc limit 1";
                changeStatement = Source.CreateStatement(new SQLQuery(SqlParser.Parse(query), 1));
                resultSet = Source.ExecuteQuery(changeStatement, null, 8);
                if (resultSet.Next()) {
                    last_lsn = (string)resultSet.GetValue(0);
                }
            } catch (Exception ex) {
                throw new ProviderException("[PGSQL CDC]", "Failed to get the log lsn, error: " + StringUtil2.QA(ex), ex);
            } finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception) {
                    }
                }

                if (changeStatement != null) {
                    try {
                        changeStatement.Close();
                    } catch (Exception) {
                    }
                }
            }

            // Same prefix format that the test_decoding query filters on; only its length is
            // passed to TestDecodingDecoder. Example: schema "public" and table "Orders" give
            // "table public.\"Orders\": ", which is 23 characters.
            string prefix = "table " + QuoteIdentifier(table.GetSchema()) + "." + QuoteIdentifier(table.GetName()) + ": ";
            string commandText = null;
            ChangeDecoder parser = null;
            // GetCdcPosition has already thrown for any other plugin, so one of these branches
            // always assigns commandText and parser.
            if (StringUtil2.ch(DecodingPlugin, "test_decoding")) {
                commandText = this.BuildChangeQuery(SlotName, table, DecodingPlugin, last_lsn);
                parser = new TestDecodingDecoder(prefix.Length);
            } else if (StringUtil2.ch(DecodingPlugin, "wal2json")) {
                commandText = this.BuildChangeQuery(SlotName, table, DecodingPlugin, last_lsn);
                parser = new Wal2JsonDecoder();
            }

            try {
                changeStatement = Source.CreateStatement(new SQLQuery(SqlParser.Parse(commandText), 1));
                resultSet = Source.ExecuteQuery(changeStatement, null, 0);
                // On success the statement and result set stay open and belong to the returned
                // ChangeResultSet; only the failure path below closes them.
                return new ChangeResultSet(replicateColumns, allColumns, changeStatement, resultSet, parser);
            } catch (Exception ex2) {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception) {
                    }
                }

                if (changeStatement != null) {
                    try {
                        changeStatement.Close();
                    } catch (Exception) {
                    }
                }

                throw new ProviderException("[PGSQL CDC]", "Failed to execute CDC replication, error: " + StringUtil2.QA(ex2), ex2);
            }
        }

        /// <summary>
        /// Returns the change query for one table. lastLsn may be null, and the shown readers then
        /// drop the lsn filter.
        /// </summary>
        protected internal abstract string BuildChangeQuery(string slot, SqlTable table, string plugin, string lastLsn);

        /// <summary>
        /// Old changes are consumed first, and only then is the table's cached range dropped, so
        /// the next GetCdcPosition peeks the slot again. If ConsumeOldChanges throws, the cache
        /// entry is kept.
        /// </summary>
        public void ForgetPosition(string catalog, string schema, string table, object position) {
            ConsumeOldChanges(position);
            string tableKey = BuildTableKey(catalog, schema, table);
            if (cdcInfoCache.ContainsKey(tableKey)) {
                cdcInfoCache.Remove(tableKey);
            }
        }

        public bool SupportsResume() {
            return true;
        }

        public bool SupportsSeek() {
            return true;
        }

        public bool IsBatched() {
            return false;
        }

        /// <summary>
        /// Null position gives akl. A cached begin xid of "-1" gives akm. A position of "-1", or
        /// one where StringUtil2.z of the begin xid minus StringUtil2.z of the position is at most
        /// 1, gives akk. Any other position gives akl.
        /// </summary>
        public int GetPositionStatus(string catalog, string schema, string table, object position) {
            if (position == null) {
                return RealDbDataAccessBase.akl;
            }

            // This may query the slot, and it throws for an invalid slot name or an unsupported
            // plugin.
            string lastSLN = this.GetStartXid(catalog, schema, table);
            if (lastSLN.Equals("-1")) {
                return RealDbDataAccessBase.akm;
            }

            if (position.Equals("-1") || (StringUtil2.z(lastSLN, 0) - StringUtil2.z((string)position, 0)) <= 1) {
                return RealDbDataAccessBase.akk;
            }

            return RealDbDataAccessBase.akl;
        }

        public void ResetState() {
        }

        /// <summary>
        /// Catalog and schema are each included, followed by a dot, only when StringUtil2.ge
        /// returns false for them. The table part is always appended, so a null table throws from
        /// ToLower.
        /// </summary>
        private string BuildTableKey(string catalog, string schema, string table) {
            TextBuilder result = new TextBuilder();
            if (!StringUtil2.ge(catalog)) {
                result.oS(catalog.ToLower()).oS(".");
            }

            if (!StringUtil2.ge(schema)) {
                result.oS(schema.ToLower()).oS(".");
            }

            result.oS(table.ToLower());
            return result.ToString();
        }

        /// <summary>
        /// Quotes the name only if some byte from StringUtil2.QQ lies in 65–90, the ASCII range 'A'
        /// to 'Z'. For example, "orders" is returned as is and "Orders" becomes "\"Orders\"".
        /// PostgreSQL folds unquoted names to lower case.
        /// </summary>
        protected internal string QuoteIdentifier(string identifier) {
            bool needQuote = false;
            byte[] bytes = StringUtil2.QQ(identifier);

            for (int i = 0; i < bytes.Length; i++) {
                if (bytes[i] >= 65 && bytes[i] <= 90) {
                    needQuote = true;
                    break;
                }
            }

            if (!needQuote) {
                return identifier;
            }

            return "\"" + identifier + "\"";
        }

        /// <summary>
        /// Doubles every single quote so the value can sit inside a SQL string literal; for
        /// example, "my'slot" becomes "my''slot". Null comes back as null, which C# string
        /// concatenation turns into an empty piece.
        /// </summary>
        protected internal static string EscapeLiteral(string value) {
            if (value == null) {
                return null;
            }

            return value.Replace("'", "''");
        }

        /// <summary>
        /// Discards slot changes committed more than five days ago, but only for a real last
        /// position. Null, "" or "-1" return at once without querying.
        /// </summary>
        private void ConsumeOldChanges(object lastPosition) {
            if (lastPosition == null) {
                return;
            }

            string lastLSN = (string)lastPosition;
            if (lastLSN.Equals("") || lastLSN.Equals("-1")) {
                return;
            }

            string commitLSN = null;
            IDataStatement statement = null;
            IResultSet resultSet = null;

            try {
                string query = null;
                // Both queries pull a date-time text out of each row's data with a regex and
                // compare it with the cutoff cast to varchar, keeping the newest qualifying lsn.
                // For test_decoding only COMMIT rows are searched; for wal2json the "timestamp"
                // field is matched in any row.
                if (StringUtil2.ch(DecodingPlugin, "test_decoding")) {
                    query = "SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, SUBSTRING(data, 'at (\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) (00|[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL, 'include-timestamp', 'true') WHERE data LIKE 'COMMIT%') AS S WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar ORDER BY lsn desc limit 1;";
                } else if (StringUtil2.ch(DecodingPlugin, "wal2json")) {
                    query = "SELECT lsn, xid, timestamp FROM (SELECT lsn, xid, SUBSTRING(data, '\"timestamp\":\"(\\d\\d\\d\\d-(0?[1-9]|1[0-2])-(0?[1-9]|[12][0-9]|3[01]) (00|[0-9]|1[0-9]|2[0-3]):([0-9]|[0-5][0-9]):([0-9]|[0-5][0-9]))') AS timestamp FROM pg_logical_slot_peek_changes('" + EscapeLiteral(SlotName) + "', NULL, NULL, 'include-timestamp', 'true')) AS S WHERE timestamp < (CURRENT_TIMESTAMP + INTERVAL '-5 day')::varchar ORDER BY lsn desc limit 1;";
                }

                string b2 = query;
                statement = Source.CreateStatement(new SQLQuery(SqlParser.Parse(b2), 1));
                resultSet = Source.ExecuteQuery(statement, null, 8);
                if (resultSet.Next()) {
                    commitLSN = (string)resultSet.GetValue(0);
                }
            } catch (Exception ex) {
                // Errors while finding the cutoff propagate, so ForgetPosition then keeps the
                // table's cache entry.
                throw new ProviderException("[PGSQL CDC]", "Failed to query changes older than 5 days, error: " + StringUtil2.QA(ex), ex);
            } finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception) {
                    }
                }
                if (statement != null) {
                    try {
                        statement.Close();
                    } catch (Exception) {
                    }
                }
            }

            // No commit old enough means nothing is consumed.
            if (commitLSN == null) {
                return;
            }

            try {
                // Unlike the peek calls elsewhere, pg_logical_slot_get_changes advances the slot,
                // so changes up to commitLSN are removed for good. A failure here is only logged
                // at info level and does not stop ForgetPosition.
                string query = "select lsn from pg_logical_slot_get_changes('" + EscapeLiteral(SlotName) + "', '" + EscapeLiteral(commitLSN) + "', NULL) order by lsn desc limit 1";
                statement = Source.CreateStatement(new SQLQuery(SqlParser.Parse(query), 1));
                resultSet = Source.ExecuteQuery(statement, null, 8);
                if (resultSet.Next()) {
                    string consumedSLN = (string)resultSet.GetValue(0);
                }
            } catch (Exception ex) {
                Log2("Failed to consume slot changes, error: " + StringUtil2.QA(ex), RealDbDataAccessBase.InfoLogLevel);
            } finally {
                if (resultSet != null) {
                    try {
                        resultSet.Close();
                    } catch (Exception) {
                    }
                }
                if (statement != null) {
                    try {
                        statement.Close();
                    } catch (Exception) {
                    }
                }
            }
        }

        /// <summary>
        /// Messages are dropped silently when there is no data connection or it has no logger.
        /// </summary>
        public void Log2(string message, int level) {
            if (dataConnection != null && dataConnection.GetLogger() != null) {
                dataConnection.GetLogger().Log(level, "[PGSQL CDC]", message);
            }
        }
    }
}
