/*
 * Declares an empty internal class whose only member is a parameterless constructor.
 */
using EvdeFen.Sql;

namespace SqlFunctions {
    internal class DialectDefaults
    {
        public DialectDefaults()
        {
        }
    }
}
