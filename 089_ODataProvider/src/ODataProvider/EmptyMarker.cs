/*
 * Declares an internal class with only a public parameterless constructor.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    internal class EmptyMarker
    {
        public EmptyMarker()
        {
        }
    }
}
