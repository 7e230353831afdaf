/*
 * Declares an empty sealed class whose only member is a public parameterless constructor.
 */
using EvdeFen.Sql;

namespace ODataProvider
{
    internal sealed class FunctionCatalog
    {
        public FunctionCatalog()
        {
        }
    }
}
