/*
 * Client-side adapter that sends expedition commands to a remote gRPC service and turns the
 * replies back into the program's result types. The constructor builds a channel from the server
 * configuration. Most methods build one request, make one call, and convert either the error
 * branch or the value branch of the reply. Failures are logged with Journal and returned as error
 * results, except in InitialiserExpedition, whose exceptions reach the caller. AbonnerEcouteur
 * opens a server stream and starts a background loop that relays each pushed event to the
 * IServiceExpeditionCallBack; Desabonner cancels that loop through the shared token source and
 * tells the server to unsubscribe.
 */
using Grpc.Core;
using Grpc.Net.Client;
using MyException.FW.Classe;
using MyException.FW.Helper;
using GalroVik.FW.Helper;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Service;
using MyKernel.RPC.Client.Converters;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;
using MyMessenger.BI.Service.Interface;
using MyMessenger.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MyCore.FW.Classe;
using MyCore.FW.Constantes;

namespace MyMessenger.RPC.Client;

public sealed partial class ServiceExpeditionGRPC : IExpeditionSimple
{
    #region fields

    /// <summary>
    /// Generated stub bound to the channel built in the constructor; every remote call in this
    /// class goes through it.
    /// </summary>
    private readonly TelbeZa.RPC.ExpeditionService.ExpeditionServiceClient _grpcClient;

    /// <summary>
    /// Server-streaming call opened by AbonnerEcouteur and read by TraiterMessage; it is null until
    /// the first subscription and is replaced on each new one.
    /// </summary>
    private AsyncServerStreamingCall<TelbeZa.RPC.CallBackResponseExpedition>? _callServeur;

    /// <summary>
    /// Receiver of the streamed events; its methods are invoked on the thread-pool thread running
    /// TraiterMessage, not on the caller's thread.
    /// </summary>
    private readonly IServiceExpeditionCallBack _callBack;

    /// <summary>
    /// Shared by three methods: AbonnerEcouteur creates it, TraiterMessage reads its token for the
    /// stream, and Desabonner cancels it to end the loop.
    /// </summary>
    private CancellationTokenSource? _tokenSource;

    #endregion

    public ServiceExpeditionGRPC(IReadOnlyConfigurationServeur configuration, IServiceExpeditionCallBack callBack)
    {
        // The channel options are derived from the same configuration that locates the server.
        GrpcChannel channel = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration));
        _grpcClient = new TelbeZa.RPC.ExpeditionService.ExpeditionServiceClient(channel);
        _callBack = callBack;
    }

    /// <summary>
    /// Sends the token and flag and ignores the reply; any exception is logged and swallowed, so
    /// the caller cannot tell whether the server received the call.
    /// </summary>
    public void Initialiser(Jeton jeton, bool isPourExpedition)
    {
        try
        {
            _grpcClient.InitialiserExpeditionSimple(new TelbeZa.RPC.InitialiserExpeditionSimpleRequest
            {
                Jeton = jeton.ToProto(),
                IsPourExpedition = isPourExpedition
            });
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// A null result means the call threw and the error has already been logged.
    /// </summary>
    public string? GetVersion()
    {
        try
        {
            return _grpcClient.GetVersion(new TelbeZa.RPC.Empty()).InfoVersion;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return null;
        }
    }

    /// <summary>
    /// Returns success as soon as the background loop has been started, not after any message
    /// arrives; errors raised later while reading the stream appear only in the log.
    /// </summary>
    public RetourAvecErreur AbonnerEcouteur()
    {
        try
        {
            // The token source is created before the call so that the call and the reading loop
            // share one token, and a single Cancel in Desabonner stops both.
            _tokenSource = new CancellationTokenSource();
            // The call is assigned before Task.Run starts TraiterMessage, which dereferences
            // _callServeur with the null-forgiving operator.
            _callServeur = _grpcClient.AbonnerEcouteur(new TelbeZa.RPC.Empty(), cancellationToken: _tokenSource.Token);

            try
            {
                // The token is copied into a local so that the continuation checks this
                // subscription's token even if a later AbonnerEcouteur replaces _tokenSource.
                CancellationToken token = _tokenSource.Token;
                // The continuation runs only when the loop faults. A fault after cancellation is
                // the expected end of a subscription stopped by Desabonner, so it is not logged.
                _ = Task.Run(TraiterMessage).ContinueWith(t =>
                {
                    if (!token.IsCancellationRequested)
                    {
                        // GetBaseException unwraps the AggregateException held by the task so that
                        // the original read error is logged.
                        Journal.EcrireException(t.Exception!.GetBaseException());
                    }
                }, TaskContinuationOptions.OnlyOnFaulted);

                return RetourAvecErreur.OperationReussie;
            }
            catch (RpcException ex)
            {
                // A Cancelled status is returned as an error result without logging. Any other
                // status is rethrown to the outer catch, which logs it before returning.
                if (ex.StatusCode == StatusCode.Cancelled)
                {
                    return new RetourAvecErreur(ex, true);
                }

                throw;
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Cancelling first ends the local read loop, and the continuation then sees a cancelled token
    /// and skips logging. If no subscription was ever opened, _tokenSource is null and only the
    /// server call is made.
    /// </summary>
    public void Desabonner()
    {
        try
        {
            _tokenSource?.Cancel();

            _grpcClient.Desabonner(new TelbeZa.RPC.Empty());
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    private async Task TraiterMessage()
    {
        // This loop runs on a pool thread and ends when the server closes the stream or when the
        // token from AbonnerEcouteur is cancelled. Because the task is discarded, an exception
        // raised while reading never reaches a caller: AbonnerEcouteur logs it, except after the
        // cancellation raised by Desabonner.
        await foreach (TelbeZa.RPC.CallBackResponseExpedition response in _callServeur!.ResponseStream.ReadAllAsync(_tokenSource!.Token))
        {
            // Each response carries exactly one branch of a oneof. A response whose case is None
            // or not listed here matches no branch and is skipped.
            switch (response.RetourCase)
            {
                case TelbeZa.RPC.CallBackResponseExpedition.RetourOneofCase.EtatExpedition:
                    // The state is mapped to the local progression enum and the token is converted
                    // back. The counters, recipients, error and progression values are passed
                    // through unchanged.
                    _callBack.CallBack_EtatExpedition(response.EtatExpedition.IdExpedition, response.EtatExpedition.IdDiffusion, response.EtatExpedition.Etat.ToEnumEtatProgression(), response.EtatExpedition.NbDiffusionTotal, response.EtatExpedition.NbDiffusionFini, response.EtatExpedition.NbDiffusionEnCours, response.EtatExpedition.Destinataires, response.EtatExpedition.Erreur, response.EtatExpedition.Progression, response.EtatExpedition.IdProgrammation, response.EtatExpedition.Jeton.ToJeton());
                    break;
                case TelbeZa.RPC.CallBackResponseExpedition.RetourOneofCase.LancerExpedition:
                    // The protobuf Timestamp is turned into a UTC DateTime and then into local
                    // time, so a launch sent as 12:00 UTC reaches the callback as 14:00 on a UTC+2
                    // machine.
                    _callBack.CallBack_LancerExpedition(response.LancerExpedition.IdExpedition, response.LancerExpedition.IdProgrammation, response.LancerExpedition.Jeton.ToJeton(), response.LancerExpedition.Lancement.ToDateTime().ToLocalTime(), response.LancerExpedition.NomExpedition);
                    break;
                case TelbeZa.RPC.CallBackResponseExpedition.RetourOneofCase.ExpeditionTermined:
                    _callBack.CallBack_ExpeditionTermined(response.ExpeditionTermined.IdExpedition, response.ExpeditionTermined.IdProgrammation, response.ExpeditionTermined.Jeton.ToJeton());
                    break;
                case TelbeZa.RPC.CallBackResponseExpedition.RetourOneofCase.LancerDiffusion:
                    // The same UTC-to-local conversion as for LancerExpedition is applied to the
                    // broadcast start time.
                    _callBack.CallBack_LancerDiffusion(response.LancerDiffusion.IdExpedition, response.LancerDiffusion.IdDiffusion, response.LancerDiffusion.Lancement.ToDateTime().ToLocalTime(), response.LancerDiffusion.IdProgrammation, response.LancerDiffusion.Jeton.ToJeton(), response.LancerDiffusion.NomDiffusion);
                    break;
                case TelbeZa.RPC.CallBackResponseExpedition.RetourOneofCase.DiffusionTermined:
                    _callBack.CallBack_DiffusionTermined(response.DiffusionTermined.IdExpedition, response.DiffusionTermined.IdDiffusion, response.DiffusionTermined.Etat.ToEnumEtatProgression(), response.DiffusionTermined.IdProgrammation, response.DiffusionTermined.Jeton.ToJeton());
                    break;
            }
        }
    }

    /// <summary>
    /// This method has no try/catch. A transport RpcException, and the exceptions thrown for a None
    /// or unknown reply case, go straight to the caller instead of being logged and wrapped.
    /// </summary>
    public RetourAvecErreur<int> InitialiserExpedition(int idExpedition, EnumParallelisation parallelisation, GroupePersistantBinaire gpConfiguration, GroupePersistantBinaire gpInfoCompte, GroupePersistantBinaire serveurSmtpDico, GroupePersistantBinaire identifiantConnexionDico, string cheminCenter, string launcherId, string? schedulesId, string? schedulesName, DateTime? schedulesStartDateTime, string cheminLogErreurSecondaire, bool isAvecBOM, Jeton jeton, Guid auditGuid)
    {
        TelbeZa.RPC.InitialiserExpeditionRequest request = new TelbeZa.RPC.InitialiserExpeditionRequest
        {
            IdExpedition = idExpedition,
            Parallelisation = parallelisation.ToEnumParallelisationProto(),
            GpConfiguration = gpConfiguration.ToProto(),
            GpInfoCompte = gpInfoCompte.ToProto(),
            ServeurSmtpDico = serveurSmtpDico.ToProto(),
            IdentifiantConnexionDico = identifiantConnexionDico.ToProto(),
            CheminCenter = cheminCenter,
            LauncherId = launcherId,
            SchedulesId = schedulesId,
            SchedulesName = schedulesName,
            CheminLogErreurSecondaire = cheminLogErreurSecondaire,
            Jeton = jeton.ToProto(),
            AuditGuid = auditGuid.ToString()
        };
        // The optional start time is set only when present. It is converted first because
        // Timestamp.FromDateTime rejects DateTime values whose Kind is not Utc; an Unspecified
        // value is treated as local by ToUniversalTime.
        if (schedulesStartDateTime.HasValue)
        {
            request.SchedulesStartDateTime = Google.Protobuf.WellKnownTypes.Timestamp.FromDateTime(schedulesStartDateTime.Value.ToUniversalTime());
        }

        TelbeZa.RPC.InitialiserExpeditionResponse response = _grpcClient.InitialiserExpedition(request);
        switch (response.RetourCase)
        {
            // None means the server filled neither the error branch nor the value branch, so the
            // reply is treated as an internal error.
            case TelbeZa.RPC.InitialiserExpeditionResponse.RetourOneofCase.None:
                throw new InterneException(Chaines.GRPC_RESULTAT_NON_INITIALISE);
            case TelbeZa.RPC.InitialiserExpeditionResponse.RetourOneofCase.Erreur:
                return response.Erreur.ToRetour<int>();
            case TelbeZa.RPC.InitialiserExpeditionResponse.RetourOneofCase.IdExpedition:
                // The id returned by the server becomes a success result through an implicit
                // conversion from int.
                return response.IdExpedition!;
            default:
                // Reached only for a case value that the generated enum does not define.
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// The server's reply is a status message converted by ToRetour. Transport failures are logged
    /// and returned as an error result flagged with true.
    /// </summary>
    public RetourAvecErreur AjouterServeurFTP(GroupePersistantBinaire serveurFtpDico)
    {
        try
        {
            TelbeZa.RPC.AjouterServeurFTPRequest request = new TelbeZa.RPC.AjouterServeurFTPRequest
            {
                ServeurFtpDico = serveurFtpDico.ToProto()
            };
            return _grpcClient.AjouterServeurFTP(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }


    /// <summary>
    /// Follows the same pattern as AjouterServeurFTP, with the binary group sent in the OneDrive
    /// field.
    /// </summary>
    public RetourAvecErreur AjouterOneDrive(GroupePersistantBinaire oneDriveDico)
    {
        try
        {
            TelbeZa.RPC.AjouterOneDriveRequest request = new TelbeZa.RPC.AjouterOneDriveRequest
            {
                OneDrive = oneDriveDico.ToProto()
            };
            return _grpcClient.AjouterOneDrive(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    public RetourAvecErreur AjouterDiffusion(string nom, GroupePersistantBinaire diffusionDico, List<string> parents, bool isSimulation)
    {
        try
        {
            // The collection initializer adds every entry of parents to the repeated field; an
            // empty list sends no parents.
            TelbeZa.RPC.AjouterDiffusionExpeditionRequest request = new TelbeZa.RPC.AjouterDiffusionExpeditionRequest
            {
                Nom = nom,
                DiffusionDico = diffusionDico.ToProto(),
                Parents =
                {
                    parents
                },
                IsSimulation = isSimulation
            };
            return _grpcClient.AjouterDiffusionExpedition(request).ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// The gRPC call is awaited. Any exception, including one from the call being cancelled, is
    /// logged and returned as an error result instead of faulting the task.
    /// </summary>
    public async Task<RetourAvecErreur> LancerAsync(int idExpedition)
    {
        try
        {
            TelbeZa.RPC.RetourAvecErreurProto response = await _grpcClient.LancerAsyncAsync(new TelbeZa.RPC.LancerAsyncRequest() { IdExpedition = idExpedition });
            return response.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// idDiffusion may be null and is placed in the request unchanged. Reprendre and Annuler build
    /// the same request shape for their own calls.
    /// </summary>
    public async Task<RetourAvecErreur> Pause(int idExpedition, string? idDiffusion)
    {
        try
        {
            TelbeZa.RPC.RetourAvecErreurProto response = await _grpcClient.PauseAsync(new TelbeZa.RPC.IdRequestExpeditionProto() { IdExpedition = idExpedition, IdDiffusion = idDiffusion });
            return response.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Same request shape and error handling as Pause; only the remote method differs.
    /// </summary>
    public async Task<RetourAvecErreur> Reprendre(int idExpedition, string? idDiffusion)
    {
        try
        {
            TelbeZa.RPC.RetourAvecErreurProto response = await _grpcClient.ReprendreAsync(new TelbeZa.RPC.IdRequestExpeditionProto() { IdExpedition = idExpedition, IdDiffusion = idDiffusion });
            return response.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Same request shape and error handling as Pause; only the remote method differs.
    /// </summary>
    public async Task<RetourAvecErreur> Annuler(int idExpedition, string? idDiffusion)
    {
        try
        {
            TelbeZa.RPC.RetourAvecErreurProto response = await _grpcClient.AnnulerAsync(new TelbeZa.RPC.IdRequestExpeditionProto() { IdExpedition = idExpedition, IdDiffusion = idDiffusion });
            return response.ToRetour();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }

    /// <summary>
    /// Unlike InitialiserExpedition, the exceptions thrown for a None or unknown case are caught
    /// below, logged and returned as an error result.
    /// </summary>
    public RetourAvecErreur<List<int>> ExpeditionIdPrecedentes()
    {
        try
        {
            TelbeZa.RPC.ExpeditionIdPrecedentesResponse response = _grpcClient.ExpeditionIdPrecedentes(new TelbeZa.RPC.Empty());
            switch (response.RetourCase)
            {
                case TelbeZa.RPC.ExpeditionIdPrecedentesResponse.RetourOneofCase.None:
                    throw new InterneException(Chaines.GRPC_RESULTAT_NON_INITIALISE);
                case TelbeZa.RPC.ExpeditionIdPrecedentesResponse.RetourOneofCase.Erreur:
                    return response.Erreur.ToRetour<List<int>>();
                case TelbeZa.RPC.ExpeditionIdPrecedentesResponse.RetourOneofCase.ListeIdExpedition:
                    // The repeated field is copied into a new List, so the caller gets a mutable
                    // list that does not depend on the reply message.
                    return new List<int>(response.ListeIdExpedition.Liste);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<List<int>>(ex, true);
        }
    }

    /// <summary>
    /// On failure the result carries Echoued together with two messages from ExceptionHelper: the
    /// plain message and the one obtained with the flag set to true. The last value is left null.
    /// </summary>
    public RetourWelcomeFTP TesterConnexionFTP(GroupePersistantBinaire serveur)
    {
        try
        {
            TelbeZa.RPC.TesterConnexionFTPRequest request = new TelbeZa.RPC.TesterConnexionFTPRequest
            {
                Serveur = serveur.ToProto()
            };
            return _grpcClient.TesterConnexionFTP(request).ToRetourWelcomeFTP();
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourWelcomeFTP(EnumConnexionFTP.Echoued, ExceptionHelper.GetMessage(ex), ExceptionHelper.GetMessage(ex, true), null);
        }
    }


    /// <summary>
    /// Uses the same oneof handling as ExpeditionIdPrecedentes, and the returned directory entries
    /// are copied into a new list of nullable strings.
    /// </summary>
    public RetourAvecErreur<List<string?>> ListDirectoryFTP(GroupePersistantBinaire serveur, string cheminDossier)
    {
        try
        {
            TelbeZa.RPC.ListDirectoryFTPRequest request = new TelbeZa.RPC.ListDirectoryFTPRequest()
            {
                Serveur = serveur.ToProto(),
                CheminDossier = cheminDossier
            };
            TelbeZa.RPC.ListDirectoryFTPResponse response = _grpcClient.ListDirectoryFTP(request);
            switch (response.RetourCase)
            {
                case TelbeZa.RPC.ListDirectoryFTPResponse.RetourOneofCase.None:
                    throw new InterneException(Chaines.GRPC_RESULTAT_NON_INITIALISE);
                case TelbeZa.RPC.ListDirectoryFTPResponse.RetourOneofCase.Erreur:
                    return response.Erreur.ToRetour<List<string?>>();
                case TelbeZa.RPC.ListDirectoryFTPResponse.RetourOneofCase.ListDirectoryFTP:
                    return new List<string?>(response.ListDirectoryFTP.Liste);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<List<string?>>(ex, true);
        }
    }

    public async Task<RetourAvecListErreur<ScanInfoClasseur>> LancerAnalyseContenuFichier(string dossierDiffusion, GroupePersistantBinaire fichier, string? identifiantLangue, bool isExport, GroupePersistantBinaire configuration, Jeton jeton, GroupePersistantBinaire gpIdentifiantConnexion, bool isCalculedModelesEtChampsUtilised, CancellationToken cancellationToken)
    {
        try
        {
            // The caller's token is passed to the gRPC call, so cancelling it aborts the remote
            // analysis and surfaces here as an RpcException.
            TelbeZa.RPC.LancerAnalyseContenuFichierResponse response = await _grpcClient.LancerAnalyseContenuFichierAsync(new TelbeZa.RPC.LancerAnalyseContenuFichierRequest()
            {
                DossierDiffusion = dossierDiffusion,
                Fichier = fichier.ToProto(),
                IdentifiantLangue = identifiantLangue,
                IsExport = isExport,
                GpIdentifiantConnexion = gpIdentifiantConnexion.ToProto()
            }, cancellationToken: cancellationToken);
            switch (response.RetourCase)
            {
                case TelbeZa.RPC.LancerAnalyseContenuFichierResponse.RetourOneofCase.None:
                    throw new InterneException(Chaines.GRPC_RESULTAT_NON_INITIALISE);
                case TelbeZa.RPC.LancerAnalyseContenuFichierResponse.RetourOneofCase.Erreur:
                    // The error branch holds a list; each entry is converted to a RetourAvecErreur
                    // and all of them go into the list-based result.
                    return new RetourAvecListErreur<ScanInfoClasseur>(response.Erreur.Erreurs.Select(erreur => erreur.ToRetour()));
                case TelbeZa.RPC.LancerAnalyseContenuFichierResponse.RetourOneofCase.Result:
                    // The repeated fields are copied with ToList. Used models and fields are
                    // converted only when the caller asked for them; otherwise an empty collection
                    // is returned.
                    return new RetourAvecListErreur<ScanInfoClasseur>(new ScanInfoClasseur
                    {
                        ErreursExtensions = response.Result.ErreursExtensions.ToList(),
                        NombreElementsObsoletes = response.Result.NombreElementsObsoletes,
                        HasInside = response.Result.HasInside,
                        ModelesEtChampsUtilised = isCalculedModelesEtChampsUtilised ? response.Result.ModelesEtChampsUtilised.ToModelesEtChampsUtilised() : [],
                        Attributs = response.Result.Attributs.ToList()
                    });
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (RpcException ex)
        {
            // A cancellation is treated as a normal outcome only when the caller's token was
            // cancelled and the server answered Cancelled with exactly this detail text. In that
            // case the detail is returned without logging. Any other RpcException, including a
            // cancellation with different detail text, is logged and returned as an error.
            if (cancellationToken.IsCancellationRequested)
            {
                Status status = ex.Status;
                if (status.StatusCode == StatusCode.Cancelled && status.Detail == "Le traitement a été annulé.")
                {
                    return new RetourAvecListErreur<ScanInfoClasseur>(new RetourAvecErreur(false, true, ex.Status.Detail));
                }
            }

            Journal.EcrireException(ex);
            return new RetourAvecListErreur<ScanInfoClasseur>(ex, true);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecListErreur<ScanInfoClasseur>(ex, true);
        }
    }

    /// <summary>
    /// The call is synchronous and cannot be cancelled, unlike LancerAnalyseContenuFichier. Its
    /// reply uses the same list-of-errors shape.
    /// </summary>
    public RetourAvecListErreur<int> CompterNombreGrapheAvecProblemeDiffusion(string dossierDiffusion, string fichier, string? identifiantLangue, GroupePersistantBinaire configuration, Jeton jeton)
    {
        try
        {
            TelbeZa.RPC.CompterNombreGrapheAvecProblemeDiffusionResponse response = _grpcClient.CompterNombreGrapheAvecProblemeDiffusion(new TelbeZa.RPC.CompterNombreGrapheAvecProblemeDiffusionRequest()
            {
                DossierDiffusion = dossierDiffusion,
                Fichier = fichier,
                IdentifiantLangue = identifiantLangue
            });
            switch (response.RetourCase)
            {
                case TelbeZa.RPC.CompterNombreGrapheAvecProblemeDiffusionResponse.RetourOneofCase.None:
                    throw new InterneException(Chaines.GRPC_RESULTAT_NON_INITIALISE);
                case TelbeZa.RPC.CompterNombreGrapheAvecProblemeDiffusionResponse.RetourOneofCase.Erreur:
                    return new RetourAvecListErreur<int>(response.Erreur.Erreurs.Select(erreur => erreur.ToRetour()));
                case TelbeZa.RPC.CompterNombreGrapheAvecProblemeDiffusionResponse.RetourOneofCase.Result:
                    // The count sent by the server is wrapped directly as the success value.
                    return new RetourAvecListErreur<int>(response.Result);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecListErreur<int>(ex, true);
        }
    }

    /// <inheritdoc />
    public RetourAvecErreur<OperationsEnCours> IsOperationEnCours()
    {
        try
        {
            // Uses the same oneof handling as the other query methods; exceptions thrown inside
            // the try are logged and returned as an error result.
            TelbeZa.RPC.IsOperationEnCoursExpeditionResponse response = _grpcClient.IsOperationEnCours(new TelbeZa.RPC.Empty());
            switch (response.RetourCase)
            {
                case TelbeZa.RPC.IsOperationEnCoursExpeditionResponse.RetourOneofCase.None:
                    throw new InterneException(Chaines.GRPC_RESULTAT_NON_INITIALISE);
                case TelbeZa.RPC.IsOperationEnCoursExpeditionResponse.RetourOneofCase.Erreur:
                    return response.Erreur.ToRetour<OperationsEnCours>();
                case TelbeZa.RPC.IsOperationEnCoursExpeditionResponse.RetourOneofCase.ListeJetonEtatTraitement:
                    // The list of tokens and processing states in the reply is converted into an
                    // OperationsEnCours value.
                    return response.ListeJetonEtatTraitement.ToOperationsEnCours();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur<OperationsEnCours>(ex, true);
        }
    }

    /// <summary>
    /// Success is reported whenever the call returns without throwing; the content of the server's
    /// reply is not inspected.
    /// </summary>
    public RetourAvecErreur Fermer()
    {
        try
        {
            _grpcClient.Fermer(new TelbeZa.RPC.Empty());
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex, true);
        }
    }
}
