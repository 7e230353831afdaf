/*
 * Creates an ODataClient and applies connection settings, then calls LoadMetadataOrFeed with
 * IncludeProperties, read from includeproperties with true as fallback, and the SendAllFields
 * field.
 */
namespace ODataProvider
{
    internal class ODataEntityWriter : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            base.Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            IncludeProperties = StringUtil.Tx(context.pp("includeproperties"), true);
            base.Helper.LoadMetadataOrFeed(IncludeProperties, SendAllFields);
        }
        public string GetDescription() {
            return "";
        }
        protected internal bool IncludeProperties = true;
        protected internal bool SendAllFields;
    }
}
