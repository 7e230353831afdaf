/*
 * Client side of a remote authentication service over gRPC. Each public method builds one request
 * message from its arguments, makes one remote call, converts the reply with ToRetour and returns
 * it. Exceptions from the transport, the server or the conversion are written to the journal and
 * come back as a failure result rather than being thrown, so callers check the returned object;
 * GetVersion is the one method outside that pattern. The constructor builds one channel and stub
 * that every call shares. AbonnerCallBack opens a server stream that forwards alive and disconnect
 * events to the callback object, and Deconnecter either cancels that stream or, when it was never
 * opened, sends the server an explicit disconnect.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Grpc.Core;
using Grpc.Net.Client;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Helper;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.Service.Interface;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.BI.Classe;
using MyKernel.RPC.Client.Converters;
using TelbeZa.RPC;
using static TelbeZa.RPC.AuthentificationService;
using MyTranslation.FW;

namespace MyKernel.RPC.Client
{
    /// <summary>
    /// Handle auth gRPC
    /// </summary>
    public sealed partial class ServiceAuthentificationGRPC : IAuthentificationSimple, IAuthentificationConnection
    {
        /// <summary>
        /// Generated gRPC stub, created once in the constructor; every method, the event
        /// subscription included, sends through it and so through the same channel.
        /// </summary>
        private readonly AuthentificationServiceClient _AuthentificationServiceClient;
        /// <summary>
        /// Receiver of server-pushed events; AbonnerCallBack calls CallBack_IsAlive,
        /// CallBack_DeconnecterUtilisateur or OnFaulted on it.
        /// </summary>
        private readonly IServiceAuthentificationCallBack _CallBack;
        /// <summary>
        /// Channel target address, used only in the translated error messages of GetInfoCompte and
        /// GetInfoUserLicence.
        /// </summary>
        private readonly string _url;
        private readonly IReadOnlyConfigurationServeur _Configuration;

        /// <summary>
        /// Open server-streaming call of the event subscription, assigned when AbonnerCallBack
        /// starts.
        /// </summary>
        private AsyncServerStreamingCall<CallBackAuthResponse> _CallSubscribeEvent;
        /// <summary>
        /// Disposed by both the finalizer and Deconnecter; the null checks make both safe to run
        /// while no timer has been assigned.
        /// </summary>
        private RefreshTimer _RefreshTimer;
        /// <summary>
        /// Assigned only when the subscription starts; Deconnecter uses whether it is null to
        /// choose between cancelling the stream and calling the server's Deconnecter.
        /// </summary>
        private CancellationTokenSource _CancellationTokenSourceCallBack;

        public ServiceAuthentificationGRPC(IReadOnlyConfigurationServeur configuration, IServiceAuthentificationCallBack callBack)
        {
            _Configuration = configuration;
            // Both the channel and its options are derived from the same configuration object; the
            // stub created next stays bound to this one channel.
            GrpcChannel channel = FabriqueGrpcChannel.Fabriquer(configuration, MyGrpcClientHelper.GenererChannelOptions(configuration));
            _AuthentificationServiceClient = new AuthentificationServiceClient(channel);
            // The channel's target is read back here instead of being rebuilt from the
            // configuration, so error messages show the address actually dialled.
            _url = channel.Target;
            _CallBack = callBack;
        }


        /// <summary>
        /// Runs when the object is collected and disposes only the timer; the subscription stream
        /// and its token source are not touched here.
        /// </summary>
        ~ServiceAuthentificationGRPC()
        {
            if (_RefreshTimer == null) return;
            _RefreshTimer?.Dispose();
        }


        #region methods
        /// <summary>
        /// Retourne que le compte demandé existe ou non
        /// </summary>
        /// <param name="nomCompte">Nom complet du compte (cis_compte.nom)</param>
        /// <param name="login">Le login de l'utilisateur qui envoi la requête</param>
        public RetourAvecErreur<InfoCompteDTO> GetInfoCompte(string nomCompte, string login)
        {
            try
            {
                // ToRetour runs inside the try, so a failure while converting the reply is
                // reported exactly like a connection failure.
                return _AuthentificationServiceClient.GetInfoCompte(new CompteRequest { NomCompte = nomCompte, Login = login }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The failure result holds the exception and a translated message built from the
                // channel address and the requested account name.
                return new RetourAvecErreur<InfoCompteDTO>(ex, true, string.Format(Traduction.rs_ConnexionServeurAuthentificationXImpossibleCompteY, _url, nomCompte));
            }
        }

        /// <summary>
        /// Retourne les information sur une licence d'un user depuis la déclaration de la machine (nomCompte, loginuser, machineId)
        /// </summary>
        /// <param name="nomCompte">Nom complet du compte (cis_compte.nom)</param>
        /// <param name="login">Le login de l'utilisateur connecté</param>
        public RetourAvecErreur<InfoUserLicenceDTO> GetInfoUserLicence(string nomCompte, string login, bool isChargementIdPHorsCacheAutorise = false)
        {
            try
            {
                // Account name and login are nested in a CompteRequest inside the outer request,
                // next to the flag; callers that omit the flag send false.
                return _AuthentificationServiceClient.GetInfoUserLicence(new GetInfoUserLicenceRequest { Requete = new CompteRequest { NomCompte = nomCompte, Login = login }, IsChargementIdPHorsCacheAutorise = isChargementIdPHorsCacheAutorise }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<InfoUserLicenceDTO>(ex, true, string.Format(Traduction.rs_ConnexionServeurAuthentificationXImpossibleCompteY, _url, nomCompte));
            }

        }


        /// <summary>
        /// Blocking call with no way to stop it early; the overload below accepts a cancellation
        /// token.
        /// </summary>
        public RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Jeton jeton, string nomServeur)
        {
            try
            {
                return _AuthentificationServiceClient.ValiderCompatibiliteAuthentificationVersion(new ValiderCompatibiliteVersionAuthentificationRequest { Jeton = jeton.ToProto(), NomServeur = nomServeur }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // The plain failure is wrapped into the error-and-warning result type; the message
                // names the server passed by the caller, not the channel address.
                return new RetourAvecErreurEtWarning(new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionServeurImpossible, nomServeur)));
            }
        }


        public RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Jeton jeton, string nomServeur, CancellationToken cancelToken)
        {
            try
            {

                // If the token is cancelled while waiting, gRPC ends the call with an
                // RpcException, which the catch below turns into the same failure result as a
                // connection error.
                return _AuthentificationServiceClient.ValiderCompatibiliteAuthentificationVersion(new ValiderCompatibiliteVersionAuthentificationRequest { Jeton = jeton.ToProto(), NomServeur = nomServeur }, cancellationToken: cancelToken).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreurEtWarning(new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionServeurImpossible, nomServeur)));
            }
        }


        /// <summary>
        /// Authentifier avec un mot de passe
        /// </summary>
        public RetourAvecErreurEtWarning AuthentifierLegacy(string login, string motDePassCrypted, Jeton jeton, string nomServeur, bool isPourConnexion)
        {
            try
            {
                // The password arrives already encrypted and is forwarded unchanged; the token is
                // converted to its protobuf form with ToProto, inside the try.
                return _AuthentificationServiceClient.AuthentifierLegacy(
                    new AuthentifierLegacyRequest { Login = login, MotDePassCrypted = motDePassCrypted, Jeton = jeton.ToProto(), NomServeur = nomServeur, IsPourConnexion = isPourConnexion }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreurEtWarning(new RetourAvecErreur(ex, true, string.Format(Traduction.rs_ConnexionServeurImpossible, nomServeur)));
            }
        }

        /// <summary>
        /// Authentifier un utilisateur avec son login et son mot de passe crypté
        /// </summary>
        public RetourAvecErreur<Tuple<MyIdentity.BI.MyEnum.EnumErreurLicence, AuthUserDTO>> Authentifier(string compte, string login, string motDePasseCrypted, bool isDroitProduitCreation, Jeton jeton, bool isTestPassword, bool isVerifierDroitProjet, bool isVerifierSession, bool isAuthorizedForViewer)
        {
            try
            {
                // All nine arguments are copied one to one into the request; the reply converts
                // into a pair of licence error code and authenticated user.
                RetourAvecErreur<Tuple<MyIdentity.BI.MyEnum.EnumErreurLicence, AuthUserDTO>> retour = _AuthentificationServiceClient.Authentifier(new AuthentifierRequest { Compte = compte, Login = login, MotDePasseCrypted = motDePasseCrypted, IsDroitProduitCreation = isDroitProduitCreation, Jeton = jeton.ToProto(), IsTestPassword = isTestPassword, IsVerifierDroitProjet = isVerifierDroitProjet, IsVerifierSession = isVerifierSession, IsAuthorizedForViewer = isAuthorizedForViewer }).ToRetour();

                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Unlike AuthentifierLegacy, the failure result carries only the exception, with
                // no translated message.
                return new RetourAvecErreur<Tuple<MyIdentity.BI.MyEnum.EnumErreurLicence, AuthUserDTO>>(ex, true);
            }
        }




        public async Task<RetourAvecErreur<List<ProjetDTO>>> GetProjetsAsync()
        {
            try
            {
                // Awaited inside the try, so a failed asynchronous call is caught here and
                // returned as a failure result instead of faulting the returned task.
                var rep = await _AuthentificationServiceClient.GetProjetsAsync(new Empty());
                return rep.ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<ProjetDTO>>(ex, true);
            }
        }


        public RetourAvecErreur<List<ProjetDTO>> GetProjets()
        {
            try
            {
                // Blocking counterpart of GetProjetsAsync with the same request and the same
                // failure handling.
                return _AuthentificationServiceClient.GetProjets(new Empty()).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<ProjetDTO>>(ex, true);
            }
        }

        public RetourAvecErreur<InfoCompteDTO> GetCompteByName(string nomCompte)
        {
            try
            {
                return _AuthentificationServiceClient.GetCompteByName(new NomCompteRequest { NomCompte = nomCompte }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<InfoCompteDTO>(ex, true);
            }
        }


        public RetourAvecErreur CreerProjetDistant(string nom, int idCompte)
        {
            try
            {
                // Sends the request without creator information; CreerProjetDistantNew calls the
                // same remote method with it attached.
                return _AuthentificationServiceClient.CreerProjetDistant(new CreerProjetDistantRequest { IdCompte = idCompte, Nom = nom }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }


        public RetourAvecErreur CreerProjetDistantNew(string nom, int idCompte, InfoUserLicenceDTO infoCreateur)
        {
            try
            {
                // The creator's licence information is converted with ToProto while the request is
                // built, so a conversion error is also caught below.
                CreerProjetDistantRequest request = new CreerProjetDistantRequest { IdCompte = idCompte, Nom = nom, InfoCreateur = infoCreateur.ToProto() };
                return _AuthentificationServiceClient.CreerProjetDistant(request).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }



        public RetourAvecErreur TesterCreerProjetDistant()
        {
            try
            {
                // Takes no arguments; the server's reply alone decides success, and an unreachable
                // server yields a failure result.
                return _AuthentificationServiceClient.TesterCreerProjetDistant(new Empty()).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }


        public RetourAvecErreur<InfosCenterDTO> GetInfosCenter()
        {
            try
            {
                return _AuthentificationServiceClient.GetInfosCenter(new Empty()).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<InfosCenterDTO>(ex, true);
            }
        }



        public RetourAvecErreur<string> GenererEtGetClientIdEmbedded(int idCompte, string nomProjet)
        {
            try
            {
                // Account id and project name travel in the same GetClientRequest that
                // GetClientSecretEmbedded sends.
                RetourAvecErreur<string> retour = _AuthentificationServiceClient.GenererEtGetClientIdEmbedded(new GetClientRequest { IdCompte = idCompte, NomProjet = nomProjet }).ToRetour();
                return retour;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string>(ex, true);
            }
        }


        public RetourAvecErreur<bool> GetIsAutoriserIframeCenter()
        {
            try
            {
                return _AuthentificationServiceClient.GetIsAutoriserIframeCenter(new Empty()).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex, true);
            }
        }


        public RetourAvecErreur<string> GenererEtGetClientSecretEmbedded(int idCompte, string nomProjet, bool isReinitialiser)
        {
            try
            {
                // isReinitialiser is forwarded unchanged, in a request type of its own rather than
                // the GetClientRequest used by GetClientSecretEmbedded.
                return _AuthentificationServiceClient.GenererEtGetClientSecretEmbedded(new GenererEtGetClientSecretEmbeddedAvecSessionRequest { IdCompte = idCompte, NomProjet = nomProjet, IsReinitialiser = isReinitialiser }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string>(ex, true);
            }
        }


        public RetourAvecErreur<string> GetClientSecretEmbedded(int idCompte, string nomProjet)
        {
            try
            {
                return _AuthentificationServiceClient.GetClientSecretEmbedded(new GetClientRequest { IdCompte = idCompte, NomProjet = nomProjet }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string>(ex, true);
            }
        }




        /// <summary>
        /// retourne la version de l'application
        /// </summary>
        public string GetVersion()
        {
            // No try/catch here: a transport or server failure reaches the caller as an exception,
            // and only the Version field of the reply is returned.
            return _AuthentificationServiceClient.GetVersion(new Empty()).Version;
        }


        public RetourAvecErreur<bool> IsMultiCompte()
        {
            try
            {
                return _AuthentificationServiceClient.IsMultiCompte(new Empty()).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex, true);
            }
        }


        public RetourAvecErreur<string> GetNomCompte()
        {
            try
            {
                return _AuthentificationServiceClient.GetNomCompte(new Empty()).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<string>(ex, true);
            }
        }






        public RetourAvecErreur<List<MyIdentity.BI.DTO.ExtensionDTO>> GetExtensions(string nomProjet)
        {
            try
            {
                return _AuthentificationServiceClient.GetExtensions(new NomProjetRequest { NomProjet = nomProjet }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<MyIdentity.BI.DTO.ExtensionDTO>>(ex, true);
            }
        }


        public RetourAvecErreur<MyIdentity.BI.Service.SortieVerifCleProduitExtensions> VerifierCleProduit(string cleProduit)
        {
            try
            {
                return _AuthentificationServiceClient.VerifierCleProduit(new CleProduitRequest { CleProduit = cleProduit }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<MyIdentity.BI.Service.SortieVerifCleProduitExtensions>(ex, true);
            }
        }



        public RetourAvecErreur<MyIdentity.BI.Service.SortieCheckExtensionExport> ExporterInfosExtension(MyIdentity.BI.Service.EntreeCheckExtensionExport export)
        {
            try
            {
                // The export input is copied into the protobuf message one property at a time;
                // only Arborescence needs a ToProto conversion.
                return _AuthentificationServiceClient.ExporterInfosExtension(new EntreeCheckExtensionExportProto
                {
                    CleLicence = export.CleLicence,
                    CleProduit = export.CleProduit,
                    Email = export.Email,
                    Login = export.Login,
                    Arborescence = export.Arborescence.ToProto()
                }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<MyIdentity.BI.Service.SortieCheckExtensionExport>(ex, true);
            }
        }

        public RetourAvecErreur ModifierMotDePasse(int idCompte, string loginUser, string nouveauMotDePasse)
        {
            try
            {
                // The new password is sent as received, along with the account id and the target
                // user's login.
                return this._AuthentificationServiceClient.ModifierMotDePasse(new ModifierMotDePasseAvecSessionRequest { IdCompte = idCompte, LoginUser = loginUser, NouveauMotDePasse = nouveauMotDePasse }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }






        public RetourAvecErreur<bool> GetIsNFR()
        {
            try
            {
                return this._AuthentificationServiceClient.GetIsNFR(new Empty()).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<bool>(ex, true);
            }
        }


        public RetourAvecErreur<List<string>> GetProjetsSansAdmin(int idCompte)
        {
            try
            {
                return _AuthentificationServiceClient.GetProjetsSansAdmin(new IdCompteRequest { IdCompte = idCompte }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<string>>(ex, true);
            }
        }



        public RetourAvecErreur DefinirAdminsProjet(string nomProjet, List<UserLicenceDTO> admins, int accountId)
        {
            try
            {
                // Building the request, including the conversion of the admin list, is handed to a
                // helper; this method only sends it and converts the reply.
                return _AuthentificationServiceClient.DefinirAdminsProjet(ConverterAuthentificationHelper.DefinirAdminsProjetRequest(nomProjet, admins, accountId)).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }

        public RetourAvecErreur<List<UserLicenceDTO>> GetUsersCompteEligiblesAdmin(int idCompte)
        {
            try
            {
                // Same IdCompteRequest shape as GetProjetsSansAdmin; only the remote method and
                // the reply type differ.
                return _AuthentificationServiceClient.GetUsersCompteEligiblesAdmin(new IdCompteRequest { IdCompte = idCompte }).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<List<UserLicenceDTO>>(ex, true);
            }
        }


        /// <summary>
        /// Fonction de test de la plateforme demandée (serveur)
        /// </summary>
        public RetourAvecErreur Ping()
        {
            try
            {
                // A success result means the server answered; any failure to reach it becomes a
                // failure result.
                return _AuthentificationServiceClient.Ping(new Empty()).ToRetour();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, true);
            }
        }
        #endregion

        /// <summary>
        /// Runs as async void, so the caller gets no task to await and every exception has to be
        /// handled inside; the outer catch does this by logging.
        /// </summary>
        private async void AbonnerCallBack()
        {
            // A new token source is created on every subscription; the same token cancels both the
            // call and the read loop, and Deconnecter cancels it.
            _CancellationTokenSourceCallBack = new CancellationTokenSource();
            try
            {
                _CallSubscribeEvent = _AuthentificationServiceClient.AbonnerEcouteur(new Empty(), cancellationToken: _CancellationTokenSourceCallBack.Token);
                try
                {
                    // Reads pushed messages until the server closes the stream or the token is
                    // cancelled; each message sets one case of its oneof.
                    await foreach (var calllbackresponse in _CallSubscribeEvent.ResponseStream.ReadAllAsync(cancellationToken: _CancellationTokenSourceCallBack.Token))
                    {
                        // Cases other than IsAlive and DeconnecterUtilisateur, an unset oneof
                        // included, are read and ignored without ending the loop.
                        switch (calllbackresponse.RetourCase)
                        {
                            case CallBackAuthResponse.RetourOneofCase.IsAlive:
                                _CallBack.CallBack_IsAlive();
                                break;
                            case CallBackAuthResponse.RetourOneofCase.DeconnecterUtilisateur:
                                _CallBack.CallBack_DeconnecterUtilisateur();
                                break;
                        }
                    }
                }
                catch (RpcException rpce)
                {
                    // Cancelled is the status produced when Deconnecter cancels the token, so the
                    // method returns quietly, with no callback and no log entry.
                    if (rpce.StatusCode == StatusCode.Cancelled) return;
                    // Any other gRPC failure notifies the callback first and is then rethrown for
                    // the outer catch to log; exceptions that are not RpcException skip OnFaulted
                    // and are only logged.
                    _CallBack.OnFaulted();
                    throw;
                }

            }
            catch (Exception ex)
            {
                // Logged and swallowed; since the method is async void, letting it escape would
                // raise it outside any caller.
                Journal.EcrireException(ex);
            }

        }

        /// <summary>
        /// Déconnecter définitivement l'utilisateur (plus d'accès serveur)
        /// </summary>
        public void Deconnecter()
        {
            try
            {
                // The timer is disposed first, before the stream is cancelled or the server is
                // contacted.
                _RefreshTimer?.Dispose();
                // A non-null token source means a subscription was started; cancelling it ends the
                // read loop with a Cancelled status, which AbonnerCallBack handles quietly.
                if (_CancellationTokenSourceCallBack != null)
                {
                    _CancellationTokenSourceCallBack?.Cancel();
                }
                else _AuthentificationServiceClient.Deconnecter(new Empty());//Si on est en local (mono poste) on part du principe que le serveur n'est pas disponible on ne renvoi ni message d'erreur, ni d'avertissement

            }
            catch (Exception ex)
            {
                // Errors during disconnection, including a failed Deconnecter request, are logged
                // and not rethrown.
                Journal.EcrireException(ex);
            }
        }
    }

}
