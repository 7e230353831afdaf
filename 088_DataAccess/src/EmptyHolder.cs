/*
 * Declares an internal class with no state and only an empty public constructor.
 */
namespace DataAccess
{
    internal class EmptyHolder
    {
        public EmptyHolder()
        {
        }
    }
}
