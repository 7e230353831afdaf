/*
 * MEDIAN aggregate whose result type follows NumericAggregateFunction's 7-or-8 rule.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class MedianFunction : NumericAggregateFunction
	{
		public MedianFunction() : base(CountMarker.MedianName)
		{
		}
	}
}
