/*
 * COUNT aggregate that keeps CountMarker's preparation and passes type code 11 to the base.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class CountFunction : CountMarker
	{
		public CountFunction() : base(CountMarker.CountName, 11)
		{
		}
	}
}
