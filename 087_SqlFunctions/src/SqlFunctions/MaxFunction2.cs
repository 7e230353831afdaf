/*
 * MAX aggregate that uses CountMarker's preparation, so its result metadata copies the column's
 * type code and size.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class MaxFunction2 : CountMarker
	{
		public MaxFunction2() : base(CountMarker.MaxName)
		{
		}
	}
}
