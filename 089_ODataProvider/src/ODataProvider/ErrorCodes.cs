// ErrorCodes, the errors that the metadata tables and statements throw by code, under the short names their
// callers use (connect's twin: DialectErrors over ErrorFactory, the same calls at the same places of 087's
// metadata connection): j(code, message), the driver's public error with that code and message; N(code), the
// error of a code alone (its message is not in the code).
namespace ODataProvider {
    internal static class ErrorCodes {
        public static System.Data.CData.OData.ODataException j(int code, string message) {
            return new System.Data.CData.OData.ODataException(code, message);
        }

        public static System.Data.CData.OData.ODataException N(int code) {
            return new System.Data.CData.OData.ODataException(code, null);
        }
    }
}
