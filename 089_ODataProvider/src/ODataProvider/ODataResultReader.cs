/*
 * Loads a feed through a fresh ODataClient with LoadFeed(true). GetResultSet returns
 * Helper.GetResult(), or null if Execute has not yet assigned Helper.
 */
namespace ODataProvider
{
    internal class ODataResultReader : ODataOperationBase, CommandBase
    {
        public void Execute(IStreamContext context) {
            Helper = new ODataClient(context);
            ApplyConnectionSettings(context);
            Helper.LoadFeed(true);
        }
        public ContentItem GetResultSet() {
            if (Helper == null) {
                return null;
            }
            return Helper.GetResult();
        }
        public string GetDescription() {
            return "";
        }
    }
}
