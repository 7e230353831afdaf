/*
 * Compares an element with another of the type parameter T.
 */
namespace EvdeFen.Sql
{
	public interface ISqlElementComparable<T> where T : ISqlElement {
		int CompareTo(T o);
	}
}
