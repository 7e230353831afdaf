/*
 * Creates an ODataClient, applies connection settings from ODataOperationBase, then calls
 * Helper.Update with a context.pp value.
 */
namespace ODataProvider
{
    internal class ODataCountReader : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.Update(context.pp(""));
        }
        public string GetDescription() {
            return "";
        }
    }
}
