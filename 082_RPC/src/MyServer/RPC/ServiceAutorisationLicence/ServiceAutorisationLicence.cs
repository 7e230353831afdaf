/*
 * Answers a gRPC query asking whether a set of models may be crossed under the starter licence.
 * The handler copies the model identifiers and project name out of the request and runs the check
 * synchronously, returning an already completed task. The check loads the project from the server
 * cache, turns the identifiers into models, and passes them to the starter rule in StarterHelper.
 */
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using TelbeZa.RPC;
using MyServer.Service.Classe;
using Grpc.Core;
using System.Linq;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyTranslation.FW;

namespace MyServer.RPC.ServiceAutorisationLicence
{
    /// <summary>
    /// RPC des autorisations sur la License
    /// </summary>
    public sealed class ServiceAutorisationLicence : AutorisationLicenceService.AutorisationLicenceServiceBase
    {
        public ServiceAutorisationLicence()
        {
            
        }

        /// <summary>
        /// permet d'obtenir l'information d'une croisement de modele est valide
        /// </summary>
        public override Task<GetAutorisationCroisementModeleFromLicenceStarterResponse> GetAutorisationCroisementModeleFromLicenceStarter(ListeModeleAVerifierProto request, ServerCallContext context)
        {
            // ToList copies the repeated proto field into the List type that the compute method
            // expects.
            var modelesId = request.ModelesId.ToList();
            var nomProjet = request.NomProjet.Nom;
            // The compute method does no asynchronous work, so its response is wrapped in a
            // completed task.
            return Task.FromResult(ComputeGetAutorisationCroisementModeleFromLicenceStarterResponse(modelesId, nomProjet));
        }

        private GetAutorisationCroisementModeleFromLicenceStarterResponse ComputeGetAutorisationCroisementModeleFromLicenceStarterResponse(System.Collections.Generic.List<string> modelesId, string nomProjet)
        {
            // The rejection result is built up front with a false status and the translated
            // limitation message; it is only sent if the starter rule refuses the crossing.
            RetourAvecErreur errorLimitationsCroisementModeleStarter = new RetourAvecErreur(false, Traduction.rs_LimitationsCroisementModeleStarter);

            ProjetServeur projet;
            var loadResult = ProjectServerCache.GetProjet(nomProjet);
            if (!loadResult.TryGetRetour(out projet))
            {
                return new GetAutorisationCroisementModeleFromLicenceStarterResponse()
                {
                    IsAutorise = true,
                    RetourAvecErreur = loadResult.ToProto()
                };
            }

            System.Collections.Generic.List<ItemProjetBase> modeles = new System.Collections.Generic.List<ItemProjetBase>();
            foreach (var modeleID in modelesId)
            {
                // Identifiers that match no model in the project are dropped without error. For
                // example, three identifiers with one unknown leave two models for the rule to
                // check.
                Modele modele = projet.GetModeleByIdentifiant(modeleID);
                if (modele != null)
                {
                    modeles.Add(modele);
                }
            }

            // When the rule refuses, the response carries only the error, so IsAutorise keeps the
            // proto default of false.
            if (!StarterHelper.CanCroiserModeleForMultiReportStarter(modeles))
            {
                return new GetAutorisationCroisementModeleFromLicenceStarterResponse()
                {
                    RetourAvecErreur = errorLimitationsCroisementModeleStarter.ToProto()
                };
            }

            // Reached only when the project loaded and the rule allowed the crossing of the
            // resolved models.
            GetAutorisationCroisementModeleFromLicenceStarterResponse result = new GetAutorisationCroisementModeleFromLicenceStarterResponse();
            result.IsAutorise = true;
            return result;
        }
    }
}
