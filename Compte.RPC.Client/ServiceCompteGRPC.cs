using Grpc.Net.Client;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.Service.Converters;
using MyKernel.BI.Service.Compte;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;

namespace Compte.RPC.Client;

/// <summary>
/// Client of the server's account service (CompteService); disposing it closes its channel.
/// </summary>
internal sealed class ServiceCompteGRPC(GrpcChannel channel) : ICompteSimple
{
    private readonly CompteService.CompteServiceClient _client = new(channel);

    public RetourAvecErreur<List<InfoCompteDTO>> GetComptes()
    {
        var reponse = _client.GetComptes(new Empty());
        if (reponse.Erreur != null)
        {
            return reponse.Erreur.ToRetour<List<InfoCompteDTO>>();
        }
        return reponse.Liste.InfoComptes.Select(c => c.ToObject()).ToList();
    }

    public void Dispose()
    {
        channel.Dispose();
    }
}
