/*
 * Forwards console administration requests to a remote gRPC ConsoleService and turns each reply
 * into the local IConsoleSimple results. The constructor builds the channel and the generated
 * client once. Each public method then sends one unary request and converts the reply; on any
 * exception it hands the exception to Journal.EcrireException and returns an error result, false
 * or null instead of throwing. Initialiser must run first to open a server stream, and
 * TraiterCallBack dispatches that stream's messages to the IServiceConsoleCallBack given to the
 * constructor. Deconnecter cancels that stream through the shared token source before telling the
 * server to disconnect.
 */
using System;
using System.Collections.Generic;
using MyException.FW.Classe;
using GalroVik.FW.Helper;
using static MyCore.FW.Helper.ProfilHelper;
using System.Collections.Concurrent;
using Grpc.Core;
using Grpc.Net.Client;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using MyKernel.BI.Service;
using System.Security.Principal;
using MyServer.RPC.Converters;
using MyKernel.RPC.Client.Converters;


namespace MyServer.RPC
{
  /// <summary>
  /// The client and the callback target are fixed at construction. The stream call and its token
  /// source are set by each AbonnerCallback run and read later by TraiterCallBack and Deconnecter.
  /// </summary>
  public sealed class ServiceConsoleGRPC : IConsoleSimple
  {
    // - Interface privée - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
    private readonly TelbeZa.RPC.ConsoleService.ConsoleServiceClient _service;
    /// <summary>
    /// Holds the server-streaming call opened by AbonnerCallback, and TraiterCallBack reads its
    /// ResponseStream. It stays null until Initialiser has reached the subscription.
    /// </summary>
    private           Grpc.Core.AsyncServerStreamingCall<TelbeZa.RPC.CallBackResponseConsole> _ecouteurCallBack;
    /// <summary>
    /// Receives every decoded stream message. Its methods are invoked from TraiterCallBack on
    /// thread-pool threads, not on the thread that called Initialiser.
    /// </summary>
    private readonly IServiceConsoleCallBack _callBackInterface;
    /// <summary>
    /// Shared by the stream call, the read loop and Deconnecter. Each AbonnerCallback run replaces
    /// it, so Deconnecter cancels only the most recent subscription. It is null when no
    /// subscription was started.
    /// </summary>
    private System.Threading.CancellationTokenSource _cancelTokenSource;

    // - Constructeur - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -
    /// <summary> Constructeur de  <see cref="ServiceConsoleGRPC"/>.</summary>
    public ServiceConsoleGRPC(MyIdentity.BI.Interface.IReadOnlyConfigurationServeur configuration, IServiceConsoleCallBack callBack)
    {
      // Channel options are derived from the configuration first because the channel factory takes
      // both the configuration and these options.
      var options = MyIdentity.Service.Helper.MyGrpcClientHelper.GenererChannelOptions(configuration);

      var  channel = MyIdentity.Service.Helper.FabriqueGrpcChannel.Fabriquer(configuration, options);
      // The generated client is created once and reused by every method. The constructor invokes
      // no service method, so the first remote failure shows up in the first method called, as a
      // journaled exception.
      _service              = new TelbeZa.RPC.ConsoleService.ConsoleServiceClient(channel);
      // Stored here but not used until Initialiser starts the listener, because no stream exists
      // before that.
      _callBackInterface    = callBack;
    }

    // - Méthodes privées - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -

    // - Méthodes publiques - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - - -

    #region Gestion communication

    public void Initialiser()
    {
      // The remote Initialiser must succeed before the subscription. If it throws, AbonnerCallback
      // is skipped, the exception goes to the journal and no callbacks will arrive.
      // AbonnerCallback is async void, so Initialiser returns as soon as the read loop is handed
      // to Task.Run, and later stream failures are handled inside AbonnerCallback, not by this
      // catch.
      try
      {
        _service.Initialiser(new TelbeZa.RPC.Empty());
        AbonnerCallback();
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }

    /// <summary>
    /// Returns the InfoVersion field of the reply, or null when the call fails, so callers must
    /// treat null as an unknown version.
    /// </summary>
    public string GetVersion()
    {
      try
      {
        return _service.GetVersion(new TelbeZa.RPC.Empty()).InfoVersion;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    /// <summary>
    /// Stops the callback listener first and then asks the server to disconnect. Failures of either
    /// step are only written to the journal, and nothing is returned.
    /// </summary>
    public void Deconnecter()
    {
      try
      {
        // The token is cancelled first so the read loop ends with a Cancelled status, which
        // AbonnerCallback treats as a normal stop. The null-conditional call covers a Deconnecter
        // without an earlier subscription.
        _cancelTokenSource?.Cancel();
        // Sent even when no listener exists. If it throws, the listener is still stopped because
        // the cancellation already happened.
        _service.Deconnecter(new TelbeZa.RPC.Empty());


      }
      catch (Exception e)
      {
        Journal.EcrireException(e);

      }
    }

    /// <summary>
    /// Opens the server stream and waits on TraiterCallBack until the stream ends. As an async void
    /// method it returns nothing to its caller, so every outcome must be handled inside it.
    /// </summary>
    private async void AbonnerCallback()
    {
      try
      {
        // A fresh source is created before the call because its token goes both to the stream call
        // and to ReadAllAsync, so one Cancel stops both.
        _cancelTokenSource     = new System.Threading.CancellationTokenSource();
        //Il faut le garder pour stopper l'écouteur
        _ecouteurCallBack = _service.AbonnerEcouteur(new TelbeZa.RPC.Empty(), cancellationToken: _cancelTokenSource.Token); ;

        try
        {
          // Task.Run moves the read loop to the thread pool. The await hands control back to
          // Initialiser here, and the method resumes only when the stream completes or fails.
          await Task.Run(TraiterCallBack);
        }
        catch (Grpc.Core.RpcException e)
        {
          // A Cancelled status is the expected result of Deconnecter and returns silently. Any
          // other RpcException is rethrown to the outer catch and written to the journal.
          if (e.StatusCode != Grpc.Core.StatusCode.Cancelled)
            throw;
          //Ok, il y a eu un arrêt du call back on peut le supprimer
          return;
        }
      }
      catch (Exception e)
      {
        // Catches failures in opening the call as well as rethrown stream errors. After this the
        // listener is gone, and callbacks arrive again only after a new Initialiser.
        Journal.EcrireException(e);
      }
    }

    /// <summary>
    /// Reads messages one at a time until the server completes the stream or the token is
    /// cancelled. It routes each message by its oneof case to the matching callback method.
    /// </summary>
    private async Task TraiterCallBack()
    {
      // Each message is awaited in turn and its callback finishes before the next one is read. A
      // slow callback therefore delays the stream, but callbacks are never run concurrently by
      // this loop.
      await foreach (var response in _ecouteurCallBack.ResponseStream.ReadAllAsync(_cancelTokenSource.Token))
      {
        // A message whose case is None, or a case not listed here, matches nothing and is skipped
        // without any callback.
        switch (response.RetourCase)
        {
          case TelbeZa.RPC.CallBackResponseConsole.RetourOneofCase.Journaliser:
            _callBackInterface.CallBack_Journaliser(response.Journaliser.Message);
            break;

          case TelbeZa.RPC.CallBackResponseConsole.RetourOneofCase.AjoutProjet:
            // The group arrives in protobuf form and is converted to GroupePersistantBinaire
            // before the call. The project name and the persistence file name are passed
            // unchanged.
            _callBackInterface.CallBack_AjoutProjet(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToGroupePersistantBinaire(response.AjoutProjet.Groupe), response.AjoutProjet.NomProjet, response.AjoutProjet.NomFichierPersistance);
            break;
          case TelbeZa.RPC.CallBackResponseConsole.RetourOneofCase.SupprimerProjet:
            _callBackInterface.CallBack_SupprimerProjet(response.SupprimerProjet.NomProjet);
            break;
          case TelbeZa.RPC.CallBackResponseConsole.RetourOneofCase.EtatServeurSecondaire:
            // Both the secondary server group and its connection state are converted from their
            // protobuf forms before the callback is invoked.
            _callBackInterface.CallBack_EtatServeurSecondaire(MyKernel.RPC.Client.Converters.ConverterKernelHelper.ToGroupePersistantBinaire(response.EtatServeurSecondaire.ServeurSecondaire), response.EtatServeurSecondaire.EtatConnexion.ToEnum());
            break;
        }
      }
    }


    /// <summary>
    /// Turns the oneof reply into a RetourAvecErreur&lt;OperationsEnCours&gt;. An Erreur case
    /// becomes an error result, and a ListeJetonEtatTraitement case becomes the list of operations
    /// through OperationEnCoursHelper.
    /// </summary>
    public MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours> IsOperationsEnCours()
    {
      try
      {
        var response = _service.IsOperationsEnCours(new TelbeZa.RPC.Empty());
        switch (response.RetourCase)
        {
          // An empty oneof means the reply carries no result. The InterneException thrown here is
          // caught just below, so the caller receives an error result rather than an exception.
          case TelbeZa.RPC.IsOperationEnCoursConsoleResponse.RetourOneofCase.None:
            throw new MyCore.FW.Classe.InterneException(MessageErreurInterne);
          case TelbeZa.RPC.IsOperationEnCoursConsoleResponse.RetourOneofCase.Erreur:
            return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour<MyKernel.BI.Service.OperationsEnCours>(response.Erreur);
          case TelbeZa.RPC.IsOperationEnCoursConsoleResponse.RetourOneofCase.ListeJetonEtatTraitement:
            return MyKernel.RPC.Client.Converters.OperationEnCoursHelper.ToOperationsEnCours(response.ListeJetonEtatTraitement);
          default:
            // Covers any case value not listed above. Like the None case, it ends in the catch and
            // becomes an error result.
            throw new ArgumentOutOfRangeException();
        }
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        // Every failure, remote or local, becomes a RetourAvecErreur built from the exception with
        // the two-argument constructor.
        return new RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours>(e, true);
      }
    }

    /// <summary>
    /// The server's reply is converted directly. A local or transport failure becomes a
    /// RetourAvecErreur built with the one-argument constructor.
    /// </summary>
    public MyException.FW.Classe.RetourAvecErreur ArreterOperations()
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.ArreterOperations(new TelbeZa.RPC.Empty()));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new RetourAvecErreur(e);
      }
    }

    /// <summary>
    /// Sends IsUtilisateurConnected but reads the reply with the IsOperationEnCoursConsoleResponse
    /// cases. The answer therefore comes back as an OperationsEnCours result, built exactly as in
    /// IsOperationsEnCours.
    /// </summary>
    public MyException.FW.Classe.RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours> IsUtilisateurConnected()
    {
      try
      {

        var response = _service.IsUtilisateurConnected(new TelbeZa.RPC.Empty());
        switch (response.RetourCase)
        {
          case TelbeZa.RPC.IsOperationEnCoursConsoleResponse.RetourOneofCase.None:
            throw new MyCore.FW.Classe.InterneException(MessageErreurInterne);
          case TelbeZa.RPC.IsOperationEnCoursConsoleResponse.RetourOneofCase.Erreur:
            return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour<MyKernel.BI.Service.OperationsEnCours>(response.Erreur);
          case TelbeZa.RPC.IsOperationEnCoursConsoleResponse.RetourOneofCase.ListeJetonEtatTraitement:
            return MyKernel.RPC.Client.Converters.OperationEnCoursHelper.ToOperationsEnCours(response.ListeJetonEtatTraitement);
          default:
            throw new ArgumentOutOfRangeException();
        }

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new RetourAvecErreur<MyKernel.BI.Service.OperationsEnCours>(e, true);
      }
    }

    /// <summary>
    /// Unlike most of the project and settings methods, the error path here uses the two-argument
    /// RetourAvecErreur constructor.
    /// </summary>
    public MyException.FW.Classe.RetourAvecErreur DemanderUtilisateurDeconnecter()
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.DemanderUtilisateurDeconnecter(new TelbeZa.RPC.Empty()));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new RetourAvecErreur(e, true);
      }
    }
    #endregion

    #region Gestion des projets

    public MyException.FW.Classe.RetourAvecErreur AjouterProjet(string chemin, int? idCompte)
    {
      try
      {
        // The path and the nullable account id are copied into the request unchanged, and the
        // reply is converted to a RetourAvecErreur.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.AjouterProjet(new TelbeZa.RPC.AjouterProjetRequest()
          {
            Chemin     = chemin,
            IdCompte   = idCompte,
          }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SupprimerProjet(string nomProjet)
    {
      try
      {
        // Projects are identified by name here, while AjouterProjet takes a path.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SupprimerProjet(new TelbeZa.RPC.SupprimerProjetRequest()
        {
          NomProjet = nomProjet,
        }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur ModifierProjet(string nomProjet, string nouveauchemin)
    {
      try
      {
        // The request carries the existing project name and the new path, and no other project
        // field is sent.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.ModifierProjet(new TelbeZa.RPC.ModifierProjetRequest()
        {
          NomProjet       = nomProjet,
          NouveauChemin   = nouveauchemin,
        }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new RetourAvecErreur(e);
      }
    }

    #endregion

    #region Gestion des paramètres

    /// <summary>
    /// The settings methods below share one pattern. The value is wrapped in a request message
    /// chosen by its type (SetValueEntierRequest, SetValueStringRequest, SetValueBooleenRequest or
    /// SetPortRequest) and the reply is converted. No value is checked locally before it is sent.
    /// </summary>
    public MyException.FW.Classe.RetourAvecErreur SetNbThreadsPourETL(int value)
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetNbThreadsPourETL(new TelbeZa.RPC.SetValueEntierRequest(){Value = value}));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SetMaxAllowedMemory(int value)
    {
      try
      {
        // Uses the same integer request type as SetNbThreadsPourETL, so only the RPC method name
        // tells the two settings apart.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetMaxAllowedMemory(new TelbeZa.RPC.SetValueEntierRequest() { Value = value }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SetCheminReferenceMySystem(string value)
    {
      try
      {
        // Empty or null strings are not filtered here and are placed in the request as given.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetCheminReferenceMySystem(new TelbeZa.RPC.SetValueStringRequest() { Value = value }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SetIsJournalActiviteActif(bool value)
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetIsJournalActiviteActif(new TelbeZa.RPC.SetValueBooleenRequest() { Value = value }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SetCheminJournalActivite(string value)
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetCheminJournalActivite(new TelbeZa.RPC.SetValueStringRequest() { Value = value }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public RetourAvecErreur SetAdresseServeurCenter(string value)
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetAdresseServeurCenter(new TelbeZa.RPC.SetValueStringRequest() { Value = value }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public RetourAvecErreur SetAdresseServeurAPI(string value)
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetAdresseServeurAPI(new TelbeZa.RPC.SetValueStringRequest() { Value = value }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SetAdresseServeurAuthentification(string value)
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetAdresseServeurAuthentification(new TelbeZa.RPC.SetValueStringRequest() { Value = value }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SetServeurPourCenter(string value)
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetServeurPourCenter(new TelbeZa.RPC.SetValueStringRequest() { Value = value }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public RetourAvecErreur SetPortPourCenter(int port)
    {
      try
      {
        // Uses the dedicated SetPortRequest, as SetPort does, rather than the generic integer
        // request.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetPortPourCenter(new TelbeZa.RPC.SetPortRequest() { Port = port }));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public RetourAvecErreur SetIsSSLPourCenter(bool isSSL)
    {    
      try
      {
        // The isSSL flag travels in the generic boolean request as its Value.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetIsSSLPourCenter(new TelbeZa.RPC.SetValueBooleenRequest() { Value = isSSL }));

      }
      catch (Exception ex)
      {
        Journal.EcrireException(ex);
        return new MyException.FW.Classe.RetourAvecErreur(ex);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur ChangerLangue(MyTranslation.FW.MyEnum.EnumLangue langue)
    {
      try
      {
        // The language enum is converted to its protobuf form with ToProto before it is placed in
        // the request.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.ChangerLangue(new TelbeZa.RPC.ChangerLangueRequest(){Langue = langue.ToProto()}));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SetPort(int port)
    {
      try
      {
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetPort(new TelbeZa.RPC.SetPortRequest(){Port        = port}));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SetSSL(bool isActif, string sujet, StoreName storeName)
    {
      try
      {
        // The StoreName enum is sent as its integer value, so StoreName.My becomes 5 and
        // StoreName.Root becomes 6. The receiving side has to read the number with the same enum
        // numbering. The certificate subject is sent as a plain string.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetSSL(new TelbeZa.RPC.SetSSLRequest(){IsActif = isActif, SujetCertificat = sujet, StoreName = (int)storeName}));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    public MyException.FW.Classe.RetourAvecErreur SetIsNFR(bool isActif)
    {
      try
      {
        // Uses the generic boolean request, so the RPC method name alone selects the setting.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.SetIsNFR(new TelbeZa.RPC.SetValueBooleenRequest(){Value = isActif}));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }
    }

    #endregion

    #region Gestion des diagnostics

    public bool GetIsDiagnosticsActif()
    {
      try
      {
        // Returns the Valeur of the reply. On failure it returns false, which callers cannot tell
        // apart from a server that answers false.
        return _service.GetIsDiagnosticsActif(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return false;
      }
    }
    public void SetIsDiagnosticsActif(bool isActif)
    {
      try
      {
         // The diagnostic setters return nothing, so a failed call shows up only in the journal.
         _service.SetIsDiagnosticsActif(new TelbeZa.RPC.SetValueBooleenRequest(){Value = isActif});
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }

    public bool GetIsInsererValeurDansETL()
    {
      try
      {
        // Same rule as GetIsDiagnosticsActif: false may mean either a false value or a failed
        // call.
        return _service.GetIsInsererValeurDansETL(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return false;
      }
    }
    public void SetIsInsererValeurDansETL(bool isActif)
    {
      try
      {
         _service.SetIsInsererValeurDansETL(new TelbeZa.RPC.SetValueBooleenRequest(){Value = isActif});
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }

    /// <summary> Méthode permettan t de consulter le Garbage Collector. </summary>
    public string GetObjetConstruitGC()
    {
      try
      {
        // The GC figures come back as text exactly as the server formats them, and null means the
        // call failed.
        return _service.GetObjetConstruitGC(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    /// <summary> Méthode permettan t de consulter le Garbage Collector. </summary>
    public string GetObjetLibereGC()
    {
      try
      {
        return _service.GetObjetLibereGC(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    /// <summary> Méthode permettan t de consulter le Garbage Collector. </summary>
    public string GetObjetNonLibereGC()
    {
      try
      {
        return _service.GetObjetNonLibereGC(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    /// <summary> Méthode permettan t de consulter le Garbage Collector. </summary>
    public void ReinitialiserInstanceCompteurGC()
    {
      try
      {
        // Resets counters on the server. Since failures are only journaled, the caller cannot tell
        // whether the reset took place.
        _service.ReinitialiserInstanceCompteurGC(new TelbeZa.RPC.Empty());
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }

    public string GetElementConstruitDisposable()
    {
      try
      {
        // Like the GC getters, the disposable counters are returned as text, and null means the
        // call failed.
        return _service.GetElementConstruitDisposable(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    public string GetElementLibereDisposable()
    {
      try
      {
        return _service.GetElementLibereDisposable(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    public string GetElementNonSupprimableDisposable()
    {
      try
      {
        return _service.GetElementNonSupprimableDisposable(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    public void ReinitialiserInstanceCompteurDisposable()
    {
      try
      {
         // Returns no result, so a failed reset is visible only in the journal.
         _service.ReinitialiserInstanceCompteurDisposable(new TelbeZa.RPC.Empty());
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }

    public string GetDuree()
    {
      try
      {
        // The duration is returned as the server's string, not as a TimeSpan, and it is null on
        // failure.
        return _service.GetDuree(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    public string GetNombreAppel()
    {
      try
      {
        // The call count is also returned as text, so any numeric use requires parsing by the
        // caller.
        return _service.GetNombreAppel(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    public void ReinitialiserChronometreManager()
    {
      try
      {
         // The reset is sent with an empty request and its reply is ignored.
         _service.ReinitialiserChronometreManager(new TelbeZa.RPC.Empty());
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }

    /// <summary> Méthode permettan t de consulter le Garbage Collector. </summary>
    public void GC()
    {
      try
      {
        // Sends an empty request and ignores the reply, and failures are only journaled.
        _service.GC(new TelbeZa.RPC.Empty());
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }

    public string VoirMessages()
    {
      try
      {
        // Returns the server's message text, or null when the call fails.
        return _service.VoirMessages(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return null;
      }
    }

    public void ViderConsole()
    {
      try
      {
        // No result is returned, so callers cannot confirm that the console was emptied.
        _service.ViderConsole(new TelbeZa.RPC.Empty());
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }

    public bool GetIsMoteurCascade()
    {
      try
      {
        // On failure this returns false, the same value as a disabled setting.
        return _service.GetIsMoteurCascade(new TelbeZa.RPC.Empty()).Valeur;
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return false;
      }
    }
    public void SetIsMoteurCascade(bool isMoteurCascade)
    {
      try
      {
         _service.SetIsMoteurCascade(new TelbeZa.RPC.SetValueBooleenRequest(){Value = isMoteurCascade});
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
      }
    }

    #endregion

    #region Gestion Serveurs

    public MyException.FW.Classe.RetourAvecErreur AjouterServeur(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire serveur)
    {
      try
      {
        // The group is converted with ToProto inside the try. A conversion failure is therefore
        // caught and returned as an error result, just like a transport failure.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.AjouterServeur(new TelbeZa.RPC.AjouterServeurRequest(){Serveur = serveur.ToProto()}));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }

    }

    public MyException.FW.Classe.RetourAvecErreur RetirerServeur(string serveur)
    {
      try
      {
        // Servers are removed by a string sent in the generic string request, while AjouterServeur
        // sends the whole group.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.RetirerServeur(new TelbeZa.RPC.SetValueStringRequest(){Value = serveur}));

      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e);
      }

    }

    public RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> GetServeurConnected()
    {
      try
      {
        // The reply is converted by its own ToRetour extension into a
        // RetourAvecErreur<GroupePersistantBinaire>. Failures here use the two-argument
        // constructor.
        return _service.GetServeurConnected(new TelbeZa.RPC.Empty()).ToRetour();
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(e, true);
      }
    }

    public RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire> GetServeurSecondaires()
    {
      try
      {
        // Returned through the same ToRetour extension as GetServeurConnected, with the same
        // failure handling.
        return _service.GetServeurSecondaires(new TelbeZa.RPC.Empty()).ToRetour();
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new RetourAvecErreur<MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire>(e, true);
      }
    }

    public RetourAvecErreur TesterServeurSecondaire(MyPersistance.FW.Persistance.Classe.GroupePersistantBinaire serveur)
    {
      try
      {
        // The server to test is sent in full as a protobuf group, not by name.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.TesterServeurSecondaire(new TelbeZa.RPC.TesterServeurSecondaireRequest(){Serveur = serveur.ToProto()}));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e, true);
      }
    }

    public async Task<MyException.FW.Classe.RetourAvecErreur> TesterServeurCenter()
    {
      try
      {
        // The await sits inside the try, so a failed call still completes the Task with an error
        // result instead of faulting it.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(await _service.TesterServeurCenterAsync(new TelbeZa.RPC.Empty()));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e, true);
      }
    }

    public async Task<MyException.FW.Classe.RetourAvecErreur> TesterServeurAPI()
    {
      try
      {
        // Same asynchronous pattern as TesterServeurCenter: the exception is journaled and
        // returned as an error result.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(await _service.TesterServeurAPIAsync(new TelbeZa.RPC.Empty()));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e, true);
      }
    }

    public async Task<MyException.FW.Classe.RetourAvecErreur> TesterServeurAuthentification()
    {
      try
      {
        // Same asynchronous pattern, so awaiting this Task never throws from the remote call
        // itself.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(await _service.TesterServeurAuthentificationAsync(new TelbeZa.RPC.Empty()));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new MyException.FW.Classe.RetourAvecErreur(e, true);
      }
    }

    #endregion

    #region Gestion Log Activable

    public RetourAvecErreur<List<LogActivable>> GetListeDeLogActivable()
    {
      try
      {
        // The reply is a oneof holding either an error or the list of log settings.
        var retour = _service.GetListeDeLogActivable(new TelbeZa.RPC.Empty());

        switch (retour.RetourCase)
        {
          case TelbeZa.RPC.GetListeDeLogActivableResponse.RetourOneofCase.Erreur:
            return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour<List<LogActivable>>(retour.Erreur);
          case TelbeZa.RPC.GetListeDeLogActivableResponse.RetourOneofCase.ListeLogsActivable:
            // The repeated field is converted to a List<LogActivable> with ToValeur and wrapped
            // with the two-argument constructor.
            return new RetourAvecErreur<List<LogActivable>>(retour.ListeLogsActivable.Liste.ToValeur(), true);
          // A None case or any unlisted case throws InterneException, and the catch below turns it
          // into an error result.
          default:
            //Normalement impossible
            throw new MyCore.FW.Classe.InterneException(MessageErreurInterne);
        }
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        // On exception an error result is returned, as in the other methods.
        return new RetourAvecErreur<List<LogActivable>>(e, true);
      }
    }

    public RetourAvecErreur EnregistrerLogActivable(LogActivable logActivable)
    {
      try
      {
        // The LogActivable itself is converted to the request message with ToProto, and the reply
        // is converted like the settings methods. Failures use the two-argument constructor.
        return MyIdentity.Service.Converters.ConverterIdentityHelper.ToRetour(_service.EnregistrerLogActivable(logActivable.ToProto()));
      }
      catch (Exception e)
      {
        Journal.EcrireException(e);
        return new RetourAvecErreur(e, true);
      }

    }

    #endregion
  }
}
