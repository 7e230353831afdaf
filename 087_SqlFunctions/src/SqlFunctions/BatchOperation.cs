/*
 * Pairs a batch entry index with the table its statement targets, so summaries can be grouped per
 * table.
 */
using EvdeFen.Sql;
namespace SqlFunctions
{
    internal sealed class BatchOperation
    {
        public readonly SqlTable Table;
        public readonly int BatchIndex;

        internal BatchOperation(int index, SqlTable table)
        {
            BatchIndex = index;
            this.Table = table;
        }
    }
}
