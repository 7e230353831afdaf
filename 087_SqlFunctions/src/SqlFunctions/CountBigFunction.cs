/*
 * COUNT_BIG aggregate that keeps CountMarker's preparation and passes type code 12 to the base.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class CountBigFunction : CountMarker
	{
		public CountBigFunction() : base(CountMarker.CountBigName, 12)
		{
		}
	}
}
