/*
 * Forwards project cache, dashboard cache and connection-test requests to ServerConnectionChecker.
 * Every method reads its addresses from ServiceProjetsServeur.Singleton at the moment of the call,
 * so a changed setting applies to the next call. Project and dashboard cache calls pass the API
 * address and the authentication address together. Each of the three tests first checks its own
 * address. The licence cache call uses the authentication address alone.
 */
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyMessenger.BI.Classe;
using MyTranslation.FW;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MyServer.Service
{
    public static class DispatcherCenterAPIHelper
    {
        /// <summary>
        /// True when ServerConnectionChecker.IsSet accepts the API address;
        /// ViderTousCachesClientsPourTousProjetsAsync checks this before emptying anything.
        /// </summary>
        public static bool IsBaseAddressRenseigned()
        {
            return ServerConnectionChecker.IsSet(ServiceProjetsServeur.Singleton.AdresseServeurAPI);
        }

        /// <summary>
        /// Empties one project's cache through ActualiserDonneesAsync;
        /// MettreAJourCacheDashboardAsync makes the same call with a dashboard id added.
        /// </summary>
        public static async Task<RetourAvecErreur> ViderCacheProjetAsync(string projectName)
        {
            return await ServerConnectionChecker.ActualiserDonneesAsync(ServiceProjetsServeur.Singleton.AdresseServeurAPI, ServiceProjetsServeur.Singleton.AdresseServeurAuthentification, projectName);
        }

        /// <summary>
        /// Empties the Center's cache of every project this server serves; nothing to do while no Center API is set.
        /// </summary>
        public static async Task<RetourAvecErreur> ViderTousCachesClientsPourTousProjetsAsync()
        {
            if (!IsBaseAddressRenseigned())
                return RetourAvecErreur.OperationReussie;

            // The project names are copied into a list before the first await, so the loop does
            // not keep enumerating Configurations while a request is in flight.
            foreach (string nomProjet in ServiceProjetsServeur.Singleton.Configurations.Select(c => c.NomProjet).ToList())
            {
                RetourAvecErreur retour = await ViderCacheProjetAsync(nomProjet);
                // The first failing project stops the loop and its result is returned as is. With
                // projects A, B and C where B fails, C is never emptied.
                if (!retour.IsOperationReussie)
                    return retour;
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// The Center reads the project's users and rights again when it rebuilds the project's cache: the saved users reach
        /// it through the emptying of that cache, reported from start to end.
        /// </summary>
        public static async Task<RetourAvecErreur> EnregistrerUtilisateursProjetAsync(string projectName, string userName, MyKernel.BI.BI.Classe.GestionUtilisateurs gestionUtilisateurs, bool isEnregistrerHeritage, MyKernel.BI.Service.Progression.ProgressBase progress)
        {
            progress.Report(0);
            RetourAvecErreur retour = await ViderCacheProjetAsync(projectName);
            progress.Report(100);
            return retour;
        }

        public static async Task<RetourAvecErreur> MettreAJourCacheDashboardAsync(string projectName, string dashboardId)
        {
            return await ServerConnectionChecker.ActualiserDonneesAsync(ServiceProjetsServeur.Singleton.AdresseServeurAPI, ServiceProjetsServeur.Singleton.AdresseServeurAuthentification, projectName, dashboardId);
        }

        public static async Task<RetourAvecErreur> SupprimerCacheDashboardAsync(string projectName, string dashboardId)
        {
            return await ServerConnectionChecker.SupprimerCacheDashboardAsync(ServiceProjetsServeur.Singleton.AdresseServeurAPI, ServiceProjetsServeur.Singleton.AdresseServeurAuthentification, projectName, dashboardId);
        }

        public static async Task<RetourAvecErreur> TesterServeurCenter()
        {
            // Each test returns at once, without contacting anything, when its address is null or
            // empty, carrying the translated not-set message. Otherwise the matching
            // ServerConnectionChecker test runs against that address.
            if (string.IsNullOrEmpty(ServiceProjetsServeur.Singleton.AdresseServeurCenter))
            {
                return new RetourAvecErreur(true, Traduction.rs_AdresseCenterClientNonRenseignee);
            }
            else
            {
                return await ServerConnectionChecker.TestConnexionCenter(ServiceProjetsServeur.Singleton.AdresseServeurCenter);
            }
        }

        public static async Task<RetourAvecErreur> TesterServeurAPI()
        {
            if (string.IsNullOrEmpty(ServiceProjetsServeur.Singleton.AdresseServeurAPI))
            {
                return new RetourAvecErreur(true, Traduction.rs_AdresseAPINonRenseignee);
            }
            else
            {
                return await ServerConnectionChecker.TestConnexionServeurAPI(ServiceProjetsServeur.Singleton.AdresseServeurAPI);
            }
        }

        public static async Task<RetourAvecErreur> TesterServeurAuthentification()
        {
            if (string.IsNullOrEmpty(ServiceProjetsServeur.Singleton.AdresseServeurAuthentification))
            {
                return new RetourAvecErreur(true, Traduction.rs_AdresseAuthNonRenseignee);
            }
            else
            {
                return await ServerConnectionChecker.TestConnexionServeurAuthentification(ServiceProjetsServeur.Singleton.AdresseServeurAuthentification);
            }
        }

        /// <summary>
        /// Only the authentication server's address is passed here, unlike the project and
        /// dashboard cache calls.
        /// </summary>
        public static async Task<RetourAvecErreur> ViderCacheLicencesAsync()
        {
            return await ServerConnectionChecker.ViderCacheServeurAuthAsync(ServiceProjetsServeur.Singleton.AdresseServeurAuthentification);
        }
    }
}
