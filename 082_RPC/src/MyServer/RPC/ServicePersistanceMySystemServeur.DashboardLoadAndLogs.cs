/*
 * Exposes gRPC handlers that load a project dashboard, read and purge logs, load project palettes,
 * check element obsolescence and hold a web console connection open. Most handlers take the
 * session key from the call context, look up that session's callback handler in
 * PersistanceSessionRegistry, await a persistence call and convert the result to a proto message.
 * Exceptions in those handlers are written to Journal and returned to the client as an error field
 * rather than as a gRPC failure. ConnecterConsolWeb instead keeps a server stream registered as a
 * session mirror for as long as the call stays open.
 */
using Grpc.Core;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyServer.RPC
{
    public sealed partial class ServicePersistanceMySystemServeur : PersistanceMySystemService.PersistanceMySystemServiceBase
    {
        /// <summary>
        /// Loads a dashboard through the shared ProjectServerCache rather than the session's
        /// persistence object; the session only supplies the project name.
        /// </summary>
        public override async Task<RetourGroupePersistantBinaireProto> ChargerDashboard(ChargerDashboardRequest request, ServerCallContext context)
        {
            try
            {
                // The project name comes from the session token, so a client can only request
                // dashboards for the project its session is bound to.
                return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(await ProjectServerCache.ChargerDashboard(PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetJeton().NomProjet, request.Nom, request.Dossier, request.Identifiant));
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                // Wraps the exception in a typed error return so the response keeps the same proto
                // shape as a success.
                return MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(new RetourAvecErreur<GroupePersistantBinaire>(ex));
            }
        }

        public override async Task<RetourListeLogHistoriqueLancementProto> GethistoriqueLancementProgrammationFromLog(GethistoriqueLancementProgrammationFromLogRequest request, ServerCallContext context)
        {
            try
            {
                // GetPersistanceMySystemOuLevee is used instead of a plain getter, and anything it
                // throws lands in the catch below.
                var retour = await PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().GethistoriqueLancementProgrammationFromLogAsync(request.IdFilter);
                return new RetourListeLogHistoriqueLancementProto { Retour = { retour.Retour.Select(l => new LogHistoriqueLancementProto()) }, Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour) };
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourListeLogHistoriqueLancementProto { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur<List<LogHistoriqueLancement>>(ex)) };
            }
        }

        public override async Task<RetourAvecErreurProto> PurgeLog(Empty request, ServerCallContext context)
        {
            try
            {
                // The purge result is forwarded as is, so success or a persistence-side error both
                // reach the client through the same RetourAvecErreurProto.
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(await PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().PurgeLog());
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex));
            }
        }

        public override async Task<ChargerPalettesProjetResponse> ChargerPalettesProjet(Empty request, ServerCallContext context)
        {
            try
            {
                var retour = await PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().ChargerPalettesProjet();
                // If the result carries no value, its error is forwarded and the palette fields
                // stay unset.
                if (!retour.TryGetRetour(out var value))
                    return new ChargerPalettesProjetResponse { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour) };

                // The value is a pair: Item1 feeds PalettesManager and Item2 feeds ThemeProjet.
                return new ChargerPalettesProjetResponse { PalettesProjet = new PalettesProjetProto { PalettesManager = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(value.Item1), ThemeProjet = MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToProto(value.Item2), } };
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new ChargerPalettesProjetResponse { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur(ex)) };
            }
        }

        public override async Task<RetourAvecErreurProto> VerifierObsolescenceElements(NomProjetProtoRequest request, ServerCallContext context)
        {
            // Takes the project name from the request, not from the session, and has no try/catch,
            // so any exception propagates to the gRPC layer instead of being logged here.
            await global::MyServer.Service.ControleurActionsQuotidiennes.VerifierObsolescenceElements(request.Nom);
            // Success is reported once the awaited check completes without throwing.
            return MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(RetourAvecErreur.OperationReussie);
        }

        public override async Task ConnecterConsolWeb(ConnecterConsolWebRequest request, IServerStreamWriter<CallBackResponsePersistanceMySystem> responseStream, ServerCallContext context)
        {
            var cleSession = global::GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context);
            // The stream is registered before anything else so callbacks for this session can be
            // pushed to the console right away.
            PersistanceSessionRegistry.AjouteCleSessionMirroir(cleSession, responseStream);
            var jeton = GetSessionService(cleSession).GetJeton();
            global::MyServer.Service.ServiceProjetsServeur.JournaliserActivite(MyIdentity.Server.MyEnum.EnumTypeActivite.CONNEXION_CONSOLEWEB, jeton, string.Empty);
            // Holds the call open until the client disconnects or the call is cancelled; the lines
            // below run only after that.
            await global::GalroVik.RPC.Server.Helper.MyGrpcHelper.AwaitCancellation(context.CancellationToken);
            global::MyServer.Service.ServiceProjetsServeur.JournaliserActivite(MyIdentity.Server.MyEnum.EnumTypeActivite.DECONNEXION_CONSOLEWEB, jeton, string.Empty);
            // Removing the mirror after cancellation stops callbacks from being written to a
            // stream that has closed.
            PersistanceSessionRegistry.SupprimeCleSessionMirroir(cleSession);
        }

        public override async Task<RetourListeLogDetailProto> GetDetailsFromLog(GetDetailsFromLogRequest request, ServerCallContext context)
        {
            try
            {
                // The proto log type is mapped to the persistence enum; the date, filter id and
                // programmation flag are passed through unchanged.
                var retour = await PersistanceSessionRegistry.GetCallBackHandler(GalroVik.RPC.Server.Helper.MyGrpcHelper.GetCleSession(context)).GetPersistanceMySystemOuLevee().GetDetailsFromLogAsync(ConverterMyPersistanceMySystemHelper.ToEnum(request.TypeLog), request.Date, request.IdFilter, request.IsProgrammation);
                return new RetourListeLogDetailProto { Retour = { retour.Retour.Select(l => new TelbeZa.RPC.LogDetailProto()) }, Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(retour) };
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourListeLogDetailProto { Erreur = MyIdentity.Service.Converters.ConverterIdentityHelper.ToProto(new RetourAvecErreur<List<LogDetail>>(ex)) };
            }
        }
    }
}
