/*
 * Creates an ODataClient, applies connection settings, then passes the url input to Helper.Invoke.
 */
namespace ODataProvider
{
    internal class ODataMetadataLoader : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.Invoke(context.pp("url"));
        }
        public string GetDescription() {
            return "";
        }
    }
}
