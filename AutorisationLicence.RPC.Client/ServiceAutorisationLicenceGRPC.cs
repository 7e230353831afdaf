using Grpc.Net.Client;
using MyException.FW.Classe;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Interface;
using TelbeZa.RPC;

namespace AutorisationLicence.RPC.Client;

/// <summary>
/// Client of the server's AutorisationLicenceService: the server decides whether the licence lets the models be combined.
/// </summary>
public sealed class ServiceAutorisationLicenceGRPC : IServiceAutorisationLicence
{
    private readonly GrpcChannel _channel;
    private readonly AutorisationLicenceService.AutorisationLicenceServiceClient _client;

    public ServiceAutorisationLicenceGRPC(ConfigurationServeur configuration)
    {
        _channel = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration));
        _client = new AutorisationLicenceService.AutorisationLicenceServiceClient(_channel);
    }

    public RetourAvecErreur<bool> GetAutorisationCroisementModeleFromLicenceStarter(List<string> modelesId, string nomProjet)
    {
        var requete = new ListeModeleAVerifierProto { NomProjet = new NomProjetProto { Nom = nomProjet } };
        requete.ModelesId.AddRange(modelesId);
        var reponse = _client.GetAutorisationCroisementModeleFromLicenceStarter(requete);
        var erreur = reponse.RetourAvecErreur;
        if (erreur == null)
        {
            return new RetourAvecErreur<bool>(reponse.IsAutorise, true);
        }
        return new RetourAvecErreur<bool>(reponse.IsAutorise, erreur.IsOperationReussie, erreur.MessageErreur, erreur.DetailErreur, erreur.IsException, erreur.PileAppel);
    }

    public void Fermer()
    {
        _channel.Dispose();
    }
}
