namespace DataAccess
{
    internal class MetadataOptions
    {
        public bool ReportMetadataExceptions;
        public bool UpperCaseIdentifiers;
    }
}
