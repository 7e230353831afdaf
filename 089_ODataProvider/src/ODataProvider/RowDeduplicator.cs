/*
 * A set of rows read from result sets, used to tell whether a row has been seen before. Each row
 * is built as a RowValueTerm of ValueHolders. ReadRowIfNew builds the key from the columns a mask
 * selects, returns null when the key repeats and otherwise returns a row with every column.
 */
using System.Collections.Generic;
using EvdeFen.Sql;
namespace ODataProvider {
    internal sealed class RowDeduplicator : HashSet<IRowCollection> {
        private IQueryContext context;
        public RowDeduplicator(IQueryContext queryContext) {
            context = queryContext;
        }

        private RowValueTerm BuildRow(IResultSet resultSet, int[] mask) {
            ColumnInfo[] columns = resultSet.GetMetadata();
            RowValueTerm row = new RowValueTerm(context);
            if (mask == null) {
                row.y(columns.Length);
            }
            for (int i = 0; i < columns.Length; i++) {
                // A column is kept when there is no mask, when its index lies past the end of the
                // mask, or when its mask entry is nonzero. With three columns and mask [1, 0],
                // columns 0 and 2 are kept.
                if (mask == null || i >= mask.Length || mask[i] != 0) {
                    IRowValue value = new ValueHolder(resultSet.GetValue(i), columns[i].GetDataType(), context.HasAggregates());
                    row.AddValue(value);
                }
            }
            return row;
        }

        private bool AddIfNew(RowValueTerm row) {
            int before = Count;
            Add(row);
            // Whether the row is new is judged by whether Count grew.
            return before < Count;
        }

        internal IRowCollection ReadRow(IResultSet resultSet) {
            return BuildRow(resultSet, (int[]) null);
        }

        internal IRowCollection ReadRowIfNew(IResultSet resultSet, int[] mask) {
            RowValueTerm row = BuildRow(resultSet, mask);
            if (!AddIfNew(row)) {
                return null;
            }
            if (mask != null) {
                return BuildRow(resultSet, (int[]) null);
            }
            return row;
        }

        /// <summary>
        /// A row of any other type is first copied into a new RowValueTerm and then added.
        /// </summary>
        internal bool TryAddRow(IRowCollection row) {
            RowValueTerm term;
            if (row is RowValueTerm) {
                term = (RowValueTerm) row;
            } else {
                term = new RowValueTerm(context);
                foreach (IRowValue value in row) {
                    term.Add(value);
                }
            }
            return AddIfNew(term);
        }
    }
}
