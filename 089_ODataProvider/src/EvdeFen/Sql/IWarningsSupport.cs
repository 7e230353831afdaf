/*
 * Returns SQLWarning entries as a List and offers ClearWarnings to empty them.
 */
using System.Collections.Generic;

namespace EvdeFen.Sql
{
    public interface IWarningsSupport
    {
        List<SQLWarning> GetWarnings();
        void ClearWarnings();
    }
}
