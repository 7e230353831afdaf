/*
 * Serves gRPC queries for a user's product authorizations in a project, and optionally whether
 * that user owns a given dashboard. Both handlers first resolve the project from the cache and the
 * user by login through GetProjetEtUtilisateur. They then build the authorization list with
 * BuildAutorisationsProduit, which merges the persisted authorizations with the result of
 * CheckAutorisationPointProchaine. When the project or user cannot be resolved, the caller gets no
 * error message, only an empty list. All work runs synchronously and is returned as completed
 * tasks.
 */
using MyIdentity.Service.Converters;
using MyKernel.BI.Securite.Classe;
using MyKernel.Server.API;
using TelbeZa.RPC;
using MyServer.RPC.Helper;
using MyServer.Service.Classe;
using Grpc.Core;
using MyFW.RPC.Helper;
using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyTranslation.FW;

namespace MyServer.RPC.ServiceAutorisationProjet
{
    /// <summary>
    /// RPC des autorisations sur le produit <br/>
    /// </summary>
    public sealed partial class ServiceAutorisationProjet : CenterAutorisationProjetService.CenterAutorisationProjetServiceBase
    {
        public ServiceAutorisationProjet()
        {

        }

        /// <summary>
        /// permet d'obtenir les autorisations sur les products pour un utilisateur
        /// </summary>
        public override Task<GetAutorisationProduitResponse> GetAutorisationProduit(GetAutorisationProduitRequest request, ServerCallContext context)
        {
            GetAutorisationProduitResponse toReturn = new GetAutorisationProduitResponse();
            // If the project or user cannot be resolved, the helper yields an empty sequence, so
            // the response has no authorizations instead of an error.
            toReturn.Autorisations.AddRange(GetAutorisationsProduitByLogin(request.ProjectID, request.Login));
            return Task.FromResult(toReturn);
        }

        /// <summary>
        /// permet d'obtenir les autorisations sur les products pour un utilisateur en fonction d'un dashboard
        /// </summary>
        public override Task<GetAutorisationModificationParDashboardIDResponse> GetAutorisationModificationParDashboardID(GetAutorisationModificationParDashboardIDRequest request, ServerCallContext context)
        {
            RetourAvecErreur<(ProjetServeur, Utilisateur)> resultGetProjetAndUtilisateur = GetProjetEtUtilisateur(request.ProjectID, request.Login);
            // On failure the error message is discarded, and the response holds an empty list and
            // is marked as not owning the dashboard.
            if (!resultGetProjetAndUtilisateur.TryGetRetour(out (ProjetServeur projet, Utilisateur utilisateur) projetAndUtilisateur))
            {
                return Task.FromResult(new GetAutorisationModificationParDashboardIDResponse()
                {
                    Autorisations = { new List<AutorisationProduit>() },
                    IsProprietaireDashboard = false
                });
            }

            return Task.FromResult(new GetAutorisationModificationParDashboardIDResponse()
            {
                Autorisations = { BuildAutorisationsProduit(projetAndUtilisateur.projet, projetAndUtilisateur.utilisateur) },
                IsProprietaireDashboard = AutorisationProjetHelper.CheckDashboardRight(projetAndUtilisateur.projet, request.DashboardID, projetAndUtilisateur.utilisateur).TryGetRetour(out bool isOWnerOfDB) && isOWnerOfDB
            });
        }

        /// <summary>
        /// permet de calculer les autorisations sur les products via un login
        /// </summary>
        private static IEnumerable<AutorisationProduit> GetAutorisationsProduitByLogin(string projectName, string login)
        {
            RetourAvecErreur<(ProjetServeur, Utilisateur)> retour = GetProjetEtUtilisateur(projectName, login);

            if (!retour.TryGetRetour(out (ProjetServeur projet, Utilisateur utilisateur) projectAndUser))
            {
                // An empty array stands in for every failure: unknown project, unknown login, or a
                // cache error.
                return System.Array.Empty<AutorisationProduit>();
            }

            return BuildAutorisationsProduit(projectAndUser.projet, projectAndUser.utilisateur);
        }

        private static RetourAvecErreur<(ProjetServeur, Utilisateur)> GetProjetEtUtilisateur(string projectName, string login)
        {
            var projectFromCacheResult = ProjectHelper.GetProjectFromCache(projectName);

            // Both a successful cache lookup and a non-null project are required, so a reported
            // success with no project is still treated as not found.
            if (!projectFromCacheResult.retour.IsOperationReussie || projectFromCacheResult.projetServeur == null)
            {
                return new RetourAvecErreur<(ProjetServeur, Utilisateur)>(string.Format(Traduction.rs_LeProjetXPasRetourve, projectName));
            }

            // The login is looked up only in this project's user management, so a user known in
            // another project is not found here.
            Utilisateur utilisateur = projectFromCacheResult.projetServeur.GestionUtilisateurs.GetUtilisateurByLogin(login);

            if (utilisateur == null)
            {
                return new RetourAvecErreur<(ProjetServeur, Utilisateur)>(string.Format(Traduction.rs_ProblemeChargementUtilisateurX, login));
            }

            // The tuple becomes the result through RetourAvecErreur's implicit conversion from the
            // value type.
            return (projectFromCacheResult.projetServeur, utilisateur);
        }

        /// <summary>
        /// permet de calculer les autorisations sur les products d'un project / utilisateur
        /// </summary>
        private static IEnumerable<AutorisationProduit> BuildAutorisationsProduit(ProjetServeur projet, Utilisateur utilisateur)
        {
            // The using declaration keeps the trace open until the method returns, and it records
            // the user's login.
            using var trace = MyException.FW.MethodTrace.Trace("ServiceAutorisationProjet.BuildAutorisationsProduit", $"user={utilisateur.Login}");
            var retourA = AutorisationPersistanceHelper.GetAutorisationsPersistance(projet, utilisateur);
            // If reading the persisted authorizations fails, an empty AutorisationPersistance is
            // used, so the user keeps only what the second source grants.
            AutorisationPersistance listA = retourA.IsOperationReussie ? retourA.retour : new AutorisationPersistance();

            var reponsePointProchant = AutorisationProjetHelper.CheckAutorisationPointProchaine(projet, utilisateur);
            // listB is null when the check fails, and ConvertToProto receives that null as it is.
            AutorisationPersistance listB = reponsePointProchant.TryGetRetour(out AutorisationPersistance autorisation) ? autorisation : null;

            // The persisted authorizations and the CheckAutorisationPointProchaine result are
            // combined into the proto list returned to both handlers.
            return AutorisationPersistanceHelper2.ConvertToProto(listA, listB);
        }
    }
}
