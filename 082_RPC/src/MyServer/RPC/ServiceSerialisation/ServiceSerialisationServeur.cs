using System;
using System.Linq;
using System.Threading.Tasks;
using GalroVik.RPC.Server.Helper;
using Grpc.Core;
using TelbeZa.RPC;
using MyException.FW.Classe;
using MyIdentity.BI.Service.Interface;
using MyIdentity.BI.Service;
using MyIdentity.Service.Converters;
using MyAdministrator.RPC.Client.Converters;

namespace MyServer.RPC.ServiceSerialisation
{
    /// <summary>
    /// gRPC service over a per-session ISerialisationSimple. Each call looks up its session by the
    /// key read from the call context, so Initialiser must run first on the same session key,
    /// otherwise every other call reports the session error instead of doing its work.
    /// </summary>
    public sealed partial class ServiceSerialisationServeur : SerialisationService.SerialisationServiceBase
    {

        /// <summary>
        /// This field is never assigned or read here. Every call resolves its own service through
        /// the session key, so state is kept per client session and not per instance of this class.
        /// </summary>
        private ISerialisationSimple serialisationSimple;

        // Constructeur de ServiceSerialisationServeur.

        /// <summary>
        /// Initialise une nouvelle instance de la classe <see cref="ServiceSerialisationServeur"/>.
        /// </summary>
        public ServiceSerialisationServeur()
        {
        }


        /// <summary>
        /// Resolves the service bound to the caller's session key. When no session is found, the
        /// result carries the translated session error and the "RecupererServiceAsync" source label
        /// instead of throwing, so callers branch on YaEuErreur.
        /// </summary>
        private static RetourAvecErreur<ISerialisationSimple> GetSessionSerialisation(ServerCallContext context)
        {
            ISerialisationSimple l_Service = SessionLicenceState.Session(MyGrpcHelper.GetCleSession(context));
            if (l_Service == null)
            {
                // The error text and source label here are what clients see when they call any
                // method before Initialiser, or after Fermer.
                return new RetourAvecErreur<ISerialisationSimple>(
                    MyTranslation.FW.Traduction.rs_ErreurSessionServeur,
                    "ServiceSerialisationServeur.RecupererServiceAsync"
                );
            }
            // Success result wrapping the service. Callers read Resultat only when YaEuErreur is
            // false.
            return new RetourAvecErreur<ISerialisationSimple>(l_Service, true, null, null, false, null);
        }


        /// <summary>
        /// Initialise le service ServiceSerialisationServeur.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourAvecErreurProto> Initialiser(Empty request, ServerCallContext context)
        {
            RetourAvecErreurProto l_RetourAvecErreur1;
            try
            {
                // The session key comes from the call context, so the session this creates is the
                // one that every later call with the same key resolves to.
                var l_CleSession = MyGrpcHelper.GetCleSession(context);
                // Création du service ServiceSerialisationServeur
                await Task.Run(() => SessionLicenceState.AjouterSession(l_CleSession));
                l_RetourAvecErreur1 = RetourAvecErreur.OperationReussie.ToProto();
            }
            catch (Exception ex)
            {
                // Failures are returned as a failed result with the exception message, not as a
                // gRPC error status, so clients must check the flag in the reply.
                l_RetourAvecErreur1 = new RetourAvecErreur(false,
                    $"Il y a eu erreur lors de l’initialisation --> {ex.Message}").ToProto();
            }
            RetourAvecErreurProto l_RetourAvecErreur2 = l_RetourAvecErreur1;
            return l_RetourAvecErreur2;
        }

        /// <summary>
        /// The response stream is never written here; the call ends when AbonnerSerialisation
        /// returns.
        /// </summary>
        public override async Task AbonnerSerialisation(Empty request,
            IServerStreamWriter<Empty> responseStream, ServerCallContext context)
        {
            // The session's serialiser lives as long as this call: it is released once the client has gone away.
            await ReleaseSession(context);
        }

#if DOUBLON // the same call stands in ServiceSerialisationServeur.VersionUpdateAndProjects.cs
        /// <summary>
        /// Désinitialiser le service ServiceSerialisationServeur
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourAvecErreurProto> Fermer(Empty request, ServerCallContext context)
        {
            RetourAvecErreurProto l_RetourAvecErreur1;
            try
            {
                string l_CleSession = MyGrpcHelper.GetCleSession(context);
                // Removes the session for this key, after which calls with the same key resolve no
                // service and return the session error.
                await Task.Run(() => SessionLicenceState.RetirerSession(l_CleSession));
                l_RetourAvecErreur1 = new RetourAvecErreurProto(true, string.Empty);
            }
            catch (Exception ex)
            {
                // As in Initialiser, the failure is reported in the reply body and not as an RPC
                // fault.
                l_RetourAvecErreur1 = new RetourAvecErreurProto(false,
                    $"Il y a eu erreur lors de la fermeture --> {ex.Message}");
            }
            RetourAvecErreurProto l_RetourAvecErreur2 = l_RetourAvecErreur1;
            return l_RetourAvecErreur2;
        }
#endif




#if DOUBLON // the same call stands in ServiceSerialisationServeur.VersionUpdateAndProjects.cs
        /// <summary>
        /// Permet de tester la connexion a grpc dans tous les context.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourStringProto> HelloWorld(HelloWorldRequest request, ServerCallContext context)
        {
            // The methods below share one pattern. Resolve the session service, call the matching
            // method on it, and map its result to the proto reply. On a missing session they
            // return the session error in the reply's own shape. None of them awaits anything, so
            // they run synchronously on the calling thread.
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourStringProto result;
            if (!l_Retour.YaEuErreur)
            {
                // Only the success flag goes back to the client; whatever AfficherBienvenue does
                // stays on the server side.
                l_Retour.Resultat.AfficherBienvenue();
                result = new RetourStringProto(true);
            }
            else
            {
                result = new RetourStringProto(l_Retour);
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualUpdatesAndProxy.cs
        /// <summary>
        /// Permet de tester la connexion avec le proxy.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourStringProto> HelloWorldTestProxy(HelloWorldTestProxyRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourStringProto result;
            if (!l_Retour.YaEuErreur)
            {
                // Proxy and port are passed as received, with no checks in this method.
                l_Retour.Resultat.AfficherBienvenueProxy(request.Proxy, request.Port);
                result = new RetourStringProto(true);
            }
            else
            {
                result = new RetourStringProto(l_Retour);
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.LicenceProcessingOutputAndProxy.cs
        /// <summary>
        /// Permet d'obtenir la clé d'enregistrement des extensions.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        // Méthode asynchrone pour obtenir la clé d'enregistrement des extensions.
        public async override Task<RetourStringProto> ObtenirCleEnregistrementExtensions(ObtenirCleEnregistrementExtensionsRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourStringProto result;
            if (!l_Retour.YaEuErreur)
            {
                // The code carried by the request is passed through unchanged, and the returned
                // string becomes the reply value.
                string l_ClePartager = l_Retour.Resultat.ObtenirCleEnregistrementExtensions(request.CodeGeneration);
                result = new RetourStringProto(l_ClePartager);
            }
            else
            {
                result = new RetourStringProto(l_Retour);
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.AccountsAndLicenceProcessing.cs
        /// <summary>
        /// Permet d'obtenir la clé de demande de désactivation des extensions.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourStringProto> GetCleDemandeDesactivationExtensions(GetCleDemandeDesactivationExtensionsRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourStringProto result;
            if (!l_Retour.YaEuErreur)
            {
                string l_ClePartager = l_Retour.Resultat.GetCleDemandeDesactivationExtensions(request.CodeGeneration);
                result = new RetourStringProto(l_ClePartager);
            }
            else
            {
                result = new RetourStringProto(l_Retour);
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.UsersExtensionsAndCompatibility.cs
        /// <summary>
        /// Permet d'activer les extensions.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourSortieActivateExtensionsProto> ActiverExtensions(ActiverExtensionsRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourSortieActivateExtensionsProto result;
            if (!l_Retour.YaEuErreur)
            {
                // Only Code and Message from the service result are sent back. The outer success
                // flag is always true on this path, so clients must read Code to tell whether
                // activation worked.
                RetourSortieActivateExtensionsDTO l_Ret = l_Retour.Resultat.ActiverExtensions(request.CleValide, request.Nom, request.Prenom, request.EMail, request.NomOrganisation, request.Referent);
                result = new RetourSortieActivateExtensionsProto(new RetourAvecErreurProto(true) { Code = l_Ret.Code, Message = l_Ret.Message });
            }
            else
            {
                // Session failure path. The reply carries the session error's code and source
                // message with a false flag.
                result = new RetourSortieActivateExtensionsProto(new RetourAvecErreurProto(false) 
                { Code = l_Retour.CodeRetour, Message = l_Retour.MessageDepuisLaSource });
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualUpdatesAndProxy.cs
        /// <summary>
        /// Permet d'activer les extensions manuellement.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourSortieActivateExtensionsProto> ActiverExtensionsManuel(ActiverExtensionsManuelRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourSortieActivateExtensionsProto result;
            if (!l_Retour.YaEuErreur)
            {
                // The arguments go in the same order as the service signature. The manual key,
                // licence state and licence type come first, then the contact fields shared with
                // the online activation.
                RetourSortieActivateExtensionsDTO l_Ret = l_Retour.Resultat.ActiverExtensionsManuel(request.EtatLicences, request.CleManuelle, request.TypeLicence, request.Nom, request.Prenom,
                    request.EMail, request.NomOrganisation, request.Referent);
                result = new RetourSortieActivateExtensionsProto(new RetourAvecErreurProto(true) { Code = l_Ret.Code, Message = l_Ret.Message });
            }
            else
            {
                result = new RetourSortieActivateExtensionsProto(new RetourAvecErreurProto(false)
                { Code = l_Retour.CodeRetour, Message = l_Retour.MessageDepuisLaSource });
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.SessionsAndPendingPublication.cs
        /// <summary>
        /// Permet de désactiver les extensions.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        // Méthode asynchrone pour désactiver les extensions.
        public async override Task<RetourSortieDesactivateExtensionsProto> DesactiverExtensions(DesactiverExtensionsRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourSortieDesactivateExtensionsProto result;
            if (!l_Retour.YaEuErreur)
            {
                RetourSortieDesactivateExtensionsDTO l_Ret = l_Retour.Resultat.DesactiverExtensions(request.CleValide);
                // As with activation, the flag is true whenever the session resolved, and the
                // outcome is in Code and Message.
                result = new RetourSortieDesactivateExtensionsProto(new RetourAvecErreurProto(true) { Code = l_Ret.Code, Message = l_Ret.Message });
            }
            else
            {
                result = new RetourSortieDesactivateExtensionsProto(new RetourAvecErreurProto(false)
                { Code = l_Retour.CodeRetour, Message = l_Retour.MessageDepuisLaSource });
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualLicenceInputAndGroups.cs
        /// <summary>
        /// Permet d'obtenir la licance demander grace a sa clé.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourSortieGetAccountInfoV2Proto> GetLicenceInfo(CleLicenceProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourSortieGetAccountInfoV2Proto result;
            if (!l_Retour.YaEuErreur)
            {
                RetourSortieGetAccountInfoV2 l_Ret = l_Retour.Resultat.GetLicenceInfo(request.Cle);
                result = MyRetourSortieGetAccountInfoV2ProtoHelper.Make(l_Ret);
            }
            else
            {
                result = new RetourSortieGetAccountInfoV2Proto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualUpdatesAndProxy.cs
        /// <summary>
        /// Permet d’obtenir des informations sur un compte spécifique.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourSortieGetAccountInfoProto> GetAccountAndLicenceInfo(CleLicenceProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourSortieGetAccountInfoProto result;
            if (!l_Retour.YaEuErreur)
            {
                RetourSortieGetAccountInfo l_Ret = l_Retour.Resultat.GetAccountAndLicenceInfo(request.Cle);
                result = MyRetourSortieGetAccountInfoProtoHelper.Make(l_Ret);
            }
            else
            {
                result = new RetourSortieGetAccountInfoProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualLicenceInputAndGroups.cs
        /// <summary>
        /// Permet d'envoyer un message en attente de la l'intialisation de l'entrer du process MAT.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourStringProto> EntreeProcessLicenceManuel(EntreeTraitementLicenceDTOProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourStringProto result;
            if (!l_Retour.YaEuErreur)
            {
                // The proto request is converted to the service DTO by the helper before the call.
                // The returned string is sent back as the reply value.
                string l_ClePartager = l_Retour.Resultat.EntreeProcessLicenceManuel(MyEntreeTraitementLicenceDTOProtoHelper.Make(request));
                result = new RetourStringProto(l_ClePartager);
            }
            else
            {
                result = new RetourStringProto(l_Retour);
            }
            return result;
        }
#endif

        /// <summary>
        /// Permet de s'abonner aux messages serveurs.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="responseStream"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        // Méthode asynchrone pour s'abonner aux messages.
        public override async Task<RetourAvecErreurProto> AbonnerEcouteur(Empty request,
            IServerStreamWriter<CallBackSerialisationResponse> responseStream, ServerCallContext context)
        {
            // The session result is not checked here. With no session, Resultat is not set and the
            // call inside the lambda fails, unlike the checked methods that reply with the session
            // error.
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            if (!l_Retour.IsOperationReussie)
                return l_Retour.ToProto();
            // The session's listener is registered for as long as the call lasts.
            return await SubscribeCallback(request, responseStream, context);
        }

        /// <summary>
        /// Permet de se désabonner aux messages serveurs.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        // Méthode asynchrone pour se désabonner aux messages.
        public override async Task<RetourAvecErreurProto> DesabonnerEcouteur(Empty request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            // Same unchecked lookup as AbonnerEcouteur, so a missing session makes the call fail
            // instead of replying with an error.
            RetourAvecErreur l_Ret = await Task.Run(() =>
            {
                return l_Retour.Resultat.DesabonnerEcouteur();
            });
            return l_Ret.ToProto();
        }

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ChecksCallbackAndExtensions.cs
        /// <summary>
        /// Permet de savoir si une clé est encore valide.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        // Méthode asynchrone pour vérifier si une clé est valide.
        public async override Task<RetourBoolProto> CleTraitementValide(CleTraitementProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourBoolProto result;
            if (!l_Retour.YaEuErreur)
            {
                bool l_ClePartager = l_Retour.Resultat.CleTraitementValide(request.Cle);
                result = new RetourBoolProto(l_ClePartager);
            }
            else
            {
                // A missing session is reported as "not valid", with no error detail, so a client
                // cannot tell an invalid key apart from an unopened session.
                result = new RetourBoolProto(false);
            }
            return result;
        }
#endif


#if DOUBLON // the same call stands in ServiceSerialisationServeur.ChecksCallbackAndExtensions.cs
        /// <summary>
        /// Permet d'obtenir la liste de tout les comptes.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourListeCompteDTOProto> GetComptes(Empty request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourListeCompteDTOProto result;
            if (!l_Retour.YaEuErreur)
            {
                // The reply status is built from the session lookup result, not from l_Ret, so
                // only the returned list reaches the client and any error carried by l_Ret is not.
                RetourListeCleValeurDTO l_Ret = l_Retour.Resultat.GetComptes();
                result = new RetourListeCompteDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
                // Each key/value entry is converted one by one. An empty list gives a successful
                // reply with no entries.
                foreach (CleValeurDTO l_Cle in l_Ret.Valeur)
                {
                    result.Valeur.Add(MyCleValeurDTOProtoHelper.Make(l_Cle));
                }
            }
            else
            {
                result = new RetourListeCompteDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif
#if DOUBLON // the same call stands in ServiceSerialisationServeur.LicenceProcessingOutputAndProxy.cs
        /// <summary>
        /// Permet d'obtenir la liste des compte systeme.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourCompteSystemeDTOProto> GetCompteSysteme(IdCompteProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourCompteSystemeDTOProto result;
            if (!l_Retour.YaEuErreur)
            {
                RetourCompteSystemeDTO l_Ret = l_Retour.Resultat.GetCompteSysteme(request.IdCompte);
                // The status comes from the session lookup and only Valeur is taken from the
                // service result.
                result = new RetourCompteSystemeDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour)) { Valeur = MyCompteSystemeDTOProtoHelper.Make(l_Ret.Valeur) };
            }
            else
            {
                result = new RetourCompteSystemeDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif
#if DOUBLON // the same call stands in ServiceSerialisationServeur.EmbeddedAndUsers.cs
        /// <summary>
        /// Permet d'obtenir les information de la présentation d'un compte.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourInfoCompteDTOProto> GetComptePresentation(IdCompteProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourInfoCompteDTOProto result;
            if (!l_Retour.YaEuErreur)
            {
                RetourInfoCompteDTO l_Ret = l_Retour.Resultat.GetComptePresentation(request.IdCompte);
                result = new RetourInfoCompteDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour)) { Valeur = MyInfoCompteDTOProtoHelper.Make(l_Ret.Valeur) };
            }
            else
            {
                result = new RetourInfoCompteDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif
#if DOUBLON // the same call stands in ServiceSerialisationServeur.VersionUpdateAndProjects.cs
        /// <summary>
        /// Permet d'obtenir la listes des licences demander avec les cle
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourListeLicenceProErreurDTOProto> GetLicencesByIds(GetLicencesByIdsRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourListeLicenceProErreurDTOProto result;
            if (!l_Retour.YaEuErreur)
            {
                // The repeated proto field is copied into a List before the call. An empty request
                // passes an empty list.
                RetourListeLicenceProErreurDTO l_Ret = l_Retour.Resultat.GetLicencesByIds(request.ListCleLicence.ToList());
                // Entries may each carry their own error, so one reply can mix found licences and
                // per-key failures under a success status.
                result = new RetourListeLicenceProErreurDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
                foreach (LicenceProErreurDTO l_licenceErreur in l_Ret.ListeLicencePro)
                {
                    result.Valeur.Add(MyLicenceProErreurDTOProtoHelper.Make(l_licenceErreur));
                }
            }
            else
            {
                result = new RetourListeLicenceProErreurDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.SessionsAndPendingPublication.cs
        /// <summary>
        /// Permet l'ajout d'un compte
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourInfoCompteDTOProto> AjouterCompte(AjouterCompteRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourInfoCompteDTOProto result;
            if (!l_Retour.YaEuErreur)
            {
                // Thirteen arguments are passed by position. Their order must match the service
                // signature, since several share a type and a swap would not be caught at compile
                // time.
                RetourInfoCompteDTO l_Ret = l_Retour.Resultat.AjouterCompte(request.Nom, request.Prenom, request.Telephone, request.Status, request.Code, request.Login, request.MotDePasse,
                    request.ModeConnexion, request.Referent, request.TypeClient, request.NombreLicence, request.ListeGC, request.ListeGE);
                // The status reflects the session lookup only. Whether the account was created is
                // left to what Valeur holds.
                result = new RetourInfoCompteDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour)) { Valeur = MyInfoCompteDTOProtoHelper.Make(l_Ret.Valeur) };
            }
            else
            {
                result = new RetourInfoCompteDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif
#if DOUBLON // the same call stands in ServiceSerialisationServeur.SessionsAndPendingPublication.cs
        /// <summary>
        /// Permet l'obtention des categories du compte.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourListeCategorieDTOProto> GetCategoriesDuCompte(IdCompteProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourListeCategorieDTOProto result;
            if (!l_Retour.YaEuErreur)
            {
                // As with GetComptes, the categories are copied one by one and the reply status
                // comes from the session result.
                RetourListeCategorieDTO l_Ret = l_Retour.Resultat.GetCategoriesDuCompte(request.IdCompte);
                result = new RetourListeCategorieDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
                foreach (CategorieDTO l_Cle in l_Ret.Valeur)
                {
                    result.Valeur.Add(MyCategorieDTOProtoHelper.Make(l_Cle));
                }
            }
            else
            {
                result = new RetourListeCategorieDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif
#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualLicenceInputAndGroups.cs
        /// <summary>
        /// Permet de mettre a jour les categories.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public async override Task<RetourBoolProto> MettreAJourCategoriesEtGroupesSystemes(MettreAJourCategoriesEtGroupesSystemesRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourBoolProto result;
            if (!l_Retour.YaEuErreur)
            {
                // All four repeated fields are copied to lists in the order the service expects:
                // categories, system groups, then the pairs to add and to remove.
                bool l_ok = l_Retour.Resultat.MettreAJourCategoriesEtGroupesSystemes(request.IdCompte, request.ListCategorie.ToList(), request.ListGroupeSystem.ToList(), 
                    request.ListCatGrpToAdd.ToList(), request.ListCatGrpToRemove.ToList());
                // The boolean outcome travels beside the session status. A false value with a
                // success status means the update itself did not go through.
                result = new RetourBoolProto(MyRetourAvecErreurProtoHelper.Make(l_Retour), l_ok);
            }
            else
            {
                result = new RetourBoolProto(MyRetourAvecErreurProtoHelper.Make(l_Retour), false);
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ChecksCallbackAndExtensions.cs
        public async override Task<RetourAvecErreurProto> SupprimerExtensions(SupprimerExtensionsRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourAvecErreurProto lret;
            if (!l_Retour.YaEuErreur)
            {
               // Unlike the list and bool calls, the reply here is built from the service's own
               // result, so its errors do reach the client.
               RetourAvecErreur l_retour= l_Retour.Resultat.SupprimerExtensions(request.ClePartageCompte, request.ListCodesExtension.ToList());
                lret = MyRetourAvecErreurProtoHelper.Make(l_retour);
            }
            else
            {
                lret = MyRetourAvecErreurProtoHelper.Make(l_Retour);
            }
            return lret;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ChecksCallbackAndExtensions.cs
        public async override Task<RetourAvecErreurProto> ModifierExtensions(ModifierExtensionsRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourAvecErreurProto lret;
            if (!l_Retour.YaEuErreur)
            {
                RetourAvecErreur l_retour = l_Retour.Resultat.ModifierExtensions(request.ClePartageCompte,request.Nom,request.Prenom,request.Email, request.Orga,
                    request.Reference, (EtatExtensions)request.EtatExtnesions);
                lret = MyRetourAvecErreurProtoHelper.Make(l_retour);
            }
            else
            {
                lret = MyRetourAvecErreurProtoHelper.Make(l_Retour);
            }
            return lret;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.AccountsAndLicenceProcessing.cs
        public async override Task<RetourExtensionDTOProto> AjouterExtension(AjouterExtensionSerialisationRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourExtensionDTOProto lret;
            if (!l_Retour.YaEuErreur)
            {
                // The reply is built wholly from the service result, including its status.
                RetourExtensionDTO l_retour = l_Retour.Resultat.AjouterExtension(request.ClePartageCompte, request.CodeExtension);
                lret = MyRetourExtensionDTOProtoHelper.Make(l_retour);
            }
            else
            {
                lret = new RetourExtensionDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return lret;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.EmbeddedAndUsers.cs
        public async override Task<RetourBoolProto> HasExtensionActive(HasExtensionActiveRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourBoolProto lret;
            if (!l_Retour.YaEuErreur)
            {
                bool l_retour = l_Retour.Resultat.HasExtensionActive(request.ClePartageCompte, request.CodeExtension);
                lret = new RetourBoolProto(l_retour);
            }
            else
            {
                // A missing session reads as "no active extension", with no error detail.
                lret = new RetourBoolProto(false);
            }
            return lret;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.VersionUpdateAndProjects.cs
        public async override Task<RetourSortieUpdateLicensesVersionProto> MettreAJourVersion(Empty request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourSortieUpdateLicensesVersionProto lret;
            if (!l_Retour.YaEuErreur)
            {
                // Online version update. The manual variant below takes a key instead of using no
                // input.
                RetourSortieUpdateLicensesVersionDTO l_retour = l_Retour.Resultat.MettreAJourVersion();
                lret = MyRetourSortieUpdateLicensesVersionProtoHelper.Make(l_retour);
            }
            else
            {
                lret = new RetourSortieUpdateLicensesVersionProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return lret;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualUpdatesAndProxy.cs
        public async override Task<RetourSortieUpdateLicensesVersionProto> MettreAJourVersionManual(CleProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourSortieUpdateLicensesVersionProto lret;
            if (!l_Retour.YaEuErreur)
            {
                RetourSortieUpdateLicensesVersionDTO l_retour = l_Retour.Resultat.MettreAJourVersionManual(request.Cle);
                lret = MyRetourSortieUpdateLicensesVersionProtoHelper.Make(l_retour);
            }
            else
            {
                lret = new RetourSortieUpdateLicensesVersionProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return lret;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.VersionCompatibilityKeys.cs
        public async override Task<RetourStringProto> GetCleDemandeMettreAJourVersion(Empty request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourStringProto result;
            if (!l_Retour.YaEuErreur)
            {
                string l_retour = l_Retour.Resultat.GetCleDemandeMettreAJourVersion();
                result = new RetourStringProto(l_retour);
            }
            else
            {
                // Here the session error is wrapped through the proto helper, while HelloWorld
                // passes the raw result to RetourStringProto.
                result = new RetourStringProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.AccountsAndLicenceProcessing.cs
        public async override Task<RetourSortieTraitementLicenceProto> ProcessLicence(EntreeTraitementLicenceDTOProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourSortieTraitementLicenceProto lret;
            if (!l_Retour.YaEuErreur)
            {
                // The request is converted by the same helper as EntreeProcessLicenceManuel, so
                // both paths share one input shape.
                RetourSortieTraitementLicenceDTO l_retour = l_Retour.Resultat.ProcessLicence(MyEntreeTraitementLicenceDTOProtoHelper.Make(request));
                lret = MyRetourSortieTraitementLicenceProtoHelper.Make(l_retour);
            }
            else
            {
                lret = new RetourSortieTraitementLicenceProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return lret;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualLicenceInputAndGroups.cs
        public async override Task<RetourAvecErreurProto> SetConfigurationProxy(ConfigurationProxyProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourAvecErreurProto lret;
            if (!l_Retour.YaEuErreur)
            {
                // The proto settings are converted to the service type before being stored, and
                // the service result is what gets returned.
                RetourAvecErreur r = l_Retour.Resultat.SetConfigurationProxy(MyConfigurationProxyProtoHelper.Make(request));
                lret = MyRetourAvecErreurProtoHelper.Make(r);
            }
            else
            {
                lret = MyRetourAvecErreurProtoHelper.Make(l_Retour);
            }
            return lret;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.LicenceProcessingOutputAndProxy.cs
        public async override Task<RetourConfigurationProxyProto> GetConfigurationProxy(Empty request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourConfigurationProxyProto lret;
            if (!l_Retour.YaEuErreur)
            {
                RetourConfigurationProxyDTO r = l_Retour.Resultat.GetConfigurationProxy();
                lret = MyRetourConfigurationProxyProtoHelper.Make(r);
            }
            else
            {
                lret = new RetourConfigurationProxyProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return lret;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ChecksCallbackAndExtensions.cs
        public async override Task<RetourBoolProto> GetIsNFR(Empty request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourBoolProto lret;
            if (!l_Retour.YaEuErreur)
            {
                bool r = l_Retour.Resultat.GetIsNFR();
                lret = new RetourBoolProto(r);
            }
            else
            {
                // A missing session reads as false here too, the same as a real false answer.
                lret = new RetourBoolProto(false); ;
            }
            return lret;
        }
#endif

        public async override Task<RetourSortieTraitementLicenceProto> SortieProcessLicenceManuel(CleTraitementProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourSortieTraitementLicenceProto lret;
            if (!l_Retour.YaEuErreur)
            {
                // Closes the manual process for the given key. The reply is built from the service
                // result.
                RetourAvecErreur<SortieTraitementLicence> r = l_Retour.Resultat.SortieProcessLicenceManuel(request.CleTraitement);
                lret = r.ToProto();
            }
            else
            {
                lret = new RetourAvecErreur<SortieTraitementLicence>(l_Retour).ToProto(); ;
            }
            return lret;
        }

#if DOUBLON // the same call stands in ServiceSerialisationServeur.SessionsAndPendingPublication.cs
        public async override Task<RetourAvecErreurProto> UnsetPublicationManuelleEnAttente(NomCompteProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourAvecErreurProto result;
            if (!l_Retour.YaEuErreur)
            {
                RetourAvecErreur l_ok = l_Retour.Resultat.UnsetPublicationManuelleEnAttente(request.Nom);
                result = MyRetourAvecErreurProtoHelper.Make(l_ok);
            }
            else
            {
                result = MyRetourAvecErreurProtoHelper.Make(l_Retour);
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualLicenceInputAndGroups.cs
        public async override Task<RetourStringProto> GetClePublicationManuelleEnAttente(NomCompteProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourStringProto result;
            if (!l_Retour.YaEuErreur)
            {
                string fr = l_Retour.Resultat.GetClePublicationManuelleEnAttente(request.Nom);
                result = new RetourStringProto(fr);
            }
            else
            {
                result = new RetourStringProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.SessionsAndPendingPublication.cs
        public async override Task<RetourBoolProto> GetIsPublicationManuelleEnAttente(NomCompteProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourBoolProto result;
            if (!l_Retour.YaEuErreur)
            {
                bool fr = l_Retour.Resultat.GetIsPublicationManuelleEnAttente(request.Nom);
                result = new RetourBoolProto(fr);
            }
            else
            {
                // A missing session cannot be told apart from "nothing pending".
                result = new RetourBoolProto(false);
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.ManualUpdatesAndProxy.cs
        public async override Task<RetourAvecErreurProto> SetPublicationManuelleEnAttente(SetPublicationManuelleEnAttenteRequest request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            RetourAvecErreurProto result;
            if (!l_Retour.YaEuErreur)
            {
                // The account name and key are stored together. GetClePublicationManuelleEnAttente
                // reads the key back by the same name.
                RetourAvecErreur l_ok = l_Retour.Resultat.SetPublicationManuelleEnAttente(request.Nom,request.Cle);
                result = MyRetourAvecErreurProtoHelper.Make(l_ok);
            }
            else
            {
                result = MyRetourAvecErreurProtoHelper.Make(l_Retour);
            }
            return result;
        }
#endif

#if DOUBLON // the same call stands in ServiceSerialisationServeur.EmbeddedAndUsers.cs
        public async override Task<ListeRetourUserLicenceDTOProto> AjouterUtilisateurs(ListeUserDTOProto request, ServerCallContext context)
        {
            RetourAvecErreur<ISerialisationSimple> l_Retour = GetSessionSerialisation(context);
            ListeRetourUserLicenceDTOProto result;
            if (!l_Retour.YaEuErreur)
            {
                // The whole user list is converted and sent in one call. The reply holds one
                // result per user, built by the helper.
                ListeRetourUserLicenceDTO l_Ok = l_Retour.Resultat.AjouterUtilisateurs(MyListeUserDTOProtoHelper.Make(request));
                result= MyListeRetourUserLicenceDTOProtoHelper.Make(l_Ok);
            }
            else
            {
                result = new ListeRetourUserLicenceDTOProto(MyRetourAvecErreurProtoHelper.Make(l_Retour));
            }
            return result;
        }
#endif
    }
}
