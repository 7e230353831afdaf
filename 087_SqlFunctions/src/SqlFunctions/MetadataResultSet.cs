/*
 * Wraps another result set, replacing the base columns array with caller-supplied column metadata.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class MetadataResultSet : PagedResultSetBase
	{
		public MetadataResultSet(IDataContext context, IResultSet resultSet, ColumnInfo[] metadata) : base(context, resultSet)
		{
            base.columns = metadata;
        }
	}
}
