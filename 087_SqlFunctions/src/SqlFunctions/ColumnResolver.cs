/*
 * Defines how a column reference is turned into its ColumnInfo; IndexedColumnResolver does it by
 * position in a parallel array.
 */
namespace SqlFunctions
{
    using EvdeFen.Sql;

    internal abstract class ColumnResolver
    {
        protected ColumnResolver()
        {
        }

        public abstract ColumnInfo ResolveColumn(SqlTable table, SqlColumn column);
    }

    sealed class IndexedColumnResolver : ColumnResolver
    {
        private ColumnInfo[] columnInfos;
        private SqlCollection<SqlColumn> columns;

        public IndexedColumnResolver(SqlCollection<SqlColumn> columns, ColumnInfo[] columnInfos)
        {
            this.columns = columns;
            this.columnInfos = columnInfos;
        }

        public override ColumnInfo ResolveColumn(SqlTable table, SqlColumn column)
        {
            // The column's position in columns indexes columnInfos, so both must be in the same
            // order; returns null when the column is not in the collection.
            int index = this.columns.IndexOf(column);
            if (index > -1)
            {
                return this.columnInfos[index];
            }
            return null;
        }
    }
}
