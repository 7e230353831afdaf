/*
 * Supplies the two concrete slot readers and a result-set wrapper. Both readers build
 * pg_logical_slot_peek_changes queries that select xid and data for one table. With test_decoding,
 * rows are filtered by a "table schema.name: " text prefix; with wal2json, the plugin's add-tables
 * option does the filtering. When a last LSN is given, a strict lsn > filter is added.
 * TimestampCdcReader also asks the plugin for commit timestamps and keeps test_decoding COMMIT
 * rows. It wraps the base ChangeResultSet in CdcResultSet2, which loads the commit time on each
 * Next and adds extra columns.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class PlainCdcReader : CdcReaderBase {
        public PlainCdcReader(CacheConnection source, string slotName, IDataConnection dataConnection) : base(source, slotName, dataConnection) {
        }

        protected internal override string BuildChangeQuery(string slot, SqlTable table, string plugin, string lastLsn) {
            if (StringUtil2.ch(plugin, "test_decoding")) {
                // Example: schema "public" and table "Orders" give "table public.\"Orders\": ",
                // which is escaped and then used as a LIKE pattern with a trailing %.
                string prefix = "table " + QuoteIdentifier(table.GetSchema()) + "." + QuoteIdentifier(table.GetName()) + ": ";
                if (!StringUtil2.ge(lastLsn)) {
                    // With test_decoding, table rows are picked by the "table schema.name: " text
                    // prefix. Rows at lastLsn are skipped.
                    return StringUtil2.QG("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where lsn > '{1}' and data like '{2}%'", new string[]
                    {
                        EscapeLiteral(slot), EscapeLiteral(lastLsn), EscapeLiteral(prefix)
                    });
                }

                // Without a last LSN, every matching row still in the slot is read.
                return StringUtil2.QG("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL) where data like '{1}%'", new string[]
                {
                    EscapeLiteral(slot), EscapeLiteral(prefix)
                });
            } else {
                if (StringUtil2.ch(plugin, "wal2json")) {
                    if (!StringUtil2.ge(lastLsn)) {
                        // wal2json receives the unquoted schema.name through add-tables, unlike
                        // the quoted prefix used for test_decoding. The strict > excludes rows at
                        // lastLsn itself.
                        return StringUtil2.QG("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}') where lsn > '{2}'", new string[]
                        {
                            EscapeLiteral(slot), EscapeLiteral(table.GetSchema() + "." + table.GetName()), EscapeLiteral(lastLsn)
                        });
                    }

                    return StringUtil2.QG("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}')", new string[]
                    {
                        EscapeLiteral(slot), EscapeLiteral(table.GetSchema() + "." + table.GetName())
                    });
                }

                // Reached for any plugin other than the two handled above.
                throw new ProviderException("[PGSQL CDC]", "Unsupported decoding plugin: " + plugin);
            }
        }
    }

    internal class TimestampCdcReader : CdcReaderBase {
        public TimestampCdcReader(CacheConnection source, string slotName, IDataConnection dataConnection) : base(source, slotName, dataConnection) {
        }

        /// <summary>
        /// The cast holds because every non-throwing path of the base method returns a
        /// ChangeResultSet.
        /// </summary>
        public override IResultSet ExecuteChanges(IDataStatement statement, QueryParameterCollection parameters) {
            IResultSet resultSet = base.ExecuteChanges(statement, parameters);
            return new CdcResultSet2((ChangeResultSet)resultSet);
        }

        protected internal override string BuildChangeQuery(string slot, SqlTable table, string plugin, string lastLsn) {
            if (StringUtil2.ch(plugin, "test_decoding")) {
                string prefix = "table " + QuoteIdentifier(table.GetSchema()) + "." + QuoteIdentifier(table.GetName()) + ": ";
                if (!StringUtil2.ge(lastLsn)) {
                    // Timestamps are requested from the plugin, and rows starting with "COMMIT "
                    // are kept alongside the table's rows. "COMMIT " is a fixed literal and is not
                    // escaped.
                    return StringUtil2.QG("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where lsn > '{1}' and (data like '{2}%' or data like '{3}%')", new string[]
                    {
                        EscapeLiteral(slot), EscapeLiteral(lastLsn), EscapeLiteral(prefix), "COMMIT "
                    });
                }

                return StringUtil2.QG("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'include-timestamp', 'on') where data like '{1}%' or data like '{2}%'", new string[]
                {
                    EscapeLiteral(slot), EscapeLiteral(prefix), "COMMIT "
                });
            } else {
                if (StringUtil2.ch(plugin, "wal2json")) {
                    if (!StringUtil2.ge(lastLsn)) {
                        // Same as the plain reader's wal2json query, with 'include-timestamp'
                        // added.
                        return StringUtil2.QG("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}', 'include-timestamp', 'on') where lsn > '{2}'", new string[]
                        {
                            EscapeLiteral(slot), EscapeLiteral(table.GetSchema() + "." + table.GetName()), EscapeLiteral(lastLsn)
                        });
                    }

                    return StringUtil2.QG("select xid, data from pg_logical_slot_peek_changes('{0}', NULL, NULL, 'add-tables', '{1}', 'include-timestamp', 'on')", new string[]
                    {
                        EscapeLiteral(slot), EscapeLiteral(table.GetSchema() + "." + table.GetName())
                    });
                }

                throw new ProviderException("[PGSQL CDC]", "Unsupported decoding plugin: " + plugin);
            }
        }
    }

    /// <summary>
    /// Forwards to a ChangeResultSet, adds commit-time loading on Next, and reshapes the metadata
    /// so it ends with the _cdatasync columns.
    /// </summary>
    internal sealed class CdcResultSet2 : IResultSet {
        private MetaInfo[] extendedMetadata;
        private ChangeResultSet changes;

        public CdcResultSet2(ChangeResultSet changes) {
            this.changes = changes;
        }

        public bool Previous() {
            return changes.Previous();
        }

        /// <summary>
        /// LoadCommitTime runs after each successful advance, so GetCommitTime follows the current
        /// row. Previous and Absolute do not call it.
        /// </summary>
        public bool Next() {
            if (changes.Next()) {
                changes.LoadCommitTime();
                return true;
            }

            return false;
        }

        public bool Absolute(int row) {
            return changes.Absolute(row);
        }

        public void Close() {
            changes.Close();
        }

        /// <summary>
        /// Built once and cached, and needs at least one underlying column because metadata[0] is
        /// read. Worked case with ordinals 0..3: the loop copies entries 0..2 and head ends at 2,
        /// so the array has 6 slots and the added columns land at 3, 4 and 5. The last original
        /// column's slot is then taken by _cdatasync_active.
        /// </summary>
        public ColumnInfo[] GetMetadata() {
            if (extendedMetadata == null) {
                ColumnInfo[] metadata = changes.GetMetadata();
                MetaInfo[] infos = new MetaInfo[metadata.Length + 2];
                int head = metadata[0].GetOrdinal();
                for (int j = 0; j < metadata.Length - 1; j++) {
                    infos[j] = new MetaInfo(metadata[j].GetOrdinal(), metadata[j].GetCatalogName(), metadata[j].GetSchemaName(), metadata[j].GetTableName(), metadata[j].GetTableName(), metadata[j].GetColumnName(), metadata[j].GetColumnName(), metadata[j].GetDataType(), metadata[j].GetBinaryDataType(), metadata[j].GetColumnSize(), metadata[j].GetPrecision(), metadata[j].GetScale(), false, false, false, true, false, false, false, metadata[j].GetDescription(), metadata[j].GetReference(), InfoUtilities.GetExtraInfo(metadata[j]));
                    head = (metadata[j].GetOrdinal() > head) ? metadata[j].GetOrdinal() : head;
                }

                infos[head + 1] = new MetaInfo(head + 1, metadata[0].GetCatalogName(), metadata[0].GetSchemaName(), metadata[0].GetTableName(), metadata[0].GetTableName(), "_cdatasync_active", "_cdatasync_active", 3, 0, 5, 0, 0, false, false, false, true, false, false, false, "", null, null);
                infos[head + 2] = new MetaInfo(head + 2, metadata[0].GetCatalogName(), metadata[0].GetSchemaName(), metadata[0].GetTableName(), metadata[0].GetTableName(), "_cdatasync_start", "_cdatasync_start", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                infos[head + 3] = new MetaInfo(head + 3, metadata[0].GetCatalogName(), metadata[0].GetSchemaName(), metadata[0].GetTableName(), metadata[0].GetTableName(), "_cdatasync_end", "_cdatasync_end", 6, 0, 2, 0, 0, false, false, false, true, false, false, false, null, null, null);
                extendedMetadata = infos;
            }

            return extendedMetadata;
        }

        /// <summary>
        /// Needs GetMetadata to have run first; until then extendedMetadata is null and this throws
        /// NullReferenceException.
        /// </summary>
        public object GetValue(int index) {
            return GetValue(index, extendedMetadata[index].GetDataType());
        }

        /// <summary>
        /// With 6 slots, index 3 returns the negation of the boolean the underlying set holds at
        /// index 3, and index 4 returns the loaded commit time. Every other index, including the
        /// last, is forwarded unchanged.
        /// </summary>
        public object GetValue(int index, int ordinal) {
            if (index == extendedMetadata.Length - 3) {
                return !(bool)changes.GetValue(index, ordinal);
            } else if (index == extendedMetadata.Length - 2) {
                return changes.GetCommitTime();
            }

            return changes.GetValue(index, ordinal);
        }

        /// <summary>
        /// Reports 0 until GetMetadata has built the extended array.
        /// </summary>
        public int GetColumnCount() {
            if (extendedMetadata != null) {
                return extendedMetadata.Length;
            }

            return 0;
        }

        public int GetRowsAffected() {
            return changes.GetRowsAffected();
        }

        public void AddNextPageWatcher(INextPageWatcher watcher) {
            changes.AddNextPageWatcher(watcher);
        }
    }
}
