/*
 * Holds the NameIndex that XmlGetOperation3 saves in a StateStore between runs; Reset does
 * nothing.
 */
namespace OAuthClient
{
    internal sealed class XmlIndexState : IStorage
    {
        public NameIndex Indexes;
        public void Reset()
        {
        }
    }
}
