/*
 * MIN aggregate that uses CountMarker's preparation, so its result metadata copies the column's
 * type code and size.
 */
using EvdeFen.Sql;

namespace SqlFunctions
{
	internal sealed class MinFunction2 : CountMarker
	{
		public MinFunction2() : base(CountMarker.MinName)
		{
		}
	}
}
