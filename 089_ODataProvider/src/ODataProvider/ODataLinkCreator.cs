/*
 * Creates an ODataClient, applies connection settings, then passes sourceid and destinationid to
 * Helper.DeleteLink.
 */
namespace ODataProvider
{
    internal class ODataLinkCreator : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.DeleteLink(context.pp("sourceid"), context.pp("destinationid"));
        }
        public string GetDescription() {
            return "";
        }
    }
}
