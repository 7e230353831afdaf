/*
 * STDEVP aggregate whose result type follows NumericAggregateFunction's 7-or-8 rule.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class StdevpFunction : NumericAggregateFunction
	{
		public StdevpFunction() : base(CountMarker.StdevpName)
		{
		}
	}
}
