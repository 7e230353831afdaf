// GG.R, the diagnostic trace of a step with its arguments (QueryNormalization's "Execute Cache"; 087's DiagnosticLog.Log and
// 088's TraceLog.Trace at the same place): one line, "{0,-30}, [a, b]" as 087 formats it, to the driver's debug trace
// (DebugLog), heard while a debugger is attached.
namespace ODataProvider {
    internal static class GG {
        public static void R(string step, params object[] args) {
            if (DebugLog.aax) {
                DebugLog.d(string.Format("{0,-30}, {1}", step, args == null ? "null" : "[" + string.Join(", ", args) + "]"));
            }
        }
    }
}
