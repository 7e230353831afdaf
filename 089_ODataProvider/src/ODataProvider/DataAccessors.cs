// The MySQL change-capture sources that DataAccessBase.GetDataAccessor
// makes, like their readable twins at the same place of 088's MySqlDataAccess (BinlogCdcSource(access, connection) and
// ExtendedCdcSource(access, connection, two flags), which adds the sync columns; 087's MySqlCdcSource and MetadataCdcSource).
// Only rw is written, the rows of changes of a replication SELECT (CdcProviderBase's one member, the one QueryNormalization
// calls). As the twins, it resolves the table (exactly one TABLE of that name), refuses a wildcard beside named columns and
// reads the starting position of the first parameter ("mysql_cdc,<binlog file>,<position>", split by TokenSplitter.A as
// MaxValueResultSet splits it; an empty one refused).
// The twins then read the rows from the server's binary log: the cache provider downloads the log file (SYS_COM_BINLOG_DUMP,
// a system procedure of their own MySQL provider, which no served MySQL package knows) and 087's BinlogEventReader and
// BinlogResultSet decode its row events. No part of 089 holds that reader, so the read is refused, naming where it would start.
using EvdeFen.Sql;

namespace ODataProvider {
    internal class SimpleDataAccessor : CdcProviderBase {
        private readonly DataAccessBase access;

        /// <summary>The connection, which the twins keep too, is read by no step before the log.</summary>
        public SimpleDataAccessor(DataAccessBase access, IDataConnection connection) {
            this.access = access;
        }

        public override IResultSet rw(IDataStatement statement, QueryParameterCollection parameters) {
            SqlQueryStatement select = statement.GetQuery().GetQuery().GetSelect();
            SqlTable table = select.GetTable();
            TableInfo[] tables = access.GetTables(table.GetCatalog(), table.GetSchema(), table.GetName(), new string[] { "TABLE" });
            if (tables == null || tables.Length != 1 || tables[0] == null) {
                throw new ConnectorException("[MySQL CDC]", "Cannot find the target table in CDC Source, table: " + table.GetFullName());
            }
            table = new SqlTable(tables[0].GetCatalogName(), tables[0].GetSchemaName(), tables[0].GetTableName());
            SqlCollection<SqlColumn> selected = select.GetColumns();
            if (selected != null && selected.Size() > 1) {
                for (int i = 0; i < selected.Size(); i++) {
                    if (selected.Get(i) is SqlWildcardColumn) {
                        throw new ConnectorException("[MySQL CDC]", "Cannot support replicating both wildcard column and general columns, table: " + table.GetFullName());
                    }
                }
            }
            if (parameters == null || parameters.Size() == 0 || parameters.Get(0) == null || StringUtil.Nm(parameters.Get(0).GetOriginalValue() as string)) {
                throw new ConnectorException("[MySQL CDC]", "The starting binlog name and position cannot be empty.");
            }
            string[] start = TokenSplitter.A((string)parameters.Get(0).GetOriginalValue());
            string file = start.Length > 1 ? start[1] : null;
            int position = StringUtil.Tk(start.Length > 2 ? start[2] : null, 4);
            throw new ConnectorException("[MySQL CDC]", "Reading the binary log is not supported: this driver holds no binlog event reader (table "
                + table.GetFullName() + ", from " + file + " at position " + position + ").");
        }
    }

    /// <summary>ExtendedCdcSource's place: the same rows with the sync columns, whose two flags (operations, history) wait
    /// with the rows on the binlog reader.</summary>
    internal sealed class TransactionalDataAccessor : SimpleDataAccessor {
        public TransactionalDataAccessor(DataAccessBase access, IDataConnection connection, bool includeOperation, bool keepHistory)
            : base(access, connection) {
        }
    }
}
