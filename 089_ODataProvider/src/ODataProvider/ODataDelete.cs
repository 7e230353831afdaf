/*
 * Creates an ODataClient, applies connection settings from ODataOperationBase, then calls
 * Helper.Delete with a context.pp value.
 */
namespace ODataProvider
{
    internal class ODataDelete : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.Delete(context.pp(""));
        }
        public string GetDescription() {
            return "";
        }
    }
}
