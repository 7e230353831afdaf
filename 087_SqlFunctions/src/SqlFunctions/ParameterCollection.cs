/*
 * Abstract DbParameterCollection base with no members of its own.
 */
using System.Data.Common;

namespace SqlFunctions
{
    public abstract class ParameterCollection : DbParameterCollection
    {
        protected ParameterCollection()
        {
        }
    }
}
