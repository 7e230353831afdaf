using System.Linq;
using System.Threading;
using GalroVik.FW.Helper;
using MyIdentity.Server;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentityProvider.Service.Classe;
using MyIdentityProvider.Service.Fabrique;

namespace MyServer.Service
{
    public static partial class ControleurActionsQuotidiennes
    {
        /// <summary>
        /// The daily action on the identity providers: the cache (users and groups) of each account's provider is loaded
        /// again, one load per provider; a load that fails is journaled and the others go on.
        /// </summary>
        public static void ActualiserLesActionsQuotidiennes()
        {
            using var persistance = FabriquePersistanceLicence.Fabriquer();
            var comptes = persistance.GetComptes();
            if (!comptes.TryGetRetour(out var listeComptes))
            {
                Journal.EcrireErreur(comptes.MessageErreur);
                return;
            }

            using var serviceIdentityProvider = FabriqueServiceIdentityProvider.Fabriquer(ApplicationServeurDedieIdentity.GetConfiguration(), new ServiceIdentityProviderCallBackBouchon());
            foreach (var configuration in listeComptes.Select(c => c.ConfigurationIdentityProvider).Where(c => c != null).Distinct())
            {
                var retour = AsyncHelper.CallAndWait(() => serviceIdentityProvider.ChargerCacheIdentityProviderAsync(configuration, CancellationToken.None));
                if (!retour.IsOperationReussie)
                    Journal.EcrireErreur(retour.MessageErreur);
            }
        }
    }
}
