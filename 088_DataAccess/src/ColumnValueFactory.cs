/*
 * Abstract column mapper returning a StreamWrapper per column; only same-assembly classes derive.
 */
namespace DataAccess {
    internal abstract class ColumnValueFactory : IColumnMapper {
        private protected ColumnValueFactory() {
        }
        public abstract StreamWrapper MapColumn(ProviderConnection d, EvdeFen.Sql.ColumnInfo e, ConnectionProperties2 f);
    }
}
