using MyIdentity.RPC.Client;
using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyIdentity.SignR.Client;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.CQRS.CI.Interface;
using MyKernel.BI.Report.Classe;
using MyKernel.BI.Report.Service.Persistance.CallBack;
using MyKernel.BI.Report.Service.Persistance.Interface;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Unitofwork.Abstractions;
using MyKernel.CQS.CI.Interface;
using MyKernel.RPC.Client.Converters;
using MyKernel.Service.Report.Persistance.TypeForRuntime.Classe;
using TelbeZa.RPC;
using MyTableur.BI;
using MyTableur.BI.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyKernel.RPC.Client
{
    public sealed partial class ServicePersistanceMySystemGRPC
        : IPersistanceMySystemSimple, IAuthentificationConnection
    {
#if DOUBLON
        public async Task<RetourAvecErreur<IReadOnlyList<string>>> GetDashboardsModifiedAsyncAsync(IEnumerable<(string IdDashboard, IdVersion IdVersion)> pListIdDashboardAndVersion)
        {
            // ToDictionary throws ArgumentException if the same dashboard id appears twice, before
            // any call is sent; an empty sequence sends an empty map.
            GetDashboardsModifiedResponse lResult = await this.persistanceClient.GetDashboardsModifiedAsyncAsync(new GetDashboardsModifiedRequest() { ListIdVersion = { pListIdDashboardAndVersion.ToDictionary(e => e.IdDashboard, e => e.IdVersion.ToProto()) } });

            // The error is returned alongside the identifiers instead of being thrown, so callers
            // must check both.
            return new RetourAvecErreur<IReadOnlyList<string>>(lResult.Identifiants, lResult.Erreur.ToRetour());
        }
#endif

#if DOUBLON
        public async Task<RetourAvecErreur> DeverrouillerDashboardAsync(string pIdDashboard, Jeton pJeton)
        {
            RetourAvecErreurProto lRetourProto = await persistanceClient.DeverrouillerDashboardAsync(new DeverrouillerDashboardRequest() { IdDashboard = pIdDashboard, Jeton = pJeton.ToProto() });
            return lRetourProto.ToRetour();
        }
#endif

#if DOUBLON
        public async Task<RetourAvecErreur> VerrouillerItemAsync(string pIdItem, Jeton pJeton)
        {
            RetourAvecErreurProto lRetourProto = await persistanceClient.VerrouillerItemAsync(new VerrouillerItemRequest() { IdItem = pIdItem, Jeton = pJeton.ToProto() });
            return lRetourProto.ToRetour();
        }
#endif

#if DOUBLON
        public async Task<RetourAvecErreur<List<LogHistoriqueLancement>>> GethistoriqueLancementProgrammationFromLogAsync(string pIdFilter)
        {
            RetourListeLogHistoriqueLancementProto lResult = await persistanceClient.GethistoriqueLancementProgrammationFromLogAsync(new GethistoriqueLancementProgrammationFromLogRequest() { IdFilter = pIdFilter });

            // Every log entry is converted to its server type; an empty reply gives an empty list,
            // not null.
            return new RetourAvecErreur<List<LogHistoriqueLancement>>(lResult.Retour.Select(e => e.ToServeur()).ToList(), lResult.Erreur.ToRetour());
        }
#endif

        /// <summary>
        /// Explicit interface implementation: reachable only through an IPersistanceMySystemSimple
        /// reference, not the class itself.
        /// </summary>
        async Task<RetourAvecErreur> IPersistanceMySystemSimple.DeverrouillerDiffusionAsync(string pIdDiffusion, Jeton pJeton)
        {
            RetourAvecErreurProto lRetourProto = await persistanceClient.DeverrouillerDiffusionAsync(new DeverrouillerDiffusionRequest() { IdDiffusion = pIdDiffusion, Jeton = pJeton.ToProto() });
            return lRetourProto.ToRetour();
        }

        async Task<RetourAvecErreur> IPersistanceMySystemSimple.ViderCacheProjetAsync()
        {
            // The request carries no data, so the project whose cache is cleared is chosen on the
            // service side.
            RetourAvecErreurProto lRetourProto = await persistanceClient.ViderCacheProjetAsync(new Empty());
            return lRetourProto.ToRetour();
        }

#if DOUBLON
        async Task<RetourAvecErreur> IPersistanceMySystemSimple.LogUndoRedoAsync(string pLibelle, Jeton pJeton)
        {
            RetourAvecErreurProto lRetourProto = await persistanceClient.LogUndoRedoAsync(new LogUndoRedoRequest() { Libelle = pLibelle, Jeton = pJeton.ToProto() });
            return lRetourProto.ToRetour();
        }
#endif

#if DOUBLON
        /// <summary>
        /// async void: exceptions thrown by the stream or a subscriber are not returned to any
        /// caller and cannot be awaited. The loop ends only when the server closes the stream or
        /// the call fails.
        /// </summary>
        private async void AbonnementAuCallBack()
        {
            try
            {
            await foreach (CallBackResponsePersistanceMySystem lResponseItem in persistanceClient.AbonnementAuxCallBackAsync(new SubscribeRequest()))
            {
                // Each event is converted and published to local subscribers in the order it
                // arrives; the next item is read only after publishing returns.
                ICallBackPersistanceMySystemPublisher.GetInstance()._PublierEvenementCallBack(lResponseItem.ToServeur());
            }
            }
            catch (Exception ex)
            {
                // The subscription ends when the stream or a subscriber fails; the cause is logged.
                GalroVik.FW.Helper.Journal.EcrireException(ex);
            }
        }
#endif
    }
}
