/*
 * Creates an ODataClient, applies connection settings, then passes sourceid and
 * destinationentityset to Helper.ReadLinkReferences.
 */
namespace ODataProvider
{
    internal class ODataAssociationRemover : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.ReadLinkReferences(context.pp("sourceid"), context.pp("destinationentityset"));
        }
        public string GetDescription() {
            return "";
        }
    }
}
