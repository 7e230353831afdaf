/*
 * Metadata exception that passes its code and message straight to the ConnectorException base.
 */
namespace ODataProvider
{
    using System;

    internal sealed class MetadataException : ConnectorException
    {
        public MetadataException(String code, String message) :
            base(code, message)
        {
        }
    }
}
