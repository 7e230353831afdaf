/*
 * Creates an ODataClient, applies connection settings, then passes sourceid, destinationid and
 * destinationentityset to Helper.AddLink.
 */
namespace ODataProvider
{
    internal class ODataLink : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.AddLink(context.pp("sourceid"), context.pp("destinationid"), context.pp("destinationentityset"));
        }
        public string GetDescription() {
            return "";
        }
    }
}
