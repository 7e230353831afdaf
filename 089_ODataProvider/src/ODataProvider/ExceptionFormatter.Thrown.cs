// ExceptionFormatter thrown itself with a message, as ODataConnection2 does for a column name that stands twice: a
// ConnectorException with no code (its static helpers are in added/Runtime/Helpers.cs).
namespace ODataProvider {
    partial class ExceptionFormatter : ConnectorException {
        public ExceptionFormatter(string message) : base("", message) { }
    }
}
