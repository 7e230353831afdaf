/*
 * Adapts the programmation service contract to gRPC calls, and turns a server stream of
 * notifications into calls on a local callback object. The constructor builds one generated
 * ProgrammationServiceClient, and every method except Ping sends its request through it. Replies
 * become RetourAvecErreur values through converter extension methods such as ToRetour and
 * ToRetours. Each method catches every exception, writes it to the journal and returns a failure
 * value instead of throwing. The exceptions are GetVersion, which returns null, and Initialiser
 * and Fermer, which return nothing. Initialiser opens the stream that CallBackStream reads and
 * dispatches to the callback passed in at construction.
 */
using MyAdministrator.BI.Service.Interface;
using MyAdministrator.RPC.Client.Converters;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.Service.Converters;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using Grpc.Core;

internal sealed partial class ProgrammationGrpcClient : MyKernel.BI.Service.Interface.IServiceProgrammation, MyKernel.BI.Service.Interface.IServicePing
{
    /// <summary>
    /// Set once in the constructor and shared by every RPC method; it is the only holder of the
    /// channel, since no field keeps the channel itself.
    /// </summary>
    private readonly ProgrammationService.ProgrammationServiceClient serviceClient;
    /// <summary>
    /// Receives the notifications decoded from the server stream; only CallBackStream calls it.
    /// </summary>
    private readonly MyKernel.BI.Service.Interface.IServiceProgrammationCallBack callBack;

    public ProgrammationGrpcClient(MyKernel.BI.BI.Classe.ConfigurationServeur configurationServeur, MyKernel.BI.Service.Interface.IServiceProgrammationCallBack iServiceProgrammationCallBack)
    {
        // The channel and its options both come from the same configurationServeur, so one
        // configuration object drives both the target and the channel settings.
        var channel = MyIdentity.Service.Helper.FabriqueGrpcChannel.Fabriquer(configurationServeur,
                                                               MyIdentity.Service.Helper.MyGrpcClientHelper.GenererChannelOptions(configurationServeur));
        serviceClient = new ProgrammationService.ProgrammationServiceClient(channel);
        callBack = iServiceProgrammationCallBack;
    }

    public void Initialiser(bool isAbonnerCallback)
    {
        try
        {
            // Initialiser returns a server-streaming call rather than a single reply, and
            // IsAbonnerCallback is sent to the server with the opening request.
            var retour = serviceClient.Initialiser(new InitialiserProgrammationRequest() { IsAbonnerCallback = isAbonnerCallback });
            // The task from CallBackStream is not awaited. Initialiser returns once reading
            // reaches its first pending await, while the stream goes on being consumed in the
            // background.
            this.CallBackStream(retour);
        }
        catch (System.Exception ex)
        {
            // Only failures raised while opening the call land here. Errors raised while reading
            // the stream are handled inside CallBackStream.
            Journal.EcrireException(ex);
        }
    }

    public string GetVersion()
    {
        try
        {
            var reponseProto = serviceClient.GetVersion(new TelbeZa.RPC.Empty());
            return reponseProto.InfoVersion;
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            // Null is the only failure signal, so callers must test for it before using the
            // version string.
            return null;
        }
    }

    public async System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> LancerProgrammation(string nomProjet,
                                                                                                          MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire groupePersistantBinaire,
                                                                                                          string launcherId,
                                                                                                          string launcherName)
    {
        try
        {
            // ResponseAsync is awaited explicitly here, whereas the other async methods await the
            // call object directly; both wait for the single unary reply.
            var reponseProto = await serviceClient.LancerProgrammationAsync(new LancerProgrammationRequest()
            {
                Programmation = groupePersistantBinaire.ToProto(),
                LauncherId = launcherId,
                LauncherName = launcherName,
                NomProjet = nomProjet
            }).ResponseAsync;

            return reponseProto.ToRetour();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            // Any failure, including one raised while converting groupePersistantBinaire to its
            // proto form, comes back as a failed RetourAvecErreur rather than an exception.
            return new MyException.FW.Classe.RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours> IsOperationsEnCours()
    {
        try
        {
            // This is a blocking call, so the calling thread waits until the server answers or the
            // call fails.
            var reponseProto = serviceClient.IsOperationsEnCours(new TelbeZa.RPC.Empty());
            return reponseProto.ToRetours();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            // The synchronous query methods pass true as a second constructor argument, unlike the
            // async methods, which pass only the exception.
            return new MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours>(ex, true);
        }

    }

    public async System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> AnnulerProgrammation(string idProgrmmation, MyKernel.BI.Classe.Jeton jetonAnnulation)
    {
        try
        {
            // The id is sent unchanged, and the token is converted to its proto form before the
            // request is built.
            var reponseProto = await serviceClient.AnnulerProgrammationAsync(new AnnulerProgrammationRequest()
            {
                IdProgrammation = idProgrmmation,
                JetonAnnulation = jetonAnnulation.ToProto(),
            });
            return reponseProto.ToRetour();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new MyException.FW.Classe.RetourAvecErreur(ex);
        }
    }

    public async System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> AnnulerETL(int id, MyKernel.BI.Classe.Jeton jetonAnnulation)
    {
        try
        {
            var reponseProto = await serviceClient.AnnulerETLAsync(new AnnulerETLRequest() { IdEtl = id, JetonAnnulation = jetonAnnulation.ToProto() });
            return reponseProto.ToRetour();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new MyException.FW.Classe.RetourAvecErreur(ex);
        }

    }

    public async System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> AnnulerDiffusion(int id, string idDiffusion)
    {
        try
        {
            // The int argument is sent as IdExpedition and the string as IdDiffusion, so the
            // argument order does not match the field order of the request.
            var reponseProto = await serviceClient.AnnulerDiffusionAsync(new AnnulerDiffusionRequest() { IdDiffusion = idDiffusion, IdExpedition = id });
            return reponseProto.ToRetour();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new MyException.FW.Classe.RetourAvecErreur(ex);
        }
    }

    public async System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> AnnulerReport(MyKernel.BI.Classe.Jeton jeton, MyKernel.BI.Classe.Jeton jetonAnnulation)
    {
        try
        {
            // Both tokens go through the same ToProto conversion: one identifies the report and
            // the other authorises its cancellation.
            var reponseProto = await serviceClient.AnnulerReportAsync(new AnnulerReportRequest() { Jeton = jeton.ToProto(), JetonAnnulation = jetonAnnulation.ToProto() });
            return reponseProto.ToRetour();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new MyException.FW.Classe.RetourAvecErreur(ex);
        }
    }

    public RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours> DetailProgrammation(string idProgrammation)
    {
        try
        {
            // This shares the ToRetours converter with IsOperationsEnCours, so all detail queries
            // return the same OperationsEnCours shape.
            var reponseProto = serviceClient.DetailProgrammation(new DetailProgrammationRequest { IdProgrammation = idProgrammation });
            return reponseProto.ToRetours();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours>(ex, true);
        }
    }

    public RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours> DetailETL(int id)
    {
        {
            try
            {
                // DetailETL and DetailExpedition send the same DetailRequest message but call
                // different RPCs, so the id is read according to the method called.
                var reponseProto = serviceClient.DetailETL(new TelbeZa.RPC.DetailRequest { Id = id });
                return reponseProto.ToRetours();
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours>(ex, true);
            }
        }
    }

    public RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours> DetailExpedition(int id)
    {
        try
        {
            var reponseProto = serviceClient.DetailExpedition(new TelbeZa.RPC.DetailRequest { Id = id });
            return reponseProto.ToRetours();
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours>(ex, true);
        }
    }

    public RetourAvecErreur Ping()
    {
        try
        {
            // No request reaches the server, so Ping reports success even when the server cannot
            // be reached.
            return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
            return new MyException.FW.Classe.RetourAvecErreur(ex, true);
        }
    }

    public void Fermer()
    {
        try
        {
            // Errors are logged and not rethrown, so the caller cannot tell whether closing
            // succeeded.
            serviceClient.Fermer(new Empty());
        }
        catch (System.Exception ex)
        {
            Journal.EcrireException(ex);
        }
    }

    /// <summary>
    /// Reads notifications until the server ends the stream, translating each message into one
    /// callback method call.
    /// </summary>
    private async System.Threading.Tasks.Task<MyException.FW.Classe.RetourAvecErreur> CallBackStream(AsyncServerStreamingCall<CallBackResponseProgrammation> responseCall)
    {
        try
        {
            try
            {
                // ReadAllAsync yields messages one at a time until the server completes the
                // stream. Each callback runs on this loop before the next message is read.
                await foreach (var reponse in responseCall.ResponseStream.ReadAllAsync())
                {
                    // Exactly one oneof field is set per message, and RetourCase names it. An
                    // exception thrown by any callback leaves the loop and stops all further
                    // notifications.
                    switch (reponse.RetourCase)
                    {
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackLancerProgrammation:
                            // Lancement is a protobuf timestamp. ToDateTime gives UTC and
                            // ToLocalTime shifts it, so 12:00 UTC reaches the callback as 14:00 on
                            // a UTC+2 machine.
                            callBack.CallBack_LancerProgrammation(reponse.CallBackLancerProgrammation.IdProgrammation, 
                                                                  reponse.CallBackLancerProgrammation.Jeton.ToJeton(),
                                                                  reponse.CallBackLancerProgrammation.Lancement.ToDateTime().ToLocalTime(), 
                                                                  reponse.CallBackLancerProgrammation.NomProgrammation);
                            break;
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackProgrammationTermined:
                            callBack.CallBack_ProgrammationTermined(reponse.CallBackProgrammationTermined.IdProgrammation,
                                                                    reponse.CallBackProgrammationTermined.Jeton.ToJeton());
                            break;
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackResponseMyETL:
                            // ETL, expedition and table-creation error replies share
                            // ReponseIdentityErreur, which receives the callback together with the
                            // payload of that case.
                            ReponseIdentityErreur(callBack, reponse.CallBackResponseMyETL);
                            break;
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackResponseMyExpedition:
                            ReponseIdentityErreur(callBack, reponse.CallBackResponseMyExpedition);
                            break;
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackLancerCommande:
                            this.callBack.CallBack_LancerCommande(reponse.CallBackLancerCommande.ProgramId,
                                                                  reponse.CallBackLancerCommande.IdProgrammation,
                                                                  reponse.CallBackLancerCommande.Jeton.ToJeton(),
                                                                  reponse.CallBackLancerCommande.Lancement.ToDateTime().ToLocalTime(),
                                                                  reponse.CallBackLancerCommande.NomCommande);
                            break;
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackCommandeTermined:
                            // The progression state is converted with ToEnumEtatProgression before
                            // the identifiers, matching the parameter order of
                            // CallBack_CommandeTermined.
                            this.callBack.CallBack_CommandeTermined(reponse.CallBackCommandeTermined.ProgramId,
                                                                    reponse.CallBackCommandeTermined.Etat.ToEnumEtatProgression(),
                                                                    reponse.CallBackCommandeTermined.IdProgrammation,
                                                                    reponse.CallBackCommandeTermined.Jeton.ToJeton());
                            break;
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackResponceCreationTableau:
                            ReponseIdentityErreur(callBack, reponse.CallBackResponceCreationTableau);
                            break;
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackCreerTableau:
                            this.callBack.CallBack_CreerTableau(reponse.CallBackCreerTableau.Jeton.ToJeton(),
                                                                reponse.CallBackCreerTableau.Lancement.ToDateTime().ToLocalTime());
                            break;
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackAnnulationCreation:
                            this.callBack.CallBack_AnnulationCreation(reponse.CallBackAnnulationCreation.Jeton.ToJeton());
                            break;
                        case CallBackResponseProgrammation.RetourOneofCase.CallBackTableauTermined:
                            this.callBack.CallBack_TableauTermined(reponse.CallBackTableauTermined.Jeton.ToJeton());
                            break;

                        // None and any case not listed above are skipped silently, so a new oneof
                        // field sent by the server has no effect here.
                        default:
                            break;
                    }
                }

                // Reached only when the server completes the stream normally.
                return MyException.FW.Classe.RetourAvecErreur.OperationReussie;
            }
            catch (RpcException ex)
            {
                // A cancelled call returns a failure without being logged. Any other RpcException
                // is rethrown to the outer catch, which does log it.
                if (ex.StatusCode == StatusCode.Cancelled)
                    return new MyException.FW.Classe.RetourAvecErreur(ex, true);
                else
                    throw;
            }
        }
        catch (System.Exception ex)
        {
            // Because Initialiser discards the task, no caller shown sees this return value, and
            // the journal entry is the only trace of the failure.
            Journal.EcrireException(ex);
            return new MyException.FW.Classe.RetourAvecErreur(ex, true);
        }
    }
}
