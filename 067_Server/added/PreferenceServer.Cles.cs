// The persistence keys of the server preferences that PreferenceServer and ConfigurationsServerSSL name and no part
// holds: each is the Cle of the property's ProprieteAutomatized attribute.
using GalroVik.FW.Helper;

namespace MyKernel.Server
{
    internal static class CleKeys
    {
        internal const string ServerPreference = "Server";
        internal const string MsPathReference = "MsPathReference";
        internal const string ServerPort = "Port";
        internal const string ServerNbThreadsPourETL = "NbThreadsPourETL";
        internal const string ServerMaxAllowedMemory = "MaxAllowedMemory";
        internal const string ServerCheminJournalActivitePath = "ActivityLogPath";
        internal const string ServerIsJournalActiviteActif = "IsActivityLogActive";
        internal const string ServerConfigurationsSSL = "SSLServerConfigurations";
        internal const string ServerAdresseServeurCenter = "CenterServerUrl";
        internal const string ServerAdresseServeurAPI = "APIServerUrl";
        internal const string ServerAdresseServeurAuthentification = "AuthenticationServerUrl";
        internal const string ServerServeurPourCenter = "ExternalAddress";
        internal const string ServerPortPourCenter = "ExternalPort";
        internal const string ServerIsSSLPourCenter = "ExternalIsSSL";

        /// <summary>The memory setting of older preferences, in GB for the whole server (a third of it is kept).</summary>
        internal const string ServerMemoireAllouee = "AllocatedMemory";

        /// <summary>The MySystem folder's name, and on Windows the folder that holds it (the machine's data folder).</summary>
        internal const string MySystem = "MySystem";
        internal static string PathMySystem => AppDataHelper.GetCheminAppDataMachineRacine();
    }

    public sealed partial class PreferenceServer
    {
        /// <summary>La clé du groupe des préférences (celle de son attribut ClasseAutomatized).</summary>
        public string Cle => CleKeys.ServerPreference;
    }

    internal static class EnregistrementConstant
    {
        internal const string ConfigurationsServerSSL = CleKeys.ServerConfigurationsSSL;
    }

    public sealed partial class ConfigurationsServerSSL
    {
        private const string KeyProprieteIsSSL = "IsSSL";
        private const string KeyProprieteStore = "Store";
        private const string KeyProprieteIssuer = "CertificateIssuer";

        /// <summary>The certificate's thumbprint, which older preferences kept instead of its subject.</summary>
        private const string KeyProprieteThumbprint = "CertificateThumbprint";

        internal static class CleHelper
        {
            /// <summary>The SSL flag that older preferences kept in the server's own group.</summary>
            internal const string CleConfigurationsSslClient = KeyProprieteIsSSL;
        }
    }
}
