/*
 * Creates an ODataClient, applies connection settings from ODataOperationBase, then calls
 * Helper.Insert with a context.pp value.
 */
namespace ODataProvider
{
    internal class ODataQuery : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.Insert(context.pp(""));
        }
        public string GetDescription() {
            return "";
        }
    }
}
