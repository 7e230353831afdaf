/*
 * Pairs a source column with a destination column and an int of option bits; HasOption is true
 * when any bit of the given mask is set in Options.
 */
using System.Data.Common;
using EvdeFen.Sql;

namespace SqlFunctions
{
    internal sealed class ColumnMapping
    {
        public ColumnInfo SourceColumn;
        public ColumnInfo DestinationColumn;
        public int Options;
        public ColumnMapping(ColumnInfo sourceColumn, ColumnInfo destinationColumn, int options)
        {
            SourceColumn = sourceColumn;
            DestinationColumn = destinationColumn;
            Options = options;
        }
        public bool HasOption(int option)
        {
            return ((this.Options & option) > 0);
        }
    }
}
