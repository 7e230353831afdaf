/*
 * Adapts the generated gRPC maintenance client to IMaintenanceProjetSimple: each method converts
 * the Jeton to its proto form, sends a RegenerateIds request over the channel given at
 * construction, and maps the reply's oneof result back to a RetourAvecErreur<bool>.
 */
using System;
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Net.Client;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Maintenance;
using MyKernel.RPC;
using MyKernel.RPC.Client;
using TelbeZa.RPC;
using static TelbeZa.RPC.MaintenanceProjetService;
using MyIdentity.Service.Converters;

namespace MyAdministrator.RPC.Client;

internal sealed class ServiceClient : IMaintenanceProjetSimple
{
    private readonly MaintenanceProjetServiceClient _client;

    public ServiceClient(GrpcChannel channel)
    {
        _client = new MaintenanceProjetServiceClient(channel);
    }
    
    public RetourAvecErreur<bool> RegenerateIds(Jeton jeton)
    {
        var reply = _client.RegenerateIds(new() 
        { 
            Jeton            = jeton.ToProto() 
        });

        // An unset oneof (None) is treated as an internal failure, Erreur becomes an error result
        // through ToRetour, and IsEnCours becomes a success value through an implicit conversion
        // from bool.
        return reply.RetourCase switch
        {
            RegenerateIdsResponse.RetourOneofCase.None => throw new InterneException(null),
            RegenerateIdsResponse.RetourOneofCase.Erreur => reply.Erreur.ToRetour<bool>(),
            RegenerateIdsResponse.RetourOneofCase.IsEnCours => reply.IsEnCours,
            _ => throw new ArgumentOutOfRangeException(),
        };
    }

    public async Task<RetourAvecErreur<bool>> RegenerateIdsAsync(Jeton jeton)
    {
        var reply = await _client.RegenerateIdsAsync(new()
        {
            Jeton            = jeton.ToProto()
        });

        // This uses the same mapping as the synchronous version, so keep both switches in step; a
        // new oneof case that neither switch handles throws ArgumentOutOfRangeException.
        return reply.RetourCase switch
        {
            RegenerateIdsResponse.RetourOneofCase.None => throw new InterneException(null),
            RegenerateIdsResponse.RetourOneofCase.Erreur => reply.Erreur.ToRetour<bool>(),
            RegenerateIdsResponse.RetourOneofCase.IsEnCours => reply.IsEnCours,
            _ => throw new ArgumentOutOfRangeException(),
        };
    }
}
