/*
 * Pairs a source column with a target column and an integer of option bits that HasOption tests.
 */
using EvdeFen.Sql;

namespace DataAccess
{
    internal sealed class ColumnMapping
    {
        public ColumnInfo SourceColumn;

        public ColumnInfo TargetColumn;

        public int Options;

        public ColumnMapping(ColumnInfo sourceColumn, ColumnInfo targetColumn, int options) {
            this.SourceColumn = sourceColumn;
            this.TargetColumn = targetColumn;
            this.Options = options;
        }

        /// <summary>
        /// True when the AND is positive: Options 5 with option 4 gives 4, so true; with option 2
        /// it gives 0, so false.
        /// </summary>
        public bool HasOption(int option) {
            return (Options & option) > 0;
        }
    }
}
