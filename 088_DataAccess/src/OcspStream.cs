/*
 * A connection object that owns an XmlTextParser and keeps the connection argument as handle only
 * when it is a ConnectionHandle, so handle is otherwise null. Initialize finishes any earlier
 * parse and sets the parser to build a DOM and cache content. ReleaseResources disposes the parser
 * before the base cleanup.
 */
namespace DataAccess
{
    internal sealed class OcspStream : ConnectionBase
    {
        private XmlTextParser parser;
        private ConnectionHandle handle;

        public OcspStream(object connection, object owner)
            : base(owner)
        {
            if (connection is ConnectionHandle)
            {
                this.handle = (ConnectionHandle)connection;
            }

            parser = new XmlTextParser(null, owner);
        }

        public override void ReleaseResources(bool disposing)
        {
            if (parser != null)
            {
                parser.Dispose();
            }

            base.ReleaseResources(disposing);
        }

        public void Initialize()
        {
            PrepareParser();
        }

        private void PrepareParser()
        {
            parser.FinishParsing();
            parser.SetBuildDom(true);
            parser.SetCacheContent(true);
        }
    }
}
