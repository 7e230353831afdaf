// NotSupportedFailure, the driver's error of an operation a data access does not support (a MERGE, the indexes of a
// metadata-only connection, ...), which ODataConnection2 logs as a warning before passing it on: 087's twin at the
// same throws is KeyFormatException, a ProviderException with an empty code and the message.
namespace ODataProvider {
    internal class NotSupportedFailure : ConnectorException {
        public NotSupportedFailure(string message) : base("", message) { }
    }
}
