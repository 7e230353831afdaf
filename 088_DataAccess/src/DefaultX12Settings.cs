/*
 * Preconfigured MimeContent whose constructor always passes "X12" and "edi.dat" to the base class.
 */
namespace DataAccess
{
    internal sealed class DefaultX12Settings : MimeContent
    {
        public DefaultX12Settings() : base("", "X12", "edi.dat") { }
    }
}
