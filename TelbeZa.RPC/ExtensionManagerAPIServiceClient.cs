namespace TelbeZa.ExtensionManagerAPI.RPC;

public static partial class ExtensionManagerAPIService
{
    public partial class ExtensionManagerAPIServiceClient
    {
        /// <summary>Nom complet du service (ExtensionHealthCheck, 010).</summary>
        public static string ServiceName => Descriptor.FullName;
    }
}
