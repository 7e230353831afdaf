/*
 * Creates an ODataClient, applies the shared connection settings, then runs Helper.ExecuteBatch
 * with no inputs of its own.
 */
namespace ODataProvider
{
    internal class ODataBatch : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.ExecuteBatch();
        }
        public string GetDescription() {
            return "";
        }
    }
}
