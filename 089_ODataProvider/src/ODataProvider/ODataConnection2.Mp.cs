// ScopeIdentityHandler asks the connection for Mp(), the formula context whose GetFunction resolves SCOPE_IDENTITY:
// ODataConnection2's GetFormulaContext (the one member giving a FormulaEvaluationContext).
using EvdeFen.Sql;

namespace ODataProvider {
    partial class ODataConnection2 {
        public FormulaEvaluationContext Mp() { return GetFormulaContext(); }
    }
}
