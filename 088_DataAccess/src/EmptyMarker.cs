/*
 * An empty internal class with no members, state or behavior of its own.
 */
namespace DataAccess
{
    internal class EmptyMarker
    {
    }
}
