// LegacyLogger.C, the log's name (ODataConnection2 names it "OData" once it is built), kept as 088's log sinks keep theirs
// (none of them reads it back).
namespace ODataProvider {
    partial class LegacyLogger {
        private string name;

        public void C(string name) { this.name = name; }
    }
}
