/*
 * Exposes expedition operations over gRPC by passing each call on to a per-session
 * IExpeditionSimple held by ExpeditionRegistry. Most handlers read the session key from the call
 * context with GetCleSession, find the session's expedition, call it, and turn the
 * RetourAvecErreur result into its proto form. Exceptions are written to Journal and returned as
 * an error proto or an Empty response, so handlers that catch rarely fail at the gRPC level.
 * AbonnerEcouteur keeps a server stream registered in the registry for as long as the client keeps
 * the call open. The nested CallBackHandler passes expedition events back to the registry's
 * Notifier methods.
 */
using Grpc.Core;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Moteur.MyEnum;
using MyKernel.BI.Service;
using MyKernel.RPC.Client.Converters;
using MyMessenger.BI.Service;
using MyMessenger.BI.Service.Interface;
using MyMessenger.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyServer.RPC.ServiceExpedition
{
  public sealed class ServiceExpeditionServeur : ExpeditionService.ExpeditionServiceBase
  {
    /// <summary>
    /// Set at the start of each handler that uses it, from that call's own session, and read only
    /// after that assignment. It carries no meaning from one call to the next.
    /// </summary>
    private IExpeditionSimple expedition;

    public ServiceExpeditionServeur()
    {
    }

    /// <summary>
    /// Registers a session for the caller's key with the converted token and the IsPourExpedition
    /// flag. The client gets Empty whether or not registration succeeded, because a failure is only
    /// written to the journal.
    /// </summary>
    public override Task<Empty> InitialiserExpeditionSimple(InitialiserExpeditionSimpleRequest initialiserRequest, ServerCallContext context)
    {
      try
      {
        Jeton jeton = initialiserRequest.Jeton.ToJeton();
        CleSession cleSession = context.GetCleSession();
        // No stream and no callback are given here; a response stream is attached later through
        // ExpeditionRegistry.Abonner when the client calls AbonnerEcouteur.
        ExpeditionRegistry.Initialiser(cleSession, jeton, initialiserRequest.IsPourExpedition, (IServerStreamWriter<CallBackResponseExpedition>) null, (IServiceExpeditionCallBack) null);
        return Task.FromResult<Empty>(new Empty());
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<Empty>(new Empty());
      }
    }

    /// <summary>
    /// Unlike the other handlers this one has no try/catch, so an exception during lookup reaches
    /// the client as a failed call.
    /// </summary>
    public override Task<GetVersionResponse> GetVersion(Empty request, ServerCallContext context)
    {
      this.expedition = ServiceExpeditionServeur.GetExpedition(context);
      return Task.FromResult<GetVersionResponse>(new GetVersionResponse()
      {
        InfoVersion = this.expedition?.GetVersion()
      });
    }

    /// <summary>
    /// A server-streaming call that gives the client's response stream to the registry, which is
    /// where expedition events are written. The stream stays usable only while this method has not
    /// returned.
    /// </summary>
    public override async Task AbonnerEcouteur(Empty request, IServerStreamWriter<CallBackResponseExpedition> responseStream, ServerCallContext context)
    {
      try
      {
        CleSession cleSession = context.GetCleSession();
        ExpeditionRegistry.Abonner(cleSession, responseStream);
        // Returning would end the stream, so the handler waits here until the client cancels or
        // disconnects, and only then unregisters the session's listener.
        await MyGrpcHelper.AwaitCancellation(context.CancellationToken);
        ExpeditionRegistry.Desabonner(context.GetCleSession());
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
      }
    }

    /// <summary>
    /// Unsubscribes in two steps: first the session's expedition, then the registry entry for the
    /// same key that AbonnerEcouteur created.
    /// </summary>
    public override Task<Empty> Desabonner(Empty request, ServerCallContext context)
    {
      try
      {
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        this.expedition?.Desabonner();
        ExpeditionRegistry.Desabonner(context.GetCleSession());
        return Task.FromResult<Empty>(new Empty());
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<Empty>(new Empty());
      }
    }

    public override Task<InitialiserExpeditionResponse> InitialiserExpedition(InitialiserExpeditionRequest request, ServerCallContext context)
    {
      try
      {
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        // The token stored with the session is used, not one from the request. It is null when no
        // session matches the key.
        Jeton jeton = ExpeditionRegistry.GetSession(context.GetCleSession())?.GetJeton();
        (int idExpedition, GroupePersistantBinaire gpConfiguration, GroupePersistantBinaire gpInfoCompte) tuple = ExpeditionRegistry.PreparerExpedition(request.IdExpedition, request.GpConfiguration.ToGroupePersistantBinaire(), request.GpInfoCompte.ToGroupePersistantBinaire(), jeton, request.SchedulesId, request.SchedulesName, this.expedition);
        // The start time is a protobuf Timestamp. ToDateTime gives UTC and ToLocalTime shifts it
        // to the server's zone, so 10:00 UTC becomes 12:00 on a UTC+2 server. A missing timestamp
        // becomes a null DateTime?. If AuditGuid is not a well-formed GUID string, the Guid
        // constructor throws and the catch returns that as Erreur.
        RetourAvecErreur<int> toReturn = this.expedition?.InitialiserExpedition(tuple.idExpedition, request.Parallelisation.ToEnumParallelisation(), tuple.gpConfiguration, tuple.gpInfoCompte, request.ServeurSmtpDico.ToGroupePersistantBinaire(), request.IdentifiantConnexionDico.ToGroupePersistantBinaire(), request.CheminCenter, request.LauncherId, request.SchedulesId, request.SchedulesName, request.SchedulesStartDateTime != null ? new DateTime?(request.SchedulesStartDateTime.ToDateTime().ToLocalTime()) : new DateTime?(), request.CheminLogErreurSecondaire, request.IsAvecBOM, jeton, new Guid(request.AuditGuid));
        RetourAvecErreurProto proto;
        // The response carries either Erreur, when the result holds an error, or the IdExpedition
        // from Retour.
        return toReturn.TryGetErreurProto<int>(out proto) ? Task.FromResult<InitialiserExpeditionResponse>(new InitialiserExpeditionResponse()
        {
          Erreur = proto
        }) : Task.FromResult<InitialiserExpeditionResponse>(new InitialiserExpeditionResponse()
        {
          IdExpedition = toReturn.Retour
        });
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<InitialiserExpeditionResponse>(new InitialiserExpeditionResponse()
        {
          Erreur = ex.ToProto()
        });
      }
    }

    public override Task<RetourAvecErreurProto> AjouterServeurFTP(AjouterServeurFTPRequest request, ServerCallContext context)
    {
      try
      {
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        // If no expedition is found, the whole ?. chain short-circuits, including ToProto, and the
        // task result is null.
        return Task.FromResult<RetourAvecErreurProto>(this.expedition?.AjouterServeurFTP(request.ServeurFtpDico.ToGroupePersistantBinaire()).ToProto());
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        // Any exception is wrapped in a RetourAvecErreur with the flag true, then converted, so
        // the client gets an error proto in place of a gRPC fault.
        return Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(ex, true, (string) null).ToProto());
      }
    }

    public override Task<RetourAvecErreurProto> AjouterOneDrive(AjouterOneDriveRequest request, ServerCallContext context)
    {
      try
      {
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        return Task.FromResult<RetourAvecErreurProto>(this.expedition?.AjouterOneDrive(request.OneDrive.ToGroupePersistantBinaire()).ToProto());
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(ex, true, (string) null).ToProto());
      }
    }

    public override Task<RetourAvecErreurProto> AjouterDiffusionExpedition(AjouterDiffusionExpeditionRequest request, ServerCallContext context)
    {
      try
      {
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        // The repeated Parents field is copied into a new List<string> before it is passed to
        // AjouterDiffusion.
        return Task.FromResult<RetourAvecErreurProto>(this.expedition?.AjouterDiffusion(request.Nom, request.DiffusionDico.ToGroupePersistantBinaire(), new List<string>((IEnumerable<string>) request.Parents), request.IsSimulation).ToProto());
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<RetourAvecErreurProto>(new RetourAvecErreur(ex, true, (string) null).ToProto());
      }
    }

    /// <summary>
    /// Blocks on the registry task with .Result instead of awaiting it, so any failure inside the
    /// task arrives wrapped in an AggregateException.
    /// </summary>
    public override async Task<RetourAvecErreurProto> LancerAsync(LancerAsyncRequest request, ServerCallContext context)
    {
      try
      {
        return ExpeditionRegistry.LancerAsync(request.IdExpedition, context.GetCleSession()).Result.ToProto();
      }
      catch (Exception ex)
      {
        // A launch whose task was cancelled shows up as an AggregateException whose InnerException
        // is a TaskCanceledException. It is reported as success and is not written to the journal.
        if (ex.InnerException is TaskCanceledException)
          return RetourAvecErreur.OperationReussie.ToProto();
        Journal.EcrireException(ex, (string) null);
        return new RetourAvecErreur(ex, true, (string) null).ToProto();
      }
    }

    /// <summary>
    /// Returns a null reference, not a task, when the session or its expedition is missing, so
    /// callers must check for null before awaiting.
    /// </summary>
    internal Task<RetourAvecErreur> LancerAsyncBySession(int idExpedition, CleSession cleSession)
    {
      return ExpeditionRegistry.GetSession(cleSession)?.GetExpedition()?.LancerAsync(idExpedition);
    }

    public override async Task<RetourAvecErreurProto> Pause(IdRequestExpeditionProto request, ServerCallContext context)
    {
      try
      {
        // Unlike Reprendre, this passes a null Jeton and no session key, so the registry is not
        // given the caller's identity. .Result blocks this thread until the pause completes.
        return ExpeditionRegistry.Pause(request.IdExpedition, request.IdDiffusion, (Jeton) null).Result.ToProto();
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return new RetourAvecErreur(ex, true, (string) null).ToProto();
      }
    }

    /// <summary>
    /// Calls Pause on the expedition it is given without a null check, so the caller must pass a
    /// non-null expedition.
    /// </summary>
    internal Task<RetourAvecErreur> InvokePause(int idExpedition, string idDiffusion, IExpeditionSimple expeditionSimple)
    {
      return expeditionSimple.Pause(idExpedition, idDiffusion);
    }

    public override async Task<RetourAvecErreurProto> Reprendre(IdRequestExpeditionProto request, ServerCallContext context)
    {
      try
      {
        // Passes the caller's session key, which the registry can use to resolve the expedition
        // through InvokeResume.
        return ExpeditionRegistry.Reprendre(request.IdExpedition, request.IdDiffusion, context.GetCleSession()).Result.ToProto();
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return new RetourAvecErreur(ex, true, (string) null).ToProto();
      }
    }

    /// <summary>
    /// Resolves the expedition from the session key. The result is null if either lookup finds
    /// nothing.
    /// </summary>
    internal Task<RetourAvecErreur> InvokeResume(int idExpedition, string idDiffusion, CleSession cleSession)
    {
      return ExpeditionRegistry.GetSession(cleSession)?.GetExpedition()?.Reprendre(idExpedition, idDiffusion);
    }

    public override async Task<RetourAvecErreurProto> Annuler(IdRequestExpeditionProto request, ServerCallContext context)
    {
      try
      {
        // Like Pause, this passes a null Jeton and blocks on the registry task with .Result.
        return ExpeditionRegistry.Annuler(request.IdExpedition, request.IdDiffusion, (Jeton) null).Result.ToProto();
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return new RetourAvecErreur(ex, true, (string) null).ToProto();
      }
    }

    /// <summary>
    /// Has the same precondition as InvokePause: expeditionSimple must not be null.
    /// </summary>
    internal Task<RetourAvecErreur> InvokeCancel(int idExpedition, string idDiffusion, IExpeditionSimple expeditionSimple)
    {
      return expeditionSimple.Annuler(idExpedition, idDiffusion);
    }

    /// <summary>
    /// Reads ids across the whole registry. The call context is not used, so the result does not
    /// depend on the caller's session.
    /// </summary>
    public override Task<ExpeditionIdPrecedentesResponse> ExpeditionIdPrecedentes(Empty request, ServerCallContext context)
    {
      try
      {
        RetourAvecErreur<List<int>> retourAvecErreur = ExpeditionRegistry.IdExpeditionsPrecedentes();
        RetourAvecErreurProto proto;
        // Either Erreur or the converted id list is set, never both.
        return retourAvecErreur.TryGetErreurProto<List<int>>(out proto) ? Task.FromResult<ExpeditionIdPrecedentesResponse>(new ExpeditionIdPrecedentesResponse()
        {
          Erreur = proto
        }) : Task.FromResult<ExpeditionIdPrecedentesResponse>(new ExpeditionIdPrecedentesResponse()
        {
          ListeIdExpedition = retourAvecErreur.Retour.ToProto()
        });
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<ExpeditionIdPrecedentesResponse>(new ExpeditionIdPrecedentesResponse()
        {
          Erreur = ex.ToProto()
        });
      }
    }

    public override Task<RetourWelcomeFTPProto> TesterConnexionFTP(TesterConnexionFTPRequest request, ServerCallContext context)
    {
      try
      {
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        // Copies the field into a local so that the null check and the call below use the same
        // reference.
        IExpeditionSimple expedition = this.expedition;
        RetourWelcomeFTPProto retourWelcomeFtpProto;
        if (expedition == null)
        {
          retourWelcomeFtpProto = (RetourWelcomeFTPProto) null;
        }
        else
        {
          retourWelcomeFtpProto = expedition.TesterConnexionFTP(request.Serveur.ToGroupePersistantBinaire()).ToProto();
        }
        return Task.FromResult<RetourWelcomeFTPProto>(retourWelcomeFtpProto);
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        // Failures are returned as a RetourWelcomeFTP built from the exception, which matches this
        // RPC's response type.
        return Task.FromResult<RetourWelcomeFTPProto>(new RetourWelcomeFTP(ex, true).ToProto());
      }
    }

    public override Task<ListDirectoryFTPResponse> ListDirectoryFTP(ListDirectoryFTPRequest request, ServerCallContext context)
    {
      try
      {
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        RetourAvecErreur<List<string>> retourAvecErreur = this.expedition?.ListDirectoryFTP(request.Serveur.ToGroupePersistantBinaire(), request.CheminDossier);
        RetourAvecErreurProto proto;
        // An error result fills Erreur; otherwise the directory entries in Retour are converted to
        // the FTP listing proto.
        return retourAvecErreur.TryGetErreurProto<List<string>>(out proto) ? Task.FromResult<ListDirectoryFTPResponse>(new ListDirectoryFTPResponse()
        {
          Erreur = proto
        }) : Task.FromResult<ListDirectoryFTPResponse>(new ListDirectoryFTPResponse()
        {
          ListDirectoryFTP = retourAvecErreur.Retour.ToListDirectoryFTPProto()
        });
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<ListDirectoryFTPResponse>(new ListDirectoryFTPResponse()
        {
          Erreur = ex.ToProto()
        });
      }
    }

    public override async Task<LancerAnalyseContenuFichierResponse> LancerAnalyseContenuFichier(LancerAnalyseContenuFichierRequest request, ServerCallContext context)
    {
      // The work runs on the thread pool. Task.Run with an async delegate unwraps to the inner
      // result. The call's cancellation token stops the delegate from starting if the call is
      // already cancelled.
      return await Task.Run<LancerAnalyseContenuFichierResponse>((Func<Task<LancerAnalyseContenuFichierResponse>>) (async () =>
      {
        try
        {
          // The connection identifiers are converted first, so a conversion failure ends in the
          // catch before any lookup.
          GroupePersistantBinaire gpidentifiantConnexion = request.GpIdentifiantConnexion.ToGroupePersistantBinaire();
          Jeton jeton = ExpeditionRegistry.GetSession(context.GetCleSession())?.GetJeton();
          this.expedition = ServiceExpeditionServeur.GetExpedition(context);
          // The analysis is given the ids of earlier expeditions for this token, the literal true,
          // and the call's cancellation token so a client disconnect can stop it. If no expedition
          // is found, awaiting the null result throws a NullReferenceException, which the catch
          // turns into an error response.
          RetourAvecListErreur<ScanInfoClasseur> retourAvecListErreur = await this.expedition?.LancerAnalyseContenuFichier(request.DossierDiffusion, request.Fichier.ToGroupePersistantBinaire(), request.IdentifiantLangue, request.IsExport, ExpeditionRegistry.ListeIdExpeditionsPrecedentes(jeton), jeton, gpidentifiantConnexion, true, context.CancellationToken);
          // A non-null result that was not successful is returned as every RetourAvecErreur in
          // Erreurs, each converted to proto in order.
          if (retourAvecListErreur != null && !((RetourAvecListErreur) retourAvecListErreur).IsOperationReussie)
            return new LancerAnalyseContenuFichierResponse()
            {
              Erreur = new RetourAvecListErreurProto() { Erreurs = { (IEnumerable<RetourAvecErreurProto>) ((RetourAvecListErreur) retourAvecListErreur).Erreurs.Select<RetourAvecErreur, RetourAvecErreurProto>((Func<RetourAvecErreur, RetourAvecErreurProto>) (ex => ex.ToProto())) } }
            };
          // On success each field of the ScanInfoClasseur is copied into its proto. The Attributs
          // strings are added through the repeated field's collection initializer.
          return new LancerAnalyseContenuFichierResponse()
          {
            Result = new ScanInfoClasseurProto()
            {
              ErreursExtensions = retourAvecListErreur.Retour.ErreursExtensions.ToProto(),
              NombreElementsObsoletes = retourAvecListErreur.Retour.NombreElementsObsoletes,
              HasInside = retourAvecListErreur.Retour.HasInside,
              ModelesEtChampsUtilised = retourAvecListErreur.Retour.ModelesEtChampsUtilised.ToProto(),
              Attributs = { (IEnumerable<string>) retourAvecListErreur.Retour.Attributs }
            }
          };
        }
        catch (Exception ex)
        {
          Journal.EcrireException(ex, (string) null);
          // A single exception becomes a one-element error list, matching the list shape of the
          // failure branch above.
          return new LancerAnalyseContenuFichierResponse()
          {
            Erreur = new RetourAvecListErreurProto() { Erreurs = { ex.ToProto() } }
          };
        }
      }), context.CancellationToken);
    }

    /// <summary>
    /// The same flow as the file analysis, but it runs synchronously and passes the request's
    /// Fichier without conversion.
    /// </summary>
    public override Task<CompterNombreGrapheAvecProblemeDiffusionResponse> CompterNombreGrapheAvecProblemeDiffusion(CompterNombreGrapheAvecProblemeDiffusionRequest request, ServerCallContext context)
    {
      try
      {
        Jeton jeton = ExpeditionRegistry.GetSession(context.GetCleSession())?.GetJeton();
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        // The previous expedition ids are computed for the session token before the count is
        // requested.
        RetourAvecListErreur<int> erreurPreparation = this.expedition?.CompterNombreGrapheAvecProblemeDiffusion(request.DossierDiffusion, request.Fichier, request.IdentifiantLangue, ExpeditionRegistry.ListeIdExpeditionsPrecedentes(jeton), jeton);
        if (erreurPreparation != null && !((RetourAvecListErreur) erreurPreparation).IsOperationReussie)
          return Task.FromResult<CompterNombreGrapheAvecProblemeDiffusionResponse>(new CompterNombreGrapheAvecProblemeDiffusionResponse()
          {
            Erreur = new RetourAvecListErreurProto() { Erreurs = { (IEnumerable<RetourAvecErreurProto>) ((RetourAvecListErreur) erreurPreparation).Erreurs.Select<RetourAvecErreur, RetourAvecErreurProto>((Func<RetourAvecErreur, RetourAvecErreurProto>) (ex => ex.ToProto())) } }
          });
        // On success Result holds the count from Retour.
        return Task.FromResult<CompterNombreGrapheAvecProblemeDiffusionResponse>(new CompterNombreGrapheAvecProblemeDiffusionResponse()
        {
          Result = erreurPreparation.Retour
        });
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<CompterNombreGrapheAvecProblemeDiffusionResponse>(new CompterNombreGrapheAvecProblemeDiffusionResponse()
        {
          Erreur = new RetourAvecListErreurProto() { Erreurs = { ex.ToProto() } }
        });
      }
    }

    public override Task<IsOperationEnCoursExpeditionResponse> IsOperationEnCours(Empty request, ServerCallContext context)
    {
      try
      {
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        RetourAvecErreur<OperationsEnCours> operationsEnCours = this.expedition?.IsOperationEnCours();
        RetourAvecErreurProto proto;
        // Either Erreur or the per-token processing states from Retour is set.
        IsOperationEnCoursExpeditionResponse resultat = operationsEnCours.TryGetErreurProto<OperationsEnCours>(out proto) ? new IsOperationEnCoursExpeditionResponse()
        {
          Erreur = proto
        } : new IsOperationEnCoursExpeditionResponse()
        {
          ListeJetonEtatTraitement = operationsEnCours.Retour.ToProto()
        };
        return Task.FromResult<IsOperationEnCoursExpeditionResponse>(resultat);
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<IsOperationEnCoursExpeditionResponse>(new IsOperationEnCoursExpeditionResponse()
        {
          Erreur = ex.ToProto()
        });
      }
    }

    /// <summary>
    /// Looks the session up by token instead of by session key. Unlike the other lookups,
    /// GetExpedition is called without ?., so only a missing session makes the result null.
    /// </summary>
    internal static RetourAvecErreur<OperationsEnCours> GetOperationsInProgress(Jeton jeton)
    {
      return ExpeditionRegistry.GetSession(jeton)?.GetExpedition().IsOperationEnCours();
    }

    /// <summary>
    /// Closes the session's expedition first and then closes the registry session for the same key.
    /// As with Desabonner, failures are logged and Empty is returned.
    /// </summary>
    public override Task<Empty> Fermer(Empty request, ServerCallContext context)
    {
      try
      {
        this.expedition = ServiceExpeditionServeur.GetExpedition(context);
        this.expedition?.Fermer();
        ExpeditionRegistry.Fermer(context.GetCleSession());
        return Task.FromResult<Empty>(new Empty());
      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex, (string) null);
        return Task.FromResult<Empty>(new Empty());
      }
    }

    /// <summary>
    /// Finds the caller's expedition through its session key. The result is null when no session is
    /// registered or the session has no expedition.
    /// </summary>
    private static IExpeditionSimple GetExpedition(ServerCallContext context)
    {
      return ExpeditionRegistry.GetSession(context.GetCleSession())?.GetExpedition();
    }

    /// <summary>
    /// Receives expedition events and forwards each one unchanged to the matching
    /// ExpeditionRegistry notification. It keeps no state of its own.
    /// </summary>
    internal sealed class CallBackHandler : IServiceExpeditionCallBack
    {
      public CallBackHandler()
      {
      }

      /// <summary>
      /// Progress reports carry the current index, total and error count, and the registry can pass
      /// them on to subscribed listeners.
      /// </summary>
      public void CallBack_EtatExpedition(int idExpedition, string idDiffusion, EnumEtatProgression etat, int indexCourant, int nombreTotal, int nombreErreurs, string libelle, string detail, int? idTache, string information, Jeton jeton)
      {
        ExpeditionRegistry.NotifierEtatExpedition(idExpedition, idDiffusion, etat, indexCourant, nombreTotal, nombreErreurs, libelle, detail, idTache, information, jeton);
      }

      public void CallBack_LancerExpedition(int idExpedition, string nom, Jeton jeton, DateTime dateDebut, string launcherId)
      {
        ExpeditionRegistry.NotifierLancerExpedition(idExpedition, nom, jeton, dateDebut, launcherId);
      }

      /// <summary>
      /// The end-of-expedition notification goes out before the expedition is removed from the
      /// registry, so the entry still exists while listeners are notified.
      /// </summary>
      public void CallBack_ExpeditionTermined(int idExpedition, string nom, Jeton jeton)
      {
        ExpeditionRegistry.NotifierExpeditionTerminee(idExpedition, nom, jeton);
        ExpeditionRegistry.RetirerExpedition(idExpedition);
      }

      public void CallBack_LancerDiffusion(int idExpedition, string idDiffusion, DateTime dateDebut, string nom, Jeton jeton, string launcherId)
      {
        ExpeditionRegistry.NotifierLancerDiffusion(idExpedition, idDiffusion, dateDebut, nom, jeton, launcherId);
      }

      /// <summary>
      /// Completion of a single diffusion is only notified; unlike expedition completion, nothing
      /// is removed from the registry.
      /// </summary>
      public void CallBack_DiffusionTermined(int idExpedition, string idDiffusion, EnumEtatProgression etat, string message, Jeton jeton)
      {
        ExpeditionRegistry.NotifierDiffusionTerminee(idExpedition, idDiffusion, etat, message, jeton);
      }
    }
  }
}
