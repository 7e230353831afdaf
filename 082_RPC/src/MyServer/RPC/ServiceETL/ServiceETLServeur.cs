namespace MyServer.RPC.ServiceETL;

using System;
using System.Buffers.Text;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyETL.Service.RPC.Client;
using MyETL.Service.RPC.Client.Converters;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.Service;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.Interface;
using MyKernel.BI.Service;
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.Engine.Moteur.Interface;
using MyKernel.RPC.Client;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;

public sealed class ServiceETLServeur : MyETLService.MyETLServiceBase
{
    public ServiceETLServeur()
    {
    }

    /// <summary>
    /// Registers the session for this call's key with the given token and no engine or callback
    /// yet. Most other calls look up this session by the same key, so they see no session until it
    /// is registered. Failures are logged and reported as Empty, so the caller cannot tell success
    /// from failure.
    /// </summary>
    public override async Task<Empty> InitialiserETLSimple(InitialiserETLSimpleRequest initialiserRequest, ServerCallContext context)
    {
        try
        {
            CleSession cleSession = context.GetCleSession();
            Jeton jeton = initialiserRequest.Jeton.ToJeton();

            ControleurETL.RegisterSession(cleSession, jeton, null, null);

            return await Task.FromResult<Empty>(new Empty());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<Empty>(new Empty());
        }
    }

    #region Services

    public override async Task<GetVersionResponse> GetVersion(Empty request, ServerCallContext context)
    {
        return await Task.FromResult<GetVersionResponse>(new GetVersionResponse()
        {
            InfoVersion = ControleurETL.GetSession(context.GetCleSession())?.EngineETL.GetVersion(),
        });
    }

    /// <summary>
    /// This plain method is not a gRPC override, so it is not reachable as an RPC. It always
    /// reports success.
    /// </summary>
    public RetourAvecErreur Ping()
    {
        return RetourAvecErreur.OperationReussie;
    }

    public RetourAvecErreur Fermer()
    {
        return RetourAvecErreur.OperationReussie;
    }

    public override async Task<RetourAvecErreurProto> AbonnerService(Empty request, ServerCallContext context)
    {
        try
        {
            // Without a registered session the engine call yields null. The null result is still
            // passed to ToProto, so what the client sees depends on how that converter treats
            // null.
            return await Task.FromResult<RetourAvecErreurProto>((ControleurETL.GetSession(context.GetCleSession())?.EngineETL.AbonnerService()).ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    public override async Task AbonnerEcouteur(Empty request, IServerStreamWriter<CallBackResponseETL> responseStream, ServerCallContext context)
    {
        try
        {
            ControleurETL.SetCallBack(context.GetCleSession(), responseStream);
            // Keeps the server-streaming call open until the client disconnects or the call is
            // cancelled. The callback is detached only after that. If this await were removed, the
            // stream would be closed while ControleurETL still held the writer.
            await WaitForCancellationAsync(context.CancellationToken);
            ControleurETL.ClearCallBack(context.GetCleSession());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            // Only logs the failure. The result is discarded because a streaming call returns no
            // message. ClearCallBack is skipped on this path, so a writer set before the failure
            // stays registered.
            await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }

        // The task completes only when the token fires, and never otherwise. An already-cancelled
        // token runs the registered callback at once, so the wait ends immediately.
        static Task WaitForCancellationAsync(CancellationToken cancellationToken)
        {
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
            // SetResult throws if it is called twice. The callback is registered once per call, so
            // it runs at most once.
            cancellationToken.Register(() => tcs.SetResult(null!));
            return tcs.Task;
        }
    }

    public override async Task<Empty> Desabonner(Empty request, ServerCallContext context)
    {
        try
        {
            // Unsubscribes the engine before dropping the stream writer. Both steps tolerate a
            // missing session or engine through the null-conditional chain.
            ControleurETL.GetSession(context.GetCleSession())?.EngineETL?.Desabonner();
            ControleurETL.ClearCallBack(context.GetCleSession());

            return await Task.FromResult<Empty>(new Empty());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<Empty>(new Empty());
        }
    }

    /// <summary>
    /// Removes the session for this call's key. Any failure is only logged, and the client always
    /// receives Empty.
    /// </summary>
    public override async Task<Empty> SupprimerSession(Empty request, ServerCallContext context)
    {
        try
        {
            ControleurETL.UnregisterSession(context.GetCleSession());

            return await Task.FromResult<Empty>(new Empty());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<Empty>(new Empty());
        }
    }
    #endregion

    #region Encapsuler les appels

    /// <summary>
    /// Initialiser le moteur ETL.
    /// </summary>
    /// <param name="request">
    /// Le paramètre de la requête.
    /// </param>
    /// <param name="context">
    /// Le contexte l'appel.
    /// </param>
    /// <returns>
    /// Le response.
    /// </returns>
    public override async Task<InitialiserETLResponse> InitialiserETL(InitialiserETLRequest request, ServerCallContext context)
    {
        try
        {
            CleSession? cleSession = context.GetCleSession();
            EtlCallBackWriter? session = ControleurETL.GetSession(cleSession);

            (int IdWithEnvironnement, GroupePersistantBinaire GpConfiguration)
            =
            ControleurETL.CreateEtl
            (
                request.IdETL, session?.Jeton,

                request.ProgramName,
                request.ProgramId,
                request.SchedulesName,
                request.SchedulesId,

                request.NomConfiguration,
                request.GpConfiguration.ToGroupePersistantBinaire(),
                request.IsSimulation,
                session?.EngineETL
            );

            // If the session is missing, idETL is null. The response then depends on how
            // TryGetErreurProto treats a null result.
            RetourAvecErreur<int>? idETL = session?.EngineETL.InitialiserETL
            (
                IdWithEnvironnement,
                request.Recuperateur.ToRecuperateurValeurs(),
                request.Parallelisation.ToEnumParallelisation(),

                request.NomConfiguration,
                GpConfiguration,
                request.LauncherId,
                request.LauncherName,
                request.LauncherMachine,
                request.ProgramId,
                request.ProgramName,
                request.SchedulesId,
                request.SchedulesName,
                request.SchedulesStartDateTime?.ToDateTime().ToLocalTime(), // Proto utilise UTC mais on veut l'heure locale
                request.CheminLogErreurSecondaire,
                request.Produit.ToEnum(),
                request.IsAvecBOM,
                request.IsSimulation,
                request.NbLigneALire,
                request.GpIdentifiantConnexion.ToGroupePersistantBinaire(),
                request.IsCreerTablesAVide,
                request.DossierDestinationServeur
            );

            // A response carries either Erreur or IdETL, never both.
            return await Task.FromResult<InitialiserETLResponse>(idETL.TryGetErreurProto(out RetourAvecErreurProto? erreurProto)
                ?
                new InitialiserETLResponse { Erreur = erreurProto }
                :
                new InitialiserETLResponse { IdETL = idETL.Retour });
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<InitialiserETLResponse>(new InitialiserETLResponse { Erreur = exception.ToProto() });
        }
    }

    /// <summary>
    /// Permet d'ajouter un dossier selon son type.
    /// </summary>
    /// <param name="request">
    /// Contient l'information pour ajouter un dossier.
    /// </param>
    /// <param name="context">
    /// Le contexte.
    /// </param>
    /// <returns>
    /// Un <see cref="RetourAvecErreurProto"/> pour indiquer si l'ajout s'est bien passé.
    /// </returns>
    public override async Task<RetourAvecErreurProto> AjouterDossier(AjouterGenericRequest request, ServerCallContext context)
    {
        try
        {
            return await Task.FromResult<RetourAvecErreurProto>((ControleurETL.GetSession(context.GetCleSession())?.EngineETL.AjouterDossier(request.GroupePersistantBinaire.ToGroupePersistantBinaire(), request.IdParent)).ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    /// <summary>
    /// Permet d'ajouter une connexion.
    /// </summary>
    /// <param name="request">
    /// Contient l'information pour ajouter une connexion.
    /// </param>
    /// <param name="context">
    /// Le contexte.
    /// </param>
    /// <returns>
    /// Un <see cref="RetourAvecErreurProto"/> pour indiquer si l'ajout s'est bien passé.
    /// </returns>
    public override async Task<RetourAvecErreurProto> AjouterConnexion(AjouterGenericRequest request, ServerCallContext context)
    {
        try
        {
            return await Task.FromResult<RetourAvecErreurProto>((ControleurETL.GetSession(context.GetCleSession())?.EngineETL.AjouterConnexion(request.GroupePersistantBinaire.ToGroupePersistantBinaire(), request.IdParent)).ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    /// <summary>
    /// Permet d'ajouter une connexion à un service web.
    /// </summary>
    /// <param name="request">
    /// Contient l'information pour ajouter une connexion à un service web.
    /// </param>
    /// <param name="context">
    /// Le contexte.
    /// </param>
    /// <returns>
    /// Un <see cref="RetourAvecErreurProto"/> pour indiquer si l'ajout s'est bien passé.
    /// </returns>
    public override async Task<RetourAvecErreurProto> AjouterConnexionWebService(AjouterGenericRequest request, ServerCallContext context)
    {
        try
        {
            return await Task.FromResult<RetourAvecErreurProto>((ControleurETL.GetSession(context.GetCleSession())?.EngineETL.AjouterConnexionWebService(request.GroupePersistantBinaire.ToGroupePersistantBinaire(), request.IdParent)).ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    /// <summary>
    /// Permet d'ajouter un fichier modele.
    /// </summary>
    /// <param name="request">
    /// Contient l'information pour ajouter un modele.
    /// </param>
    /// <param name="context">
    /// Le contexte.
    /// </param>
    /// <returns>
    /// Un <see cref="RetourAvecErreurProto"/> pour indiquer si l'ajout s'est bien passé.
    /// </returns>
    public override async Task<RetourAvecErreurProto> AjouterModele(AjouterModeleETLRequest request, ServerCallContext context)
    {
        try
        {
            // Logs the request and model ids before the model is added, so they are recorded even
            // if the add fails.
            ControleurETL.AppendLog(request.IdRequest, request.IdModele);
            return await Task.FromResult<RetourAvecErreurProto>((ControleurETL.GetSession(context.GetCleSession())?.EngineETL.AjouterModele(request.IdRequest, request.Nom, request.Modele.ToGroupePersistantBinaire(), request.IdModele, request.IdConnexion)).ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    /// <summary>
    /// Permet d'ajouter un OneDrive.
    /// </summary>
    /// <param name="ajouterOneDriveRequest">
    /// Les informations du OneDrive à ajouter.
    /// </param>
    /// <param name="context">
    /// Le contexte.
    /// </param>
    /// <returns>
    /// Un <see cref="RetourAvecErreurProto"/> pour indiquer si l'ajout s'est bien passé.
    /// </returns>
    public override async Task<RetourAvecErreurProto> AjouterOneDrive(AjouterOneDriveRequest ajouterOneDriveRequest, ServerCallContext context)
    {
        try
        {
            return await Task.FromResult<RetourAvecErreurProto>((ControleurETL.GetSession(context.GetCleSession())?.EngineETL.AjouterOneDrive(ajouterOneDriveRequest.OneDrive.ToGroupePersistantBinaire())).ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    /// <summary>
    /// Permet de preparer l'execution d'un ETL.
    /// </summary>
    /// <param name="preparerETLRequest">
    /// Le paramètre de la requête pour préparer. Note qu'il existe aussi LancerETL
    /// qui fait la même chose mais en plus, lancer directement.
    /// </param>
    /// <param name="context">
    /// Le contexte l'appel.
    /// </param>
    /// <returns>
    /// Le response.
    /// </returns>
    public override async Task<PreparerETLResponse> PreparerETL(PreparerETLRequest preparerETLRequest, ServerCallContext context)
    {
        try
        {
            PreparerETLResponse preparerETLResponse;
            // An error from the prepare call is returned as is. Otherwise the response lists the state
            // tokens of every running ETL from ControleurETL, not only the ETLs named in this
            // request.
            var retourPreparer = ControleurETL.GetSession(context.GetCleSession())?.EngineETL.PreparerETL(preparerETLRequest.IdETL.ToListString());
            if (retourPreparer != null && retourPreparer.TryGetErreurProto(out RetourAvecErreurProto? erreurPreparerProto))
            {
                return await Task.FromResult<PreparerETLResponse>(new PreparerETLResponse { Erreur = erreurPreparerProto });
            }

            RetourAvecErreur<List<MyKernel.BI.Service.JetonEtatTraitement>>? listeJetonEtatTraitement =
                RetourAvecErreurHelper.Create
                (
                    ControleurETL.GetRunningEtls()
                    .Select<EtlRunContext, MyKernel.BI.Service.JetonEtatTraitement>(e => e.EngineETL.JetonEtatTraitement)
                    .ToList()
                );

            if (listeJetonEtatTraitement.TryGetErreurProto(out RetourAvecErreurProto? erreurProto))
            {
                preparerETLResponse = new PreparerETLResponse { Erreur = erreurProto };
            }
            else
            {
                preparerETLResponse = new PreparerETLResponse { ListeJetonEtatTraitement = new ListeJetonEtatTraitementProto() };
                // Each converted token is copied into the repeated field because protobuf repeated
                // fields have no setter.
                listeJetonEtatTraitement.Retour.ToProto().ForEach(e => preparerETLResponse.ListeJetonEtatTraitement.JetonEtatTraitement.Add(e));
            }

            return await Task.FromResult<PreparerETLResponse>(preparerETLResponse);
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<PreparerETLResponse>(new PreparerETLResponse { Erreur = exception.ToProto() });
        }
    }

    /// <summary>
    /// Permet de lancer l'ETL asynchonement. Même s'il ne parrallelise pas.
    /// </summary>
    /// <param name="request">
    /// Le paramètre de la requête.
    /// </param>
    /// <param name="context">
    /// Le contexte l'appel.
    /// </param>
    /// <returns>
    /// Le response.
    /// </returns>
    public override async Task<RetourAvecErreurProto> LancerETLAsync(IdRequestETLProto request, ServerCallContext context)
    {
        try
        {
            // Blocks on .Result until StartEtl finishes. A fault there surfaces as an
            // AggregateException, which the catch below logs and converts.
            return await Task.FromResult<RetourAvecErreurProto>(ControleurETL.StartEtl(request.Id, context.GetCleSession()).Result.ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    /// <summary>
    /// Returns null when no session exists for the key, despite the Task return type. Callers that
    /// await the result must handle null.
    /// </summary>
    internal Task<RetourAvecErreur> LancerEtlForSession(int idETL, CleSession cleSession)
    {
        // The message is passed as a lambda so the string is built only if this level is logged.
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => "idETL: " + idETL);
        return ControleurETL.GetSession(cleSession)?.EngineETL.LancerETLAsync(idETL);
    }

    /// <summary>
    /// Permet de lancer la mise à jour de l'index.
    /// </summary>
    /// <param name="request">
    /// Le paramètre de la requête.
    /// </param>
    /// <param name="context">
    /// Le contexte l'appel.
    /// </param>
    /// <returns>
    /// Le response.
    /// </returns>
    public override async Task<RetourAvecErreurProto> LancerMiseAJourIndex(IdRequestETLProto request, ServerCallContext context)
    {
        try
        {
            // Unlike start, pause, resume and cancel, the index update goes through LaunchEtl
            // synchronously, with no Task to wait on.
            return await Task.FromResult<RetourAvecErreurProto>(ControleurETL.LaunchEtl(request.Id, context.GetCleSession()).ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    internal RetourAvecErreur LancerMiseAJourIndexForSession(int idProcesus, CleSession cleSession)
    {
        return ControleurETL.GetSession(cleSession)?.EngineETL.LancerMiseAJourIndex(idProcesus);
    }

    /// <summary>
    /// Permet de mettre en pause l'ETL.
    /// </summary>
    /// <param name="request">
    /// Le paramètre de la requête.
    /// </param>
    /// <param name="context">
    /// Le contexte l'appel.
    /// </param>
    /// <returns>
    /// Le response.
    /// </returns>
    public override async Task<RetourAvecErreurProto> PauseETL(IdRequestETLProto request, ServerCallContext context)
    {
        try
        {
            CleSession cleSession = context.GetCleSession();
            EtlCallBackWriter? session = ControleurETL.GetSession(cleSession);
            // Pause takes both the session token and the session key. A missing session passes a
            // null token through to PauseEtl.
            return await Task.FromResult<RetourAvecErreurProto>(ControleurETL.PauseEtl(request.Id, session?.Jeton, cleSession).Result.ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    internal Task<RetourAvecErreur> PauseEtlForSession(int idETL, CleSession cleSession)
    {

        return ControleurETL.GetSession(cleSession)?.EngineETL.PauseETL(idETL);
    }

    /// <summary>
    /// Permet de reprendre l'ETL.
    /// </summary>
    /// <param name="request">
    /// Le paramètre de la requête.
    /// </param>
    /// <param name="context">
    /// Le contexte l'appel.
    /// </param>
    /// <returns>
    /// Le response.
    /// </returns>
    public override async Task<RetourAvecErreurProto> ReprendreETL(IdRequestETLProto request, ServerCallContext context)
    {
        try
        {
            CleSession cleSession = context.GetCleSession();
            EtlCallBackWriter? session = ControleurETL.GetSession(cleSession);
            // Mirrors PauseETL: it blocks on the controller task and passes the token and the key.
            return await Task.FromResult<RetourAvecErreurProto>(ControleurETL.ResumeEtl(request.Id, session?.Jeton, cleSession).Result.ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    internal Task<RetourAvecErreur> ReprendreEtlForSession(int idETL, CleSession cleSession)
    {
        return ControleurETL.GetSession(cleSession)?.EngineETL.ReprendreETL(idETL);
    }

    /// <summary>
    /// Permet d'annuler l'ETL.
    /// </summary>
    /// <param name="request">
    /// Le paramètre de la requête.
    /// </param>
    /// <param name="context">
    /// Le contexte l'appel.
    /// </param>
    /// <returns>
    /// Le response.
    /// </returns>
    public override async Task<RetourAvecErreurProto> AnnulerETL(IdRequestETLProto request, ServerCallContext context)
    {
        try
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => "idETL: " + request.Id);
            EtlCallBackWriter? session = ControleurETL.GetSession(context.GetCleSession());
            // Cancel passes only the token, not the session key. The engine is then resolved by
            // ControleurETL rather than from this session.
            return await Task.FromResult<RetourAvecErreurProto>(ControleurETL.CancelEtl(request.Id, session?.Jeton).Result.ToProto());
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(exception).ToProto());
        }
    }

    /// <summary>
    /// Works on an engine handed in directly rather than one found by session key. A null engine
    /// yields a null task.
    /// </summary>
    internal Task<RetourAvecErreur> AnnulerEtlOnSimpleEtl(int idETL, IETLSimple engine)
    {
        EnumLogHelper.Ecrire(EnumJournalDiagnostic.Debug, () => "idETL: " + idETL);
        return engine?.AnnulerETL(idETL);
    }

    /// <summary>
    /// Reports the operations in progress for this session's engine only. A response carries either
    /// Erreur or ListeJetonEtatTraitement.
    /// </summary>
    public override async Task<IsOperationEnCoursETLResponse> IsOperationEnCours(Empty request, ServerCallContext context)
    {
        try
        {
            RetourAvecErreur<OperationsEnCours>? retourAvecErreur = ControleurETL.GetSession(context.GetCleSession())?.EngineETL.IsOperationEnCours();
            return await Task.FromResult<IsOperationEnCoursETLResponse>
            (
                retourAvecErreur.TryGetErreurProto<OperationsEnCours>(out RetourAvecErreurProto? retourErreurProto)
                ?
                new IsOperationEnCoursETLResponse { Erreur = retourErreurProto }
                :
                new IsOperationEnCoursETLResponse { ListeJetonEtatTraitement = retourAvecErreur.Retour.ToProto() }
            );
        }
        catch (Exception exception)
        {
            Journal.EcrireException(exception);
            return await Task.FromResult<IsOperationEnCoursETLResponse>(new IsOperationEnCoursETLResponse { Erreur = exception.ToProto() });
        }
    }

    /// <summary>
    /// Looks up the session by token instead of by call context, for callers that have no
    /// ServerCallContext. Returns null if no session holds that token.
    /// </summary>
    internal static RetourAvecErreur<OperationsEnCours> GetOperationsEnCoursForToken(Jeton jeton) =>
        ControleurETL.FindSessionByToken(jeton)?.EngineETL.IsOperationEnCours();
    #endregion
}
