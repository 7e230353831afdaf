/*
 * Starts from the base rebuild options, then sets "?" parameters, no LIMIT or OFFSET, and
 * backtick-quoted identifiers.
 */
using EvdeFen.Sql;

namespace DataAccess
{
	internal partial class RebuildOptionsDialect : OdbcProvider
	{
		public override RebuildOptions CreateRebuildOptions()
		{
			RebuildOptions ro = base.CreateRebuildOptions();
			ro.SetParaNamePattern("?");
			ro.SetUseLimit(false);
			ro.SetUseOffset(false);
			ro.SetIdentifierQuotePattern("`{0}`");
			return ro;
		}
	}
}
