/*
 * Forwards each SQL requester operation to a remote gRPC service through a single client built
 * from the server configuration. Each method turns its arguments into a protobuf request, makes a
 * blocking call and converts the reply back with ToRetour or ToRetourListeString. The cursor
 * operations (MoveNext, Current, Reset, CountValeur, Colonnes, FermerConnexion) send an empty
 * message. Any query they work on must therefore come from an earlier call such as
 * InitialiserRequete. Failures are logged with Journal.EcrireException and returned as a
 * RetourAvecErreur built from the exception rather than thrown.
 */
using Grpc.Net.Client;
using MyDatabase.Interface;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using static TelbeZa.RPC.RequeteurSqlService;

internal sealed partial class RemoteSqlRequeteur : IRequeteurSQLSimple, IEnumerableSimple
{
    #region Champs

    /// <summary>
    /// Created once in the constructor and shared by every call on this instance, so all requests
    /// of one instance go over the same channel.
    /// </summary>
    private readonly RequeteurSqlServiceClient _grpcClient;

    #endregion

    #region Constructeurs

    /// <summary>
    /// Errors while building the channel or client are not caught here and reach the caller, unlike
    /// the operations below. _ouvrirGrpc is called only after _grpcClient has been assigned.
    /// </summary>
    internal RemoteSqlRequeteur(IReadOnlyConfigurationServeur configurationServeur)
    {
        var canal = FabriqueGrpcChannel.Fabriquer(configurationServeur, MyGrpcClientHelper.GenererChannelOptions(configurationServeur));
        _grpcClient = new RequeteurSqlServiceClient(canal);
        _ouvrirGrpc();
    }

    #endregion

    #region Destructeur

    /// <summary>
    /// Runs on the finalizer thread at a time chosen by the garbage collector. No shown method
    /// calls _fermerGrpc otherwise.
    /// </summary>
    ~RemoteSqlRequeteur() => _fermerGrpc();

    #endregion

    #region Implémentation de IRequeteurSQLSimple

    public string GetVersion()
    {
        try
        { return _grpcClient.GetVersion(new Empty()).Value; }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            // Despite the non-nullable return type, callers get null on any failure and must check
            // for it.
            return null!;
        }
    }

    public RetourAvecErreur InitialiserRequete(string reqSql, GroupePersistantBinaire groupeBDD, ParametresConnexion paramsConnexion, List<int> champsNull, bool isArreterSiErreur)
    {
        try
        {
            // The collection initializer adds champsNull into the repeated protobuf field. A null
            // list makes that add throw, and the catch below turns it into an error result.
            var request = new InitialiserRequeteSQLRequest { ReqSQL = reqSql, GpBaseDeDonnee = groupeBDD.ToProto(), ParametresConnexion = paramsConnexion.ToProto(), ChampsNull = { champsNull }, IsArreterSiErreur = isArreterSiErreur };
            return _grpcClient.InitialiserRequeteSQL(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    public RetourAvecErreur FermerConnexion()
    {
        try
        { return _grpcClient.FermerConnexion(new Empty()).ToRetour(); }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    public RetourAvecErreur<int> CountValeur()
    {
        try
        { return _grpcClient.CountValeur(new Empty()).ToRetour(); }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    public RetourAvecErreur<List<string>> Colonnes()
    {
        try
        { return _grpcClient.Colonnes(new Empty()).ToRetourListeString(); }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    public RetourAvecErreur<bool> MoveNext()
    {
        try
        { return _grpcClient.MoveNext(new Empty()).ToRetour(); }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    public RetourAvecErreur Reset()
    {
        try
        { return _grpcClient.Reset(new Empty()).ToRetour(); }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    /// <summary>
    /// The reply carries a page of records, each with its own error list, in addition to the outer
    /// error.
    /// </summary>
    public RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> Current()
    {
        try
        { return _grpcClient.Current(new Empty()).ToRetour(); }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    public RetourAvecErreur<List<MetaTable>> GetMetaTables(GroupePersistantBinaire groupeBDD, ParametresConnexion paramsConnexion, bool withTablesClassique, bool withTablesSystem)
    {
        try
        {
            var request = new GetMetaTablesRequest { GpBaseDeDonnee = groupeBDD.ToProto(), ParametresConnexion = paramsConnexion.ToProto(), WithTablesClassique = withTablesClassique, WithTablesSystem = withTablesSystem };
            return _grpcClient.GetMetaTables(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    public RetourAvecErreur<List<MetaChamp>> GetMetaChamps(string nomTableOuRequete, bool isRecupererIndex, bool isRecupererDescription, GroupePersistantBinaire groupeBDD, ParametresConnexion paramsConnexion)
    {
        try
        {
            var request = new GetMetaChampsRequest { NomTableOuRequete = nomTableOuRequete, IsRecupererIndex = isRecupererIndex, IsRecupererDescription = isRecupererDescription, GpBaseDeDonnee = groupeBDD.ToProto(), ParametresConnexion = paramsConnexion.ToProto() };
            return _grpcClient.GetMetaChamps(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    public RetourAvecErreur<Dictionary<Tuple<string, string>, string>> GetDescriptions(List<string> nomTables, GroupePersistantBinaire groupeBDD, ParametresConnexion paramsConnexion)
    {
        try
        {
            // As with ChampsNull, nomTables is copied into the repeated field, so a null list ends
            // in the catch block.
            var request = new GetDescriptionsRequest { NomTables = { nomTables }, GpBaseDeDonnee = groupeBDD.ToProto(), ParametresConnexion = paramsConnexion.ToProto() };
            return _grpcClient.GetDescriptions(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new(ex);
        }
    }

    public void SupprimerTableDW(string nomTable, GroupePersistantBinaire groupeBDD, ParametresConnexion paramsConnexion)
    {
        try
        {
            var request = new SupprimerTableDWRequest { NomTable = nomTable, GpBaseDeDonnee = groupeBDD.ToProto(), ParametresConnexion = paramsConnexion.ToProto() };
            // The service reply is discarded and exceptions are only logged, so the caller cannot
            // tell whether the drop succeeded.
            _grpcClient.SupprimerTableDW(request);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    public Task<RetourAvecErreur> TesterConnexion(ParametresConnexion paramsConnexion, GroupePersistantBinaire groupeBDD)
    {
        try
        {
            var request = new TesterConnexionRequest { ParametresConnexion = paramsConnexion.ToProto(), GpBaseDeDonnee = groupeBDD.ToProto() };
            // The gRPC call is synchronous, so the caller's thread blocks for the whole round
            // trip. The returned Task is always already completed.
            return Task.FromResult(_grpcClient.TesterConnexion(request).ToRetour());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return Task.FromResult(new RetourAvecErreur(ex));
        }
    }

    #endregion
}
