/*
 * Declares an internal class with no members.
 */
using EvdeFen;
using EvdeFen.Sql;

namespace DataAccess {
	internal class EmptyMarker2 {
	}
}
