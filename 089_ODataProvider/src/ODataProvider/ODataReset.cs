/*
 * Creates an ODataClient, applies connection settings from ODataOperationBase, then calls
 * Helper.LoadServiceDocument with no inputs.
 */
namespace ODataProvider
{
    internal class ODataReset : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.LoadServiceDocument();
        }
        public string GetDescription() {
            return "";
        }
    }
}
