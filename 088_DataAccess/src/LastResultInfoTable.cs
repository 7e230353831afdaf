/*
 * Exposes the connection's last-result details as a table whose columns and rows both come from
 * the live connection. Nothing is fixed at initialization.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace DataAccess {
    internal sealed class LastResultInfoTable : MetadataTable {

        public LastResultInfoTable() : base("sys_lastresultinfo") { }

        /// <summary>
        /// Left empty because GetColumnInfos supplies the columns per connection instead of a fixed
        /// Columns array.
        /// </summary>
        public override void InitializeColumns() { }

        public override ColumnInfo[] GetColumnInfos(IDataAccess dataAccess) {
            // Both casts require dataAccess to be a MetadataDataAccess whose connection is a
            // ProviderConnection; any other type throws InvalidCastException.
            return ((ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection()).GetDiagnostics().J().T();
        }

        public override ItemList2<ConnectionProperties2> QueryRows(IDataAccess dataAccess, SqlQueryStatement statement, QueryParameterCollection parameters) {
            ItemList2<ConnectionProperties2> rows = ((ProviderConnection)((MetadataDataAccess)dataAccess).GetConnection()).GetEventHub().l();
            // A null result is turned into an empty list so callers never receive null.
            if (rows == null) {
                return new ItemList2<ConnectionProperties2>();
            }
            return rows;
        }
    }
}
