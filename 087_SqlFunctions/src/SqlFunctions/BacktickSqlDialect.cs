/*
 * Adjusts the base ODBC rebuild options to use positional ? parameters, no LIMIT or OFFSET, and
 * backtick-quoted identifiers.
 */
using EvdeFen.Sql;
using System.Data.Common;
using nsoftware.Sys.Internal.Public;
namespace SqlFunctions
{
	internal partial class BacktickSqlDialect : OdbcDialect
	{
		protected internal override RebuildOptions CreateRebuildOptions()
		{
			RebuildOptions rebuildOptions = base.CreateRebuildOptions();
			rebuildOptions.SetParaNamePattern("?");
			rebuildOptions.SetUseLimit(false);
			rebuildOptions.SetUseOffset(false);
			// The {0} slot takes the name, so Orders is written as `Orders`.
			rebuildOptions.SetIdentifierQuotePattern("`{0}`");
			return rebuildOptions;
		}
	}
}
