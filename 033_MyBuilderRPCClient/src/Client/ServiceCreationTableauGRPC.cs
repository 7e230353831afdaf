/*
 * Implements the spreadsheet-creation service as a gRPC client. The constructor opens one channel
 * from the server configuration and wraps it in a generated client that every call shares. Each
 * operation converts its domain arguments into a proto request through extension converters,
 * awaits the server, and converts the reply back. Most failures are logged through Journal and
 * returned as null or as an error-carrying result instead of being thrown. StartListening keeps a
 * server stream open and passes each message to the caller's callback interface until Fermer
 * cancels the shared token source, which the finalizer also does.
 */
using Grpc.Core;
using Grpc.Net.Client;
using MyBuilder.Engine.Service;
using MyBuilder.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.RPC.Client.Helper;
using MyIdentity.RPC.Client.Service;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Kernel;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RPC.Client.Converters;
using MyKernel.RPC.Client.Service;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC.Converters;
using TelbeZa.Service;
using MyTableur.FW.FW.MyEnum;
using Empty = TelbeZa.RPC.Empty;

namespace MyBuilder.RPC.Client.Client;

public sealed class ServiceCreationTableauGRPC : ICreationTableauSimple
{
    /// <summary>
    /// Created once in the constructor and used for every unary call and for the subscription
    /// stream.
    /// </summary>
    private readonly global::TelbeZa.RPC.CreationTableauService.CreationTableauServiceClient _client;
    /// <summary>
    /// Holds the current server-streaming subscription; each StartListening call replaces it.
    /// </summary>
    private AsyncServerStreamingCall<global::TelbeZa.RPC.ServiceCreationTableauCallBackProto>? _abonnement;
    /// <summary>
    /// Shared between StartListening, which creates it, and Fermer, which cancels it to end the
    /// stream read.
    /// </summary>
    private CancellationTokenSource? _annulation;

    public ServiceCreationTableauGRPC(ConfigurationServeur configuration)
    {
        // The channel options come from the same configuration, so the address and channel
        // settings follow one source.
        GrpcChannel grpcChannel = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration));
        _client = new global::TelbeZa.RPC.CreationTableauService.CreationTableauServiceClient(grpcChannel);
    }

    /// <summary>
    /// Runs Fermer at collection so an open subscription is cancelled; Fermer catches its own
    /// exceptions, so none leave the finalizer.
    /// </summary>
    ~ServiceCreationTableauGRPC()
    {
        Fermer();
    }

    /// <summary>
    /// Declared async void, so callers cannot await it or see its exceptions. Every error is caught
    /// and logged here, and the method returns when the stream ends, is cancelled or fails.
    /// </summary>
    internal async void StartListening(IServiceCreationTableauCallBack serviceAppelant)
    {
        try
        {
            // A new source is made on each call, and the previous one is not cancelled here. After
            // this, Fermer cancels only the latest subscription.
            _annulation = new CancellationTokenSource();
            // The request is empty, with no headers and no deadline, so the subscription stays
            // open until it is cancelled or the server closes it.
            _abonnement = _client.Abonner(new Empty(), null, null, _annulation.Token);

            // Messages arrive in server order. Each one is handled synchronously before the next
            // is read, so a slow callback delays the rest.
            await foreach (global::TelbeZa.RPC.ServiceCreationTableauCallBackProto serviceCallback in _abonnement.ResponseStream.ReadAllAsync(_annulation.Token))
            {
                TraiterCallBack(serviceAppelant, serviceCallback);
            }
        }
        catch (RpcException ex2)
        {
            // Cancelled is the normal result of Fermer, and Unavailable occurs when the server is
            // down or closes. Both end listening silently; any other status code is logged.
            if ((ex2.StatusCode != StatusCode.Cancelled) && (ex2.StatusCode != StatusCode.Unavailable))
            {
                Journal.EcrireException(ex2);
            }
        }
        catch (Exception ex3)
        {
            // This also catches the ArgumentOutOfRangeException from TraiterCallBack. An
            // unrecognised message therefore stops the whole subscription after it is logged.
            Journal.EcrireException(ex3);
        }
    }

    private static void TraiterCallBack(IServiceCreationTableauCallBack serviceAppelant, global::TelbeZa.RPC.ServiceCreationTableauCallBackProto callbackProto)
    {
        // The proto uses a oneof, so exactly one payload case is set. That case chooses which
        // callback receives the converted value.
        switch (callbackProto.CallbackCase)
        {
            case global::TelbeZa.RPC.ServiceCreationTableauCallBackProto.CallbackOneofCase.CreerTableau:
                serviceAppelant.CallBack_CreerTableau(callbackProto.CreerTableau.ToProgressionExecution());
                break;
            case global::TelbeZa.RPC.ServiceCreationTableauCallBackProto.CallbackOneofCase.AnnulationCreation:
                serviceAppelant.CallBack_AnnulationCreation(callbackProto.AnnulationCreation.ToJeton());
                break;
            default:
                // Reached for an unset oneof or a case not handled here. The exception goes up to
                // StartListening's catch.
                throw new ArgumentOutOfRangeException();
        }
    }

    #region ServiceIdentity
    /// <summary>
    /// This call has no try block, unlike the other operations, so an RpcException reaches the
    /// caller.
    /// </summary>
    public void Initialiser(Jeton jeton, Audit audit)
    {
        _client.Initialiser(new global::TelbeZa.RPC.InitialiserCreationTableauRequest
        {
            Jeton = jeton.ToProto(),
            Audit = audit.ToProto()
        });
    }

    /// <summary>
    /// Returns null rather than throwing when the server cannot be reached, so a null result means
    /// failure.
    /// </summary>
    public string? GetVersion()
    {
        try
        {
            return _client.GetVersion(new Empty()).InfoVersion;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return null;
        }
    }

    /// <summary>
    /// Echo call that returns the server's reply message, or null after logging any failure.
    /// </summary>
    public string? Hello(string message)
    {
        try
        {
            return _client.Hello(new global::TelbeZa.RPC.StringMessage { Message = message }).Message;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return null;
        }
    }

    /// <summary>
    /// Async form of Hello with the same null-on-failure rule.
    /// </summary>
    public async Task<string?> HelloAsync(string message)
    {
        try
        {
            return (await _client.HelloAsync(new global::TelbeZa.RPC.StringMessage { Message = message })).Message;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return null;
        }
    }

    public async Task<RetourAvecErreur> AjouterUtilisateurAsync(GroupePersistantBinaire gUtilisateur, List<GroupePersistantBinaire> gGroupes)
    {
        try
        {
            global::TelbeZa.RPC.AjouterUtilisateurRequest ajouterUtilisateurRequest = new() { GUtilisateur = gUtilisateur.ToProto() };
            // Each group is converted separately, so an empty list sends an empty repeated field.
            // A null list throws and is returned as an error result.
            ajouterUtilisateurRequest.GGroupes.AddRange(gGroupes.Select(gGroupe => gGroupe.ToProto()));

            return (await _client.AjouterUtilisateurAsync(ajouterUtilisateurRequest)).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            // The exception is wrapped in the result, so callers check the result instead of
            // catching.
            return new RetourAvecErreur(ex);
        }
    }

    public async Task<RetourAvecErreur> AjouterConnexionAsync(GroupePersistantBinaire gConnexion)
    {
        try
        {
            // Connections travel in the generic single-group request; the server method called
            // below decides what the group means.
            global::TelbeZa.RPC.GroupePersistantBinaireRequest ajouterConnexionRequest = new() { Groupe = gConnexion.ToProto() };

            return (await _client.AjouterConnexionAsync(ajouterConnexionRequest)).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public async Task<RetourAvecErreur> AjouterConnexionWebServiceAsync(GroupePersistantBinaire gConnexionWebService)
    {
        try
        {
            global::TelbeZa.RPC.GroupePersistantBinaireRequest ajouterConnexionRequest = new() { Groupe = gConnexionWebService.ToProto() };

            return (await _client.AjouterConnexionWebServiceAsync(ajouterConnexionRequest)).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public async Task<RetourAvecErreur> AjouterModeleAsync(string idConnexion, GroupePersistantBinaire gModele)
    {
        try
        {
            // The connection id goes as a plain string next to the model group, so the server
            // links the model to that connection.
            global::TelbeZa.RPC.AjouterModeleCreationTableauRequest ajouterModeleRequest = new()
            {
                IdConnexion = idConnexion,
                GModele = gModele.ToProto()
            };

            return (await _client.AjouterModeleAsync(ajouterModeleRequest)).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    public async Task<RetourAvecErreur> AjouterIdentifiantConnexionAsync(GroupePersistantBinaire gIdentifiantConnexion)
    {
        try
        {
            global::TelbeZa.RPC.GroupePersistantBinaireRequest ajouterModeleRequest = new() { Groupe = gIdentifiantConnexion.ToProto() };

            return (await _client.AjouterIdentifiantConnexionAsync(ajouterModeleRequest)).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }
    #endregion

    /// <summary>
    /// Returns the server's created table together with its list of errors and warnings, or an
    /// error result built from the exception.
    /// </summary>
    public async Task<RetourAvecListErreurEtWarnings<RetourTableauTableur>> CreerTableauAsync(EnumTableur tableur, GroupePersistantBinaire gReport, bool isViderReport,
                                                                                                            DateTime? dateHorodate, RecuperateurValeurs recuperateur, AuditParametres parametresComplementairesAudit)
    {
        try
        {
            // Building this request depends on the spreadsheet kind, so an extension on
            // EnumTableur assembles it instead of an inline initializer.
            global::TelbeZa.RPC.CreerTableauResquest creerTableauRequest = tableur.CreerTableauRequest(gReport, isViderReport, dateHorodate, recuperateur, parametresComplementairesAudit);

            return (await _client.CreerTableauAsync(creerTableauRequest)).ToCreerTableauResult();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecListErreurEtWarnings<RetourTableauTableur>(ex);
        }
    }

    public async Task<RetourAvecErreur<List<Enregistrement>>> CreerSousTableauAsync(GroupePersistantBinaire gReport, bool isViderReport, RecuperateurValeurs recuperateur, 
                                                                                                    bool isZoneVideDonneAll, AuditParametres parametresComplementairesAudit)
    {
        try
        {
            // Unlike CreerTableauAsync, this request has no spreadsheet kind or timestamp and
            // builds its fields directly here.
            global::TelbeZa.RPC.CreerSousTableauRequest creerSousTableauRequest = new()
            {
                GReport = gReport.ToProto(), 
                IsViderReport = isViderReport,
                Recuperateur = recuperateur.ToProto(),
                IsZoneVideDonneAll = isZoneVideDonneAll,
                ParametresAudit = parametresComplementairesAudit.ToProto()
            };

            return (await _client.CreerSousTableauAsync(creerSousTableauRequest)).ToRetourListeEnregistrement();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<List<Enregistrement>>(ex);
        }
    }

    public async Task<RetourAvecListErreurEtWarnings<IEnumerable<object?[]>>> CreerEnregistrementZoomAsync(EnumTableur tableur, GroupePersistantBinaire gReport, 
                                                                DateTime? dateHorodate, RecuperateurValeurs recuperateur, List<Tuple<int, int>> coordonneeSelection, 
                                                                List<string> ruptures, AuditParametres parametresComplementairesAudit)
    {
        try
        {
            // The selected cell coordinates and break names go with the report to the server,
            // which builds the zoom rows.
            global::TelbeZa.RPC.CreerEnregistrementZoomRequest creerEnregistrementZoom = tableur.CreerEnregistrementZoomRequest(gReport, dateHorodate, recuperateur, coordonneeSelection, ruptures, parametresComplementairesAudit);

            return (await _client.CreerEnregistrementZoomAsync(creerEnregistrementZoom)).ToCreerEnregistrementZoomResult();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecListErreurEtWarnings<IEnumerable<object?[]>>(ex);
        }
    }

    #region IRessourceCreationTableauSimple
    public void AnnulerCreerTableau(EnumEtatExecution etatExecution, Jeton jetonAnnulation)
    {
        try
        {
            // The request carries only the execution state.
            global::TelbeZa.RPC.AnnulerCreerTableauRequest annulerCreerTableauRequest = new() { EtatExecution = etatExecution.ToProto() };

            // This is a blocking unary call. A failure is logged and not reported back, because
            // the method returns void.
            _client.AnnulerCreerTableau(annulerCreerTableauRequest);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    public RetourAvecErreur Fermer()
    {
        try
        {
            // If StartListening has never run, _annulation is null and this line throws. The catch
            // below logs that exception and returns it as an error result.
            _annulation!.Cancel();
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }
    #endregion
}
