/*
 * Creates an ODataClient, applies connection settings, then passes url, urltype and one further
 * context.pp value to Helper.SendRequest.
 */
namespace ODataProvider
{
    internal class ODataFunctionCall : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.SendRequest(context.pp("url"), context.pp("urltype"), context.pp(""));
        }
        public string GetDescription() {
            return "";
        }
    }
}
