/*
 * Per-connection switches for metadata tables; both default to false until set.
 */
namespace ODataProvider
{
    internal class MetadataOptions
    {
        public bool ReportMetadataExceptions;
        public bool UpperCaseIdentifiers;
    }
}
