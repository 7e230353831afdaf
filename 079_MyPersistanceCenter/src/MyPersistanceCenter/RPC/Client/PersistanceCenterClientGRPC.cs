using System;
using System.Collections.Generic;
using System.Linq;

using Grpc.Core;
using Grpc.Net.Client;

using MyException.FW.Classe;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.RPC.Client.Converters;
using MyPersistanceCenter.Interface;
using MyPersistanceCenter.Interface.Classes.DTO;
using MyPersistanceCenter.RPC.Client.Converters;
using TelbeZa.RPC;

namespace MyPersistanceCenter.RPC.Client;

/// <summary>
/// Client of the Center store of one project: every call names that project in the "nomprojet" header that the server reads.
/// </summary>
public sealed class PersistanceCenterClientGRPC : IPersistanceCenter
{
    private readonly PersistanceCenterService.PersistanceCenterServiceClient _grpcClient;

    private readonly Metadata _entetes;

    public PersistanceCenterClientGRPC(ConfigurationServeur configuration, string nomProjet)
    {
        GrpcChannel channel = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration));
        _grpcClient = new PersistanceCenterService.PersistanceCenterServiceClient(channel);
        _entetes = new Metadata { { "nomprojet", nomProjet } };
    }

    /// <summary>
    /// PersistanceCenterService has no call for the state of the base: the server checks its own store.
    /// </summary>
    public RetourAvecErreur VerifierEtatBase() => throw new NotSupportedException(nameof(VerifierEtatBase));

    public RetourAvecErreur SupprimerVersionCenter(string distributionId, bool isExecution, string version, Guid? executionGuid)
        => _grpcClient.SupprimerVersionCenter(new SupprimerVersionCenterRequest { DistributionId = distributionId, IsExecution = isExecution, Version = version, ExecutionGuid = executionGuid?.ToString() ?? string.Empty }, _entetes).ToRetour();

    public RetourAvecErreur EnregistrerDiffusionCenter(DistributionDTO distribution)
        => _grpcClient.EnregistrerDiffusionCenter(distribution.ToProto(), _entetes).ToRetour();

    public RetourAvecErreur<DistributionDTO> GetDiffusionCenterById(string distributionId)
        => _grpcClient.GetDistributionByIdentifiant(new IdDistributionProto { Id = distributionId }, _entetes).DistributionResponseToRetour();

    public RetourAvecErreur<List<VersionsHistoryCenterDTO>> GetHistoriqueVersionsCenter(string distributionId)
        => _grpcClient.GetHistoriqueVersionsCenter(new IdDistributionProto { Id = distributionId }, _entetes).VersionsHistoryResponseToRetour();

    public RetourAvecErreur<List<DistributionExecutionDTO>> GetDistributionsByUserLogin(string login, string idUserLicence)
        => _grpcClient.GetDistributionsByUserLogin(new UserCenterProto { Login = login, IdUserLicence = int.Parse(idUserLicence) }, _entetes).DistributionExecutionsResponseToRetour();

    public RetourAvecErreur<DistributionFileDTO> GetFichierATelecharger(string distributionId, string login, int executionId)
        => _grpcClient.GetFichierATelecharger(new GetFichierATelechargerRequest { DistributionId = distributionId, Login = login, IdExecution = executionId }, _entetes).DistributionFileResponseToRetour();

    public RetourAvecErreur SupprimerDiffusionCenter(string distributionId)
        => _grpcClient.SupprimerDiffusionCenter(new IdDistributionProto { Id = distributionId }, _entetes).ToRetour();

    public RetourAvecErreur PasserDiffusionAsRead(string distributionId, string login)
        => _grpcClient.PasserDiffusionAsRead(new PasserDiffusionAsReadRequest { DistributionId = distributionId, Login = login }, _entetes).ToRetour();

    public RetourAvecErreur<string> GetCheminDistributionCenterBe()
        => _grpcClient.GetCheminDistributionCenterBe(new Empty(), _entetes).ToRetour();

    public IEnumerable<string> GetFavoris(string login, string licenceId)
        => _grpcClient.GetFavoris(new GetFavoritesRequest { UtilisateurCenter = UtilisateurCenter(login, licenceId) }, _entetes).ElementsIds.ToList();

    public void AjouterFavori(string elementId, string login, string licenceId)
        => _grpcClient.AjouterFavori(new FavoritProto { ElementId = elementId, UtilisateurCenter = UtilisateurCenter(login, licenceId) }, _entetes);

    public void SupprimerFavori(string elementId, string login, string licenceId)
        => _grpcClient.SupprimerFavori(new FavoritProto { ElementId = elementId, UtilisateurCenter = UtilisateurCenter(login, licenceId) }, _entetes);

    private static UtilisateurCenterProto UtilisateurCenter(string login, string licenceId)
        => new() { Login = login, IdUserLicence = int.Parse(licenceId) };
}
