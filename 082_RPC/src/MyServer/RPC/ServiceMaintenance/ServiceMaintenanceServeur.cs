/*
 * Handles the gRPC RegenerateIds maintenance call. It converts the request's Jeton with ToJeton,
 * passes it to ProjectServerState.RegenerateIds and wraps the converted result in the response's
 * Erreur field.
 */
using Grpc.Core;
using TelbeZa.RPC;
using System.Threading.Tasks;
using MyIdentity.Service.Converters;

namespace MyServer.RPC.ServiceMaintenance
{
    public class ServiceMaintenanceServeur : MaintenanceProjetService.MaintenanceProjetServiceBase
    {
        #region Contructeur
        public ServiceMaintenanceServeur()
        {
        }
        #endregion

        #region Methodes Override maintenance/management
        public override Task<RegenerateIdsResponse> RegenerateIds(RegenerateIdsRequest request, ServerCallContext context)
        {
            // There is no try/catch here, so an exception from ToJeton or RegenerateIds escapes
            // this handler instead of being returned in Erreur.
            return Task.FromResult(new RegenerateIdsResponse()
            {
                Erreur = ProjectServerState.RegenerateIds(request.Jeton.ToJeton()).ToProto()
            });
        }
        #endregion
    }
}
