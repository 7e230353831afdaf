/*
 * Declares another empty internal class with only a default constructor.
 */
using EvdeFen.Sql;

namespace ODataProvider {
    internal class ProcedureResponse {
        public ProcedureResponse() {
        }
    }
}
