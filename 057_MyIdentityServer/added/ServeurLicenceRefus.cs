// Stand-in for the vendor's licensing server and its clients: the licence-key client (IAccountService, made by
// LicenceKeyClientFactory), the licence-key processing (ExtensionKeyService) and the SOAP proxy to the licensing web
// service (ServiceProxyFactory). That server is not rebuilt: every call here is refused, no key is made and nothing
// passes a licence check.
using System;
using System.Reflection;
using System.ServiceModel;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Proxy;
using ServiceSerialisation;

namespace MyIdentity.Server
{
    public interface IAccountService
    {
        RetourAvecErreur<SortieGetAccountInfo> GetAccountInfo(string cleLicence);
        RetourAvecErreur<SortieTraitementLicence> ProcessLicence(EntreeTraitementLicenceDTO entree);
    }

    public static class LicenceKeyClientFactory
    {
        public static IAccountService Create() => new ServeurLicenceRefus();
    }

    public static class ExtensionKeyService
    {
        private static readonly ServeurLicenceRefus Serveur = new ServeurLicenceRefus();

        public static RetourAvecErreur<SortieGetAccountInfo> GetAccountAndLicenceInfo(string cleLicence) => Serveur.GetAccountInfo(cleLicence);
        public static RetourAvecErreur<string> EntreeProcessLicenceManuel(EntreeTraitementLicenceDTO entree) => new RetourAvecErreur<string>(ServeurLicenceRefus.Message);
        public static RetourAvecErreur<SortieTraitementLicence> SortieProcessLicenceManuel(string cleTraitement) => new RetourAvecErreur<SortieTraitementLicence>(ServeurLicenceRefus.Message);
        public static bool EstCleTraitementValide(string cleSecrete) => false;
        public static RetourAvecErreur<SortieTraitementLicence> ProcessLicenceSimpleServeur(EntreeTraitementLicenceDTO entree) => Serveur.ProcessLicence(entree);
        public static RetourAvecErreur<SortieVerifCleProduitExtensions> VerifierCleProduit(string cleProduit) => new RetourAvecErreur<SortieVerifCleProduitExtensions>(ServeurLicenceRefus.Message);
        public static RetourAvecErreur<SortieCheckExtensionExport> ExporterInfosExtension(EntreeCheckExtensionExport export) => new RetourAvecErreur<SortieCheckExtensionExport>(ServeurLicenceRefus.Message);
    }

    public static class ServiceProxyFactory
    {
        /// <summary>A proxy whose every call fails as an unreachable licensing server does.</summary>
        public static ProfilPortType Fabriquer(ConfigurationProxy configurationProxy) => DispatchProxy.Create<ProfilPortType, ProxyRefus>();

        public static ProfilPortType GetNew(ConfigurationProxy? configurationProxy) => Fabriquer(configurationProxy ?? default);

        public class ProxyRefus : DispatchProxy
        {
            protected override object Invoke(MethodInfo targetMethod, object[] args) => throw new EndpointNotFoundException(ServeurLicenceRefus.Message);
        }
    }

    internal sealed class ServeurLicenceRefus : IAccountService
    {
        internal const string Message = "The licensing server refused the request.";

        public RetourAvecErreur<SortieGetAccountInfo> GetAccountInfo(string cleLicence) => new RetourAvecErreur<SortieGetAccountInfo>(Message);
        public RetourAvecErreur<SortieTraitementLicence> ProcessLicence(EntreeTraitementLicenceDTO entree) => new RetourAvecErreur<SortieTraitementLicence>(Message);
    }
}
