/*
 * Serves the gRPC table-creation service by routing calls to a per-session object held by
 * TableauSessionManager, keyed by the session key read from the call context. Abonner registers
 * the client's response stream and keeps the call open until the client cancels, then removes the
 * session's creation object. Initialiser creates that object. Most other calls look it up through
 * RecupererCreationTableau, convert the proto fields into domain objects, await the session's
 * operation and convert the result back to proto. Exceptions are written to Journal and turned
 * into a normal reply, so the client reads failures from the reply content instead of getting an
 * RPC fault.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Grpc.Core;
using GalroVik.FW.Helper;
using MyIdentity.Service.Converters;
using TelbeZa.RPC;
using MyKernel.RPC.Client.Converters;
using MyKernel.BI.Service;
using MyBuilder.RPC.Client.Converters;
using MyBuilder.Engine.Service;
using MyException.FW.Classe;
using MyKernel.BI.Execution.Classe;
using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyDatabase.Interface.Connexion;
using MyKernel.BI.Connexion;
using MyPersistance.FW.Persistance.Classe;
using MyKernel.BI.Moteur;
using GalroVik.RPC.Server.Helper;
namespace MyServer.RPC.ServiceCreationTableau
{
    /// <summary>
    /// Holds no state of its own; all session state lives in TableauSessionManager, so one instance
    /// can serve every session.
    /// </summary>
    public sealed class ServiceCreationTableauServeur : TelbeZa.RPC.CreationTableauService.CreationTableauServiceBase
    {
        #region Constructeurs
        public ServiceCreationTableauServeur()
        {
        }
        #endregion
        #region Méthodes Publiques

        /// <summary>
        /// The call does not return while the client stays connected, so the stream registered here
        /// remains writable for callbacks. After cancellation the session's creation object is
        /// removed, which ties its lifetime to this subscription.
        /// </summary>
        public override async Task Abonner(Empty request, IServerStreamWriter<ServiceCreationTableauCallBackProto> responseStream, ServerCallContext context)
        {
            // The stream is stored under the session key so server-side work for that session can
            // push ServiceCreationTableauCallBackProto messages back to the client.
            TableauSessionManager.Abonner(context.GetCleSession(), responseStream, null);
            await MyGrpcHelper.AwaitCancellation(context.CancellationToken);
            // This runs only after the wait on the cancellation token ends, so cleanup happens
            // when the client disconnects.
            TableauSessionManager.SupprimerCreationTableau(context.GetCleSession());
        }

        /// <summary>
        /// Creates the session's table object from the converted token and optional audit. The
        /// later lookups through RecupererCreationTableau use the same session key.
        /// </summary>
        public override async Task<Empty> Initialiser(InitialiserCreationTableauRequest request, ServerCallContext context)
        {
            try
            {
                // Audit is optional in the request; a missing one is passed on as null instead of
                // being converted.
                await TableauSessionManager.CreerTableauAsync(context.GetCleSession(), request.Jeton.ToJeton(), request.Audit == null ? null : request.Audit.ToObjet());
                return new Empty();
            }
            catch (Exception exception)
            {
                // The failure is only logged and an Empty is still returned, so the reply looks
                // the same whether or not creation succeeded.
                Journal.EcrireException(exception);
                return new Empty();
            }
        }

        /// <summary>
        /// The manager call is synchronous, so the result is wrapped with Task.FromResult instead
        /// of using async. The proto execution state is converted to the domain enum first.
        /// </summary>
        public override Task<Empty> AnnulerCreerTableau(AnnulerCreerTableauRequest request, ServerCallContext context)
        {
            try
            {
                TableauSessionManager.AnnulerCreerTableau(context.GetCleSession(), request.EtatExecution.ToEnum());
                return Task.FromResult(new Empty());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return Task.FromResult(new Empty());
            }
        }

        /// <summary>
        /// Reads the version from the session's creation object. On any failure, including a
        /// missing session, the client gets an empty InfoVersion string instead of an error.
        /// </summary>
        public override Task<GetVersionResponse> GetVersion(Empty request, ServerCallContext context)
        {
            try
            {
                return Task.FromResult(new GetVersionResponse() { InfoVersion = TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).GetVersion() });
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return Task.FromResult(new GetVersionResponse() { InfoVersion = String.Empty });
            }
        }

        /// <summary>
        /// Does not touch the session and always reports success. Session cleanup is done at the
        /// end of Abonner.
        /// </summary>
        public override Task<RetourAvecErreurProto> Fermer(Empty request, ServerCallContext context)
        {
            return Task.FromResult(MyException.FW.Classe.RetourAvecErreur.OperationReussie.ToProto());
        }

        /// <summary>
        /// Passes the message to the session object and returns its answer. If the call throws, the
        /// request text is echoed back unchanged, so a client sending "ping" still receives "ping".
        /// </summary>
        public override async Task<StringMessage> Hello(StringMessage request, ServerCallContext context)
        {
            try
            {
                return new StringMessage
                {
                    Message = await TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).HelloAsync(request.Message)
                };
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new StringMessage { Message = request.Message };
            }
        }

        /// <summary>
        /// Converts the user group and each of its groups to GroupePersistantBinaire; ToList
        /// materializes the converted groups before the call. The catch wraps the exception in the
        /// same RetourAvecErreur shape the success path returns.
        /// </summary>
        public override async Task<RetourAvecErreurProto> AjouterUtilisateur(AjouterUtilisateurRequest request, ServerCallContext context)
        {
            try
            {
                return (await TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).AjouterUtilisateurAsync(request.GUtilisateur.ToGroupePersistantBinaire(), request.GGroupes.Select(groupe => groupe.ToGroupePersistantBinaire()).ToList())).ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception, true, null).ToProto();
            }
        }

        /// <summary>
        /// Same pattern as AjouterUtilisateur, with one converted group describing the connection.
        /// </summary>
        public override async Task<RetourAvecErreurProto> AjouterConnexion(GroupePersistantBinaireRequest request, ServerCallContext context)
        {
            try
            {
                return (await TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).AjouterConnexionAsync(request.Groupe.ToGroupePersistantBinaire())).ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception, true, null).ToProto();
            }
        }

        /// <summary>
        /// Same shape as AjouterConnexion, but it calls the session's web-service variant.
        /// </summary>
        public override async Task<RetourAvecErreurProto> AjouterConnexionWebService(GroupePersistantBinaireRequest request, ServerCallContext context)
        {
            try
            {
                return (await TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).AjouterConnexionWebServiceAsync(request.Groupe.ToGroupePersistantBinaire())).ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception, true, null).ToProto();
            }
        }

        /// <summary>
        /// IdConnexion is passed through unchanged, alongside the converted model group.
        /// </summary>
        public override async Task<RetourAvecErreurProto> AjouterModele(AjouterModeleCreationTableauRequest request, ServerCallContext context)
        {
            try
            {
                return (await TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).AjouterModeleAsync(request.IdConnexion, request.GModele.ToGroupePersistantBinaire())).ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception, true, null).ToProto();
            }
        }

        /// <summary>
        /// Same pattern as AjouterConnexion, using the session's AjouterIdentifiantConnexionAsync.
        /// </summary>
        public override async Task<RetourAvecErreurProto> AjouterIdentifiantConnexion(GroupePersistantBinaireRequest request, ServerCallContext context)
        {
            try
            {
                return (await TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).AjouterIdentifiantConnexionAsync(request.Groupe.ToGroupePersistantBinaire())).ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception, true, null).ToProto();
            }
        }

        public override async Task<CreerTableauResponse> CreerTableau(CreerTableauResquest request, ServerCallContext context)
        {
            try
            {
                // DateHorodate is optional. When present, it is converted from the proto timestamp
                // to a DateTime and then to local time; when absent, null is passed.
                var retour = await TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).CreerTableauAsync(request.Tableur.ToEnumTableur(), request.GReport.ToGroupePersistantBinaire(), request.IsViderReport, request.DateHorodate == null ? null : request.DateHorodate.ToDateTime().ToLocalTime(), request.Recuperateur.ToRecuperateurValeurs(), request.ParametresAudit.ToObjet());
                return retour.ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                // The error reply uses RetourAvecListErreurEtWarnings<RetourTableauTableur>, the
                // same type as the success result, so the client decodes both cases the same way.
                return new RetourAvecListErreurEtWarnings<RetourTableauTableur>(exception, true, null).ToProto();
            }
        }

        public override async Task<RetourListeEnregistrementProto> CreerSousTableau(CreerSousTableauRequest request, ServerCallContext context)
        {
            try
            {
                // Unlike CreerTableau, ParametresAudit is checked for null here before conversion.
                return (await TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).CreerSousTableauAsync(request.GReport.ToGroupePersistantBinaire(), request.IsViderReport, request.Recuperateur.ToRecuperateurValeurs(), request.IsZoneVideDonneAll, request.ParametresAudit == null ? null : request.ParametresAudit.ToObjet())).ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                // The error is wrapped as RetourAvecErreur<List<Enregistrement>> to match the
                // record-list reply produced on success.
                return new RetourAvecErreur<List<Enregistrement>>(exception, true, null).ToProto();
            }
        }

        public override async Task<CreerEnregistrementZoomResponse> CreerEnregistrementZoom(CreerEnregistrementZoomRequest request, ServerCallContext context)
        {
            try
            {
                // Ruptures is copied into a List before the call. The date handling is the same as
                // in CreerTableau: converted to local time when present, null otherwise.
                return (await TableauSessionManager.RecupererCreationTableau(context.GetCleSession()).CreerEnregistrementZoomAsync(request.Tableur.ToEnumTableur(), request.GReport.ToGroupePersistantBinaire(), request.DateHorodate == null ? null : request.DateHorodate.ToDateTime().ToLocalTime(), request.Recuperateur.ToRecuperateurValeurs(), request.CoordonneeSelection.ToObjet(), request.Ruptures.ToList(), request.ParametresAudit.ToObjet())).ToProto();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                // The error reply is typed on IEnumerable<object[]>, the shape of the zoom records
                // returned on success.
                return new RetourAvecListErreurEtWarnings<IEnumerable<object[]>>(exception, true, null).ToProto();
            }
        }
        #endregion
    }
}
