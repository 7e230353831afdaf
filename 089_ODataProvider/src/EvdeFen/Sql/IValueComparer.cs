/*
 * Compares two values under a ComparisonType, returning an object rather than an int.
 */
namespace EvdeFen.Sql
{
    public interface IValueComparer
    {
        object Compare(object left, object right, ComparisonType comparison);
    }
}
