/*
 * Wraps a gRPC client so that Excel-requeteur calls are made on a remote service rather than
 * locally. Each public method sends either a request message or `Empty` to the matching RPC and
 * turns the reply into a `RetourAvecErreur` result with a converter. On any exception the method
 * logs it through `Journal` and returns an error result, so callers see a failed result instead of
 * an exception. The constructor opens the channel and a session, and the finalizer closes that
 * session.
 */
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Converters.Requeteurs;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using MyTableur.FW.FW.Struct;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Helper;
using MyIdentity.Service.Converters;

namespace MyKernel.RPC.Client.Requeteurs;

public sealed class ServiceRequeteurExcelGRPC : IRequeteurExcelSimple
{
    /// <summary>
    /// This is the only field. No cursor or session data is kept here, so any state between calls,
    /// such as the read position, lives on the server side of this client.
    /// </summary>
    private readonly RequeteurExcelService.RequeteurExcelServiceClient _client;

    public ServiceRequeteurExcelGRPC(IReadOnlyConfigurationServeur configuration)
    {
        // The channel and its options are both built from the same configuration. The second
        // argument to `GenererChannelOptions` is passed as null.
        var goRpc = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration, null));
        _client = new RequeteurExcelService.RequeteurExcelServiceClient(goRpc);
        // The returned result is discarded. If the session fails to open, the error is only
        // logged, and the constructor still completes with a usable client object.
        InitialiserSession();
    }

    /// <summary>
    /// The finalizer runs on the garbage collector's thread at an unpredictable time. It calls the
    /// method that swallows every exception, because an exception escaping a finalizer would
    /// terminate the process.
    /// </summary>
    ~ServiceRequeteurExcelGRPC()
    {
        FermerSessionSecure();
    }

    /// <summary>
    /// On failure this returns `RetourAvecErreur(ex, true)`, the same shape of result that every
    /// public method in the class uses.
    /// </summary>
    private RetourAvecErreur InitialiserSession()
    {
        try
        {
            return _client.InitialiserSession(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// The reply is ignored and every exception is logged and dropped, which keeps this method
    /// usable from the finalizer.
    /// </summary>
    private void FermerSessionSecure()
    {
        try
        {
            _client.FermerSession(new Empty());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// This returns null on any failure, so a caller can tell a transport error apart from a real
    /// version string.
    /// </summary>
    public string? GetVersion()
    {
        try
        {
            return _client.GetVersion(new Empty()).Value;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return null;
        }
    }

    /// <summary>
    /// Each `GroupePersistantBinaire` is converted with `ToProto`, and the destination fields are
    /// appended to the repeated proto field through the collection initializer. If
    /// `champsDestination` is null, `Select` throws `ArgumentNullException` inside the try block,
    /// and that comes back as an error result rather than escaping.
    /// </summary>
    public RetourAvecErreur InitialiserRequete(GroupePersistantBinaire gpGestionnaireFichier, GroupePersistantBinaire gpModele,
        GroupePersistantBinaire gpIdentifiantConnexion, List<GroupePersistantBinaire> champsDestination)
    {
        try
        {
            var request = new InitialiserRequeteExcelRequest
            {
                GpGestionnaireFichier = gpGestionnaireFichier.ToProto(),
                GpModele = gpModele.ToProto(),
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto(),
                ChampsDestination = { champsDestination.Select(x => x.ToProto()) }
            };
            return _client.InitialiserRequeteExcel(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// This builds exactly the same request as `InitialiserRequete`. Only the RPC it calls differs.
    /// </summary>
    public RetourAvecErreur InitialiserRequetePourConfiguration(GroupePersistantBinaire gpGestionnaireFichier, GroupePersistantBinaire gpModele,
        GroupePersistantBinaire gpIdentifiantConnexion, List<GroupePersistantBinaire> champsDestination)
    {
        try
        {
            var request = new InitialiserRequeteExcelRequest
            {
                GpGestionnaireFichier = gpGestionnaireFichier.ToProto(),
                GpModele = gpModele.ToProto(),
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto(),
                ChampsDestination = { champsDestination.Select(x => x.ToProto()) }
            };
            return _client.InitialiserRequeteExcelPourConfiguration(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// The preloaded table comes back as rows, each row a list of untyped cell values, converted
    /// from the proto reply.
    /// </summary>
    public RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged()
    {
        try
        {
            return _client.GetTableauDonneePrecharged(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<List<List<object>>>(ex, true);
        }
    }

    /// <summary>
    /// This closes the connection through its own RPC. It is separate from the session that the
    /// finalizer closes.
    /// </summary>
    public RetourAvecErreur FermerConnexion()
    {
        try
        {
            return _client.FermerConnexion(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    public RetourAvecErreur<int> CountValeur()
    {
        try
        {
            return _client.CountValeur(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<int>(ex, true);
        }
    }

    /// <summary>
    /// This uses `ToRetourListeString` instead of the generic `ToRetour` converter that the other
    /// methods use.
    /// </summary>
    public RetourAvecErreur<List<string>> Colonnes()
    {
        try
        {
            return _client.Colonnes(new Empty()).ToRetourListeString();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<List<string>>(ex, true);
        }
    }

    /// <summary>
    /// The flag is forwarded unchanged, and the server decides what it filters.
    /// </summary>
    public RetourAvecErreur<List<Zone>> GetFeuillesEtZones(bool isUniquementZone)
    {
        try
        {
            var request = new GetFeuillesEtZonesRequest
            {
                IsUniquementZone = isUniquementZone
            };
            return _client.GetFeuillesEtZones(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<List<Zone>>(ex, true);
        }
    }

    /// <summary>
    /// The zone name is sent as given. An unknown name is reported through the returned result, not
    /// by an exception.
    /// </summary>
    public RetourAvecErreur<List<object>> RecupererValeursZone(string nomZone)
    {
        try
        {
            var request = new RecupererValeursZoneRequest
            {
                NomZone = nomZone
            };
            return _client.RecupererValeursZone(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<List<object>>(ex, true);
        }
    }

    /// <summary>
    /// The answer is carried by the result's error state, not by a boolean value.
    /// </summary>
    public RetourAvecErreur IsFeuilleExiste(string nomFeuille)
    {
        try
        {
            var request = new IsFeuilleExisteRequest
            {
                NomFeuille = nomFeuille
            };
            return _client.IsFeuilleExiste(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// The cell path and the first-row number are forwarded unchanged, with no checks on this side.
    /// </summary>
    public RetourAvecErreur<InfoGetDonneesExcel> GetDonnees(string cheminCellule, int noPremiereLigne)
    {
        try
        {
            var request = new GetDonneesRequest
            {
                CheminCellule = cheminCellule,
                NoPremiereLigne = noPremiereLigne
            };
            return _client.GetDonnees(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<InfoGetDonneesExcel>(ex, true);
        }
    }

    /// <summary>
    /// The table group is converted to proto, and the created source fields come back as one
    /// `GroupePersistantBinaire`.
    /// </summary>
    public RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable)
    {
        try
        {
            var request = new CreerChampsSourceRequest
            {
                GTable = gTable.ToProto(),
            };

            return _client.CreerChampsSource(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<GroupePersistantBinaire>(ex, true);
        }
    }

    public RetourAvecErreur<bool> IsFichierSourceIdentique()
    {
        try
        {
            return _client.IsFichierSourceIdentique(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<bool>(ex, true);
        }
    }

    /// <summary>
    /// The call is synchronous and wrapped in an already completed `Task`. The cast to
    /// `IRetourAvecErreur` is needed because `Task&lt;T&gt;` is invariant, so both branches must
    /// produce `Task&lt;IRetourAvecErreur&gt;`.
    /// </summary>
    public Task<IRetourAvecErreur> TesterConnexion()
    {
        try
        {
            return Task.FromResult((IRetourAvecErreur)_client.TesterConnexion(new Empty()).ToRetour());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return Task.FromResult((IRetourAvecErreur)new RetourAvecErreur(ex, true));
        }
    }

    /// <summary>
    /// `MoveNext`, `Reset` and `Current` follow the enumerator pattern, but each one sends only
    /// `Empty`, so the position they move through is tracked by the server.
    /// </summary>
    public RetourAvecErreur<bool> MoveNext()
    {
        try
        {
            return _client.MoveNext(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<bool>(ex, true);
        }
    }

    public RetourAvecErreur Reset()
    {
        try
        {
            return _client.Reset(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Each call returns a page of records, and each record carries its own list of errors inside
    /// the outer result.
    /// </summary>
    public RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> Current()
    {
        try
        {
            return _client.Current(new Empty()).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>>(ex, true);
        }
    }
}
