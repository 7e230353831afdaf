/*
 * Implements the server side of a gRPC distribution service. Initialiser can record a main server
 * in the shared static ControleurServeurSecondaire.ServeurPrincipal. TesterConnexionRetour reaches
 * back to the server described in the request and relays that server's Initialiser result.
 * GetDisponibilite reports this machine's CPU and memory availability. Each handler logs an
 * exception and returns it inside the reply instead of throwing, and returns an already completed
 * task.
 */
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service;
using MyKernel.RPC.Client;
using MyKernel.RPC.Client.Converters;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.RPC;
using MyIdentity.Service.Converters;
using MyServer.Service.Classe;

namespace MyServer.RPC.ServiceRepartition
{
    public sealed class ServiceRepartitionServeur : RepartitionService.RepartitionServiceBase
    {
        public ServiceRepartitionServeur()
        {
        }

        /// <summary>
        /// The shared main-server setting is replaced only when the received description names a
        /// server; an empty name leaves the earlier value in place, so such a call just reports
        /// success.
        /// </summary>
        public override Task<RetourAvecErreurProto> Initialiser(GroupePersistantBinaireProto serveurPrincipal, Grpc.Core.ServerCallContext context)
        {
            try
            {
                var serveur = new ServeurSecondaire();
                serveur.Charger(serveurPrincipal!.ToGroupePersistantBinaire());
                if (!string.IsNullOrEmpty(serveur.Serveur))
                    ControleurServeurSecondaire.ServeurPrincipal = new ConfigurationServeur(serveur.Serveur);
                return Task.FromResult(RetourAvecErreur.OperationReussie.ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The error travels back as a failed RetourAvecErreurProto rather than as a gRPC
                // fault.
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<RetourAvecErreurProto> TesterConnexionRetour(GroupePersistantBinaireProto serveurPrincipal, Grpc.Core.ServerCallContext context)
        {
            try
            {
                var serveur = new ServeurSecondaire();
                serveur.Charger(serveurPrincipal!.ToGroupePersistantBinaire());
                // The client targets the server described in the request, and that server's
                // answer, converted back to a proto, becomes this call's result.
                var client = new ServiceRepartitionClient(serveur);
                // The call back names no main server: the main server keeps its own.
                return Task.FromResult(client.Initialiser(new ServeurSecondaire()).ToRetourAvecErreur().ToProto());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return Task.FromResult(new RetourAvecErreur(ex).ToProto());
            }
        }

        public override Task<GetDisponibiliteResponse> GetDisponibilite(Empty request, Grpc.Core.ServerCallContext context)
        {
            try
            {
                // The figures are measured once, at the moment of the call.
                var disponibilite = new Disponibilite(PerformanceHelper.GetCPUDisponible(), PerformanceHelper.GetMemoireDisponible());                
                return Task.FromResult(new GetDisponibiliteResponse()
                {
                    Valeur = disponibilite.ToProto()
                });                
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // On failure the reply sets Erreur instead of Valeur.
                var retour = new RetourAvecErreur<Disponibilite>(ex);
                return Task.FromResult(new GetDisponibiliteResponse()
                {
                    Erreur = retour.ToProto()
                });
            }
        }
    }
}
