/*
 * Empty class with a parameterless constructor; it holds no state or behavior.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    internal class PlaceholderScope
    {
        public PlaceholderScope()
        {
        }
    }
}
