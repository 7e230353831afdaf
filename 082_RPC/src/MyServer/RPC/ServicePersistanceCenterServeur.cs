/*
 * Serves the persistence-center gRPC calls by forwarding each request to the service that
 * EntryFilters.GetServicePersistanceCenter resolves from the call context. Most handlers get back
 * a RetourAvecErreur: TryGetRetour picks between copying the wrapped DTO into the proto response
 * and returning only the converted error. In handlers with a try/catch, an exception is logged
 * through Journal.EcrireException and sent back as an Erreur rather than failing the call. The
 * favourites handlers have no such guard. GetCheminDistributionCenterBe uses the project
 * configuration held by ServiceProjetsServeur.Singleton instead of the persistence service.
 */
using Grpc.Core;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelbeZa.RPC;
using MyPersistanceCenter.RPC.Client.Converters;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyIdentity.Service.Converters;
using MyException.FW.Classe;
using MyKernel.RPC.Client.Converters;
using MyKernel.BI.BI.Classe;
using MyServer.Service;

namespace MyServer.RPC
{
    /// <summary>
    /// Has no fields, so no state is shared between calls; each handler resolves its service again
    /// from its own ServerCallContext.
    /// </summary>
    public sealed class ServicePersistanceCenterServeur : PersistanceCenterService.PersistanceCenterServiceBase
    {
        #region Contructeur
        public ServicePersistanceCenterServeur()
        {
        }
        #endregion

        #region Methodes Override
        /// <summary>
        /// On success, copies Id, DistributionId, Name and Description into the proto and converts
        /// every execution with ToProto.
        /// </summary>
        public override Task<DistributionDTOProtoResponse> GetDistributionByIdentifiant(IdDistributionProto request, ServerCallContext context)
        {
            try
            {
                var retourAvecErreur = EntryFilters.GetServicePersistanceCenter(context).GetDiffusionCenterById(request.Id);

                // When TryGetRetour fails, the response holds only Erreur and Distribution stays
                // unset, so callers must check Erreur before reading Distribution.
                if (!retourAvecErreur.TryGetRetour(out DistributionDTO? diffusion)) return Task.FromResult(new DistributionDTOProtoResponse() { Erreur = retourAvecErreur.ToProto() });

                return Task.FromResult(new DistributionDTOProtoResponse()
                {
                    Distribution = new DistributionDTOProto()
                    {
                        Id = diffusion.Id,
                        DistributionId = diffusion.DistributionId,
                        Name = diffusion.Name,
                        Description = diffusion.Description,
                        Executions = { diffusion.Executions.Select(x => x.ToProto()) }
                    }
                });
            }
            catch (System.Exception exception)
            {
                // The exception is logged first and then converted, so the client receives an
                // Erreur instead of a gRPC failure status.
                GalroVik.FW.Helper.Journal.EcrireException(exception);
                return Task.FromResult(new DistributionDTOProtoResponse() { Erreur = exception.ToProto() });
            }
        }
        public override Task<RetourAvecErreurProto> EnregistrerDiffusionCenter(DistributionDTOProto request, ServerCallContext context)
        {
            try
            {
                // Only Name, Description and DistributionId from the request reach the new
                // DistributionDTO; the request's Id and Executions are not used when saving.
                return Task.FromResult(EntryFilters.GetServicePersistanceCenter(context).EnregistrerDiffusionCenter(new DistributionDTO(request.Name, request.Description, request.DistributionId)).ToProto());
            }
            catch (System.Exception exception)
            {
                GalroVik.FW.Helper.Journal.EcrireException(exception);
                return Task.FromResult(exception.ToProto());
            }
        }
        public override Task<GetHistoriqueVersionsCenterResponse> GetHistoriqueVersionsCenter(IdDistributionProto request, ServerCallContext context)
        {
            try
            {
                var retourAvecErreur = EntryFilters.GetServicePersistanceCenter(context).GetHistoriqueVersionsCenter(request.Id);

                // On failure, ListHistoriqueVersion stays unset and only Erreur is filled.
                if (!retourAvecErreur.TryGetRetour(out List<VersionsHistoryCenterDTO>? listHitoriqueVersion)) return Task.FromResult(new GetHistoriqueVersionsCenterResponse() { Erreur = retourAvecErreur.ToProto() });

                return Task.FromResult(new GetHistoriqueVersionsCenterResponse()
                {
                    ListHistoriqueVersion = new ListHistoriqueVersionCenterDTOProto()
					{
                        HistoriqueVersions = { listHitoriqueVersion.ToProto() }
                    }
                });
            }
            catch (System.Exception exception)
            {
                GalroVik.FW.Helper.Journal.EcrireException(exception);
                return Task.FromResult(new GetHistoriqueVersionsCenterResponse() { Erreur = exception.ToProto() });
            }
        }
        public override Task<RetourAvecErreurProto> SupprimerVersionCenter(SupprimerVersionCenterRequest request, ServerCallContext context)
        {
			try
			{
                // A null or empty ExecutionGuid becomes new Guid(), which is Guid.Empty. A
                // non-empty string that is not a valid GUID, such as "abc", makes the Guid
                // constructor throw FormatException, and the catch below returns it as an error.
                return Task.FromResult(EntryFilters.GetServicePersistanceCenter(context).SupprimerVersionCenter(request.DistributionId, request.IsExecution, request.Version, string.IsNullOrEmpty(request.ExecutionGuid) ? new System.Guid() : new System.Guid(request.ExecutionGuid)).ToProto());
            }
			catch (System.Exception exception)
			{
				GalroVik.FW.Helper.Journal.EcrireException(exception);
				return Task.FromResult(exception.ToProto());
			}
		}
        public override Task<RetourAvecErreurProto> SupprimerDiffusionCenter(IdDistributionProto request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(EntryFilters.GetServicePersistanceCenter(context).SupprimerDiffusionCenter(request.Id).ToProto());
            }
            catch (System.Exception exception)
            {
                GalroVik.FW.Helper.Journal.EcrireException(exception);
                return Task.FromResult(exception.ToProto());
            }
        }
        public override Task<GetDistributionsByUserLoginResponse> GetDistributionsByUserLogin(UserCenterProto request, ServerCallContext context)
        {
            try
            {
                // IdUserLicence is passed in its ToString form, the same conversion the favourites
                // handlers use for the same pair of values.
                var retourAvecErreur = EntryFilters.GetServicePersistanceCenter(context).GetDistributionsByUserLogin(request.Login, request.IdUserLicence.ToString());

                // On failure, only Erreur is returned and ListDistributionExecution stays unset.
                if (!retourAvecErreur.TryGetRetour(out List<DistributionExecutionDTO>? listListDistributionExecution)) return Task.FromResult(new GetDistributionsByUserLoginResponse() { Erreur = retourAvecErreur.ToProto() });

                return Task.FromResult(new GetDistributionsByUserLoginResponse()
                {
                    ListDistributionExecution = new ListDistributionExecutionDTOProto()
                    {
                        DistributionExecutions = { listListDistributionExecution.ToProto() }
                    }
                });
            }
            catch (System.Exception exception)
            {
                GalroVik.FW.Helper.Journal.EcrireException(exception);
                return Task.FromResult(new GetDistributionsByUserLoginResponse() { Erreur = exception.ToProto() });
            }
        }
        public override Task<RetourAvecErreurProto> PasserDiffusionAsRead(PasserDiffusionAsReadRequest request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(EntryFilters.GetServicePersistanceCenter(context).PasserDiffusionAsRead(request.DistributionId, request.Login).ToProto());
            }
            catch (System.Exception exception)
            {
                GalroVik.FW.Helper.Journal.EcrireException(exception);
                return Task.FromResult(exception.ToProto());
            }
        }
        public override Task<GetFichierATelechargerResponse> GetFichierATelecharger(GetFichierATelechargerRequest request, ServerCallContext context)
        {
            try
            {
                // The distribution, login and execution id are forwarded unchanged; whatever check
                // applies to them happens in the persistence service.
                var retourAvecErreur = EntryFilters.GetServicePersistanceCenter(context).GetFichierATelecharger(request.DistributionId, request.Login, request.IdExecution);

                // On success, only Nom, Chemin and Extension are copied into the response proto.
                if (!retourAvecErreur.TryGetRetour(out DistributionFileDTO? distributionFile)) return Task.FromResult(new GetFichierATelechargerResponse() { Erreur = retourAvecErreur.ToProto() });

                return Task.FromResult(new GetFichierATelechargerResponse()
                {
                    DistributionFile = new DistributionFileDTOProto()
                    {
                        Nom = distributionFile.Nom,
                        Chemin = distributionFile.Chemin,
                        Extension = distributionFile.Extension 
                    }
                });
            }
            catch (System.Exception exception)
            {
                GalroVik.FW.Helper.Journal.EcrireException(exception);
                return Task.FromResult(new GetFichierATelechargerResponse() { Erreur = exception.ToProto() });
            }
        }
        /// <summary>
        /// Unlike the other handlers, this one does not call the persistence service. It reads the
        /// project name from the call context and looks up that project's configuration.
        /// </summary>
        public override async Task<RetourStringProto> GetCheminDistributionCenterBe(Empty request, ServerCallContext context)
        {
			try
			{
				string nomProjet = EntryFilters.GetNomProjet(context);

                // The folder path is wrapped in a RetourAvecErreur<string> built with true and
                // then converted, so the client gets the same proto shape as for a service result.
                // An exception from the lookup goes to the catch below.
                return new RetourAvecErreur<string>(ServiceProjetsServeur.Singleton.Configurations.GetByNomProjet(nomProjet).CheminDossierDistributionCenterBe(), true).ToProto();
            }
            catch (System.Exception exception)
            {
                GalroVik.FW.Helper.Journal.EcrireException(exception);
                return new RetourStringProto() { Erreur = exception.ToProto() };
            }
        }
        public override Task<GetFavoritesResponse> GetFavoris(GetFavoritesRequest request, ServerCallContext context)
        {
            // Neither favourites handler has a try/catch, so an exception from the service escapes
            // the handler instead of being returned as an Erreur.
            IEnumerable<string> result = EntryFilters.GetServicePersistanceCenter(context).GetFavoris(request.UtilisateurCenter.Login, request.UtilisateurCenter.IdUserLicence.ToString());
            // The returned identifiers are added to the repeated ElementsIds field; an empty
            // sequence gives an empty list.
            return Task.FromResult(new GetFavoritesResponse { ElementsIds = { result } });
        }
        public override Task<Empty> AjouterFavori(FavoritProto request, ServerCallContext context)
        {
            // The element id is passed with the user's login and the string form of IdUserLicence;
            // the response is always Empty, so the outcome is reported only by an exception.
            EntryFilters.GetServicePersistanceCenter(context).AjouterFavori(request.ElementId, request.UtilisateurCenter.Login, request.UtilisateurCenter.IdUserLicence.ToString());
            return Task.FromResult(new Empty());
        }
        public override Task<Empty> SupprimerFavori(FavoritProto request, ServerCallContext context)
        {
            // Mirrors AjouterFavori with the same arguments, and it likewise returns Empty
            // whatever the service does.
            EntryFilters.GetServicePersistanceCenter(context).SupprimerFavori(request.ElementId, request.UtilisateurCenter.Login, request.UtilisateurCenter.IdUserLicence.ToString());
            return Task.FromResult(new Empty());
        }
        #endregion
    }
}
