// The base of the client's operations (ODataReset, ODataResultReader, ODataBatch, ... : each sets Helper to a new
// ODataClient on its context, calls ApplyConnectionSettings and runs one client call), written from them.
namespace ODataProvider {
    internal abstract class ODataOperationBase {
        protected internal ODataClient Helper;

        /// <summary>The request's format and OData version, which ConnectionPropertyMapper puts on the input as
        /// "format" and "odataversion" and which the client reads from no context itself, set on Helper.</summary>
        protected internal void ApplyConnectionSettings(IStreamContext context) {
            if (!StringUtil.Nm(context.pp("format"))) {
                Helper.SetFormat(context.pp("format"));
            }
            Helper.SetODataVersion(context.pp("odataversion"));
        }
    }
}
