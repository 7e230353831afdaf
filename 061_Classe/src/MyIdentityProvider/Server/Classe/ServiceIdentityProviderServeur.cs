/*
 * Exposes identity-provider operations as a gRPC service. Each unary call converts its protobuf
 * request to a DTO with ToDto, calls the static ControleurIdentityProvider and maps the result
 * back to protobuf. On failure the controller's result is returned in the response's Erreur field,
 * and any exception is logged through Journal and also sent back as an error message instead of a
 * gRPC fault. Callbacks are keyed by the session key read from the call context. Initialiser
 * registers a callback with no writer. Abonner attaches the stream writer, holds the stream open
 * until the call is cancelled, then unregisters the session. Deconnecter also unregisters it.
 */
using Google.Protobuf;
using Grpc.Core;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.RPC.Server.Helper;
using MyIdentity.BI.MyEditeur;
using MyIdentity.Service.Converters;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Service.Converters;
using TelbeZa.RPC;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MyKernel.BI.Classe;

namespace MyIdentityProvider.Server.Classe
{
    /// <summary>
    /// Classe correspondant à la gestion 'serveur' gRpc d'un IdentityProvider
    /// </summary>
    public class ServiceIdentityProviderServeur : TelbeZa.RPC.IdentityProviderService.IdentityProviderServiceBase
    {
        /// <summary>
        /// Constructeur
        /// </summary>
        public ServiceIdentityProviderServeur()
		{
		}

        #region privée methods

        /// <summary>
        /// Méthode permettant d'attendre le signal d'annulation d'une connexion cliente
        /// </summary>
        private static Task AttendreAnnulation(CancellationToken cancellationToken)
        {
            //Création d'une tâche qui vas attendre le signal d'annulation
            var lTacheAttente = new TaskCompletionSource<object>();
            //On lie le signal d'annulation à la tache d'attente
            //Comme cela, la gestion de séparation se fait de manière centralisée
            //Astuce trouvé directement sur le site de GRPC
            //https://learn.microsoft.com/en-us/aspnet/core/grpc/streaming?view=aspnetcore-7.0#server-streaming-scenario
            cancellationToken.Register(() => lTacheAttente.SetResult(null));
            // The returned task completes, with a null result, when the token is cancelled: a
            // client disconnect or deadline on the gRPC call. If the token is already cancelled,
            // Register runs the callback at once, so the task is already complete. A token that
            // can never be cancelled gives a task that never completes.
            return lTacheAttente.Task;
        }

        #endregion

        #region Services

        /// <summary>
        /// Registers a callback entry for the caller's session with no token and no stream writer.
        /// Abonner later attaches a writer to that same session key. The controller's result, or
        /// the wrapped exception, is returned as a RetourAvecErreurProto.
        /// </summary>
        public override async Task<RetourAvecErreurProto> Initialiser(Empty empty, ServerCallContext context)
        {
            try
            {
                // The explicit casts give each null argument a static type for overload
                // resolution. MyGrpcHelper.GetCleSession is called here in static form, while the
                // other methods use the extension form context.GetCleSession().
                return ConverterIdentityHelper.ToProto(ControleurIdentityProvider.RegisterCallBack(MyGrpcHelper.GetCleSession(context), (Jeton)null, (IServerStreamWriter<CallBackResponseChargementCacheIdentityProvider>)null));
            }
            catch (Exception ex)
            {
                // The exception is logged first, then wrapped in a RetourAvecErreur so that the
                // client receives an error result and not a failed RPC.
                Journal.EcrireException(ex);
                RetourAvecErreur lRetourAvecErreur = new RetourAvecErreur(ex, true);
                return ConverterIdentityHelper.ToProto(lRetourAvecErreur);
            }
        }

        /// <summary>
        /// Méthode permettant de tester la connexion avec un identity provider
        /// </summary>
        public override async Task<RetourAvecErreurProto> TesterConnexion(ConfigurationIdentityProviderProto request, ServerCallContext context)
        {
            try
            {
                // The protobuf configuration is converted to its DTO before the controller tests
                // the connection, and the controller's result is converted back unchanged.
                RetourAvecErreur lRetourAvecErreur = ControleurIdentityProvider.TesterConnexion(request.ToDto());
                return ConverterIdentityHelper.ToProto(lRetourAvecErreur);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Unlike Initialiser, the exception is converted directly by
                // ConverterIdentityHelper and not wrapped in a RetourAvecErreur first.
                return ConverterIdentityHelper.ToProto(ex);

            }
        }

        /// <summary>
        /// Méthode permettant de récupérer la version du service
        /// </summary>
        public override async Task<GetVersionResponse> GetVersion(Empty request, ServerCallContext context)
        {
            // Unlike the other calls, nothing here is wrapped in try/catch. Any exception is
            // neither caught nor logged by this method and reaches the gRPC framework. Because
            // nothing is awaited, the method completes synchronously.
            return new GetVersionResponse() { InfoVersion = Editeur.VersionComplete };
        }

        /// <summary>
        /// Méthode permettant de gérer les connexions clientes pour l'abonnement au chargement en cache des identity provider
        /// </summary>
        public override async Task Abonner(Empty empty, IServerStreamWriter<CallBackResponseChargementCacheIdentityProvider> responseStream, ServerCallContext context)
        {
            // The session key is read once and used for both the attach and the unregister, so
            // both act on the same callback entry.
            CleSession lCleSession = context.GetCleSession();
            // After this call the controller can push
            // CallBackResponseChargementCacheIdentityProvider messages to this client through
            // responseStream.
            ControleurIdentityProvider.AttachCallBackWriter(lCleSession, responseStream);
            // A server-streaming call ends when this method returns, and the stream can then no
            // longer be written. Awaiting cancellation keeps the stream open for as long as the
            // client stays connected.
            await ServiceIdentityProviderServeur.AttendreAnnulation(context.CancellationToken);
            // Runs only after cancellation, so the writer stays registered for the whole lifetime
            // of the stream.
            ControleurIdentityProvider.UnregisterCallBack(lCleSession);
        }

        /// <summary>
        /// Permet de se déconnecter du service de serveur de subscrtion
        /// </summary>
        /// <param name="empty"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        public override async Task<RetourAvecErreurProto> Deconnecter(Empty empty, ServerCallContext context)
        {
            try
            {
                // Uses the same session key as Abonner, so the client can drop its callback entry
                // explicitly without waiting for its stream to be cancelled. On success,
                // RetourAvecErreur.OperationReussie is returned.
                ControleurIdentityProvider.UnregisterCallBack(context.GetCleSession());
                return ConverterIdentityHelper.ToProto(RetourAvecErreur.OperationReussie);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                RetourAvecErreur lRetourAvecErreur = new RetourAvecErreur(ex, true);
                return ConverterIdentityHelper.ToProto(lRetourAvecErreur);
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les utilisateurs contenu dans un groupe donné par son sid
        /// </summary>
        public override async Task<ListeSidsUtilisateursIdentityProviderResponse> GetSidsUtilisateursBySidGroupe(GetBySidRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des utilisateurs
                RetourAvecErreurIdentityProvider<List<string>> lRetour = ControleurIdentityProvider.GetSidsUtilisateursBySidGroupe(request.Configuration.ToDto(), request.Sid);
                // TryGetErreurProto returns true and sets the error proto when the controller's
                // result carries an error. Otherwise lRetour.Retour holds the SIDs, which the
                // collection initializer adds into the repeated Sids field.
                if (lRetour.TryGetErreurProto<List<string>>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new ListeSidsUtilisateursIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return new ListeSidsUtilisateursIdentityProviderResponse { Liste = new ListeSidsUtilisateursIdentityProviderProto { Sids = { lRetour.Retour } } };
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it in Erreur as ex.ToProto(true), so the response
                // carries either an Erreur or a Liste, never both.
                return new ListeSidsUtilisateursIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations d'un utilisateur à partir de son sid
        /// </summary>
        public override async Task<InfoUtilisateurIdentityProviderResponse> GetInfoUtilisateurBySid(GetInfoUtilisateurBySidRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des utilisateurs
                RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> lRetour = ControleurIdentityProvider.GetInfoUtilisateurBySid(request.Requete.Configuration.ToDto(), request.Requete.Sid, request.IsRecupererGroupes, request.IsChargementHorsCache, request.IsChargerGroupesParents);
                // The three flags from the request (IsRecupererGroupes, IsChargementHorsCache,
                // IsChargerGroupesParents) are passed to the controller unchanged. The
                // configuration and the SID come from the nested Requete message.
                if (lRetour.TryGetErreurProto<InfoUtilisateurIdentityProvider>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new InfoUtilisateurIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return new InfoUtilisateurIdentityProviderResponse { Info = lRetour.Retour.ToProto() };
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Same error path as the other lookups: log the exception, then return it in
                // Erreur instead of Info.
                return new InfoUtilisateurIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations d'un utilisateur à partir de son nom
        /// </summary>
        public override async Task<InfoUtilisateurIdentityProviderResponse> GetInfoUtilisateurByNom(GetInfoUtilisateurByNomRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des utilisateurs
                RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> lRetour = ControleurIdentityProvider.GetInfoUtilisateurByNom(request.Requete.Configuration.ToDto(), request.Requete.Recherche, request.IsRecupererGroupes);
                // Only IsRecupererGroupes is forwarded here. The Recherche text of the nested
                // request is passed as the name to look up.
                if (lRetour.TryGetErreurProto<InfoUtilisateurIdentityProvider>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new InfoUtilisateurIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return new InfoUtilisateurIdentityProviderResponse { Info = lRetour.Retour.ToProto() };
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new InfoUtilisateurIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations d'un utilisateur à partir de son login
        /// </summary>
        public override async Task<InfoUtilisateurIdentityProviderResponse> GetInfoUtilisateurByLogin(GetInfoUtilisateurByLoginRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des utilisateurs
                RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> lRetour = ControleurIdentityProvider.GetInfoUtilisateurByLogin(request.Requete.Configuration.ToDto(), request.Requete.Recherche, request.IsChargementHorsCacheAutorise, false);
                // The client controls out-of-cache loading through IsChargementHorsCacheAutorise.
                // The controller's fourth argument is fixed to false, so clients cannot set it
                // through this call.
                if (lRetour.TryGetErreurProto<InfoUtilisateurIdentityProvider>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new InfoUtilisateurIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return new InfoUtilisateurIdentityProviderResponse { Info = lRetour.Retour.ToProto() };
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new InfoUtilisateurIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations des utilisateurs contenus dans un groupe donné par son sid
        /// </summary>
        public override async Task<ListeInfosUtilisateursIdentityProviderResponse> GetInfosUtilisateursBySidGroupe(GetInfosUtilisateursBySidGroupeRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des utilisateurs
                RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> lRetour = ControleurIdentityProvider.GetInfosUtilisateursBySidGroupe(request.Requete.Configuration.ToDto(), request.Requete.Sid, request.GetOnlyIsActive);
                // GetOnlyIsActive is forwarded unchanged. On success the list converter builds the
                // whole ListeInfosUtilisateursIdentityProviderResponse itself, instead of the
                // value being wrapped in an Info field as the single-user calls do.
                if (lRetour.TryGetErreurProto<List<InfoUtilisateurIdentityProvider>>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new ListeInfosUtilisateursIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return lRetour.Retour.ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new ListeInfosUtilisateursIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }


        /// <summary>
        /// Méthode permettant de récupérer les informations des utilisateurs contenus correspondant à une recherche
        /// </summary>
        public override async Task<ListeInfosUtilisateursIdentityProviderResponse> GetInfosUtilisateursBySearch(GetInfosUtilisateursBySearchRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des utilisateurs
                RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> lRetour = ControleurIdentityProvider.GetInfosUtilisateursBySearch(request.Requete.Configuration.ToDto(), request.Requete.Recherche, request.IsRecupererGroupes);
                // Forwards the search text and IsRecupererGroupes. As with the SID-group call, the
                // success path returns the converter's response object directly.
                if (lRetour.TryGetErreurProto<List<InfoUtilisateurIdentityProvider>>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new ListeInfosUtilisateursIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return lRetour.Retour.ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new ListeInfosUtilisateursIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations des utilisateurs contenus correspondant à une recherche
        /// </summary>
        public override async Task<ListeInfosUtilisateursIdentityProviderResponse> GetInfosUtilisateursByEmail(GetInfosUtilisateursByEmailRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des utilisateurs
                RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> lRetour = ControleurIdentityProvider.GetInfosUtilisateursByEmail(request.Requete.Configuration.ToDto(), request.Requete.Recherche, request.RetournerUniquementPremierResultat);
                // The e-mail search text and RetournerUniquementPremierResultat are passed
                // unchanged to the controller, which decides how many results to return.
                if (lRetour.TryGetErreurProto<List<InfoUtilisateurIdentityProvider>>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new ListeInfosUtilisateursIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return lRetour.Retour.ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new ListeInfosUtilisateursIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations des utilisateurs à partir des sids
        /// </summary>
        public override async Task<ListeInfosUtilisateursIdentityProviderResponse> GetInfosUtilisateursBySids(GetInfosByListRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des utilisateurs
                RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> lRetour = ControleurIdentityProvider.GetInfosUtilisateursBySids(request.Configuration.ToDto(), request.Identifiers.ToList());
                // ToList copies the repeated Identifiers field into a List<string>, which is the
                // type the controller takes. Here the identifiers are read as user SIDs.
                if (lRetour.TryGetErreurProto<List<InfoUtilisateurIdentityProvider>>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new ListeInfosUtilisateursIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return lRetour.Retour.ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new ListeInfosUtilisateursIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations d'un groupe d'utilisateurs donné par son sid
        /// </summary>
        public override async Task<InfoGroupeIdentityProviderResponse> GetInfoGroupeBySid(GetBySidRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération du groupe
                RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> lRetour = ControleurIdentityProvider.GetInfoGroupeBySid(request.Configuration.ToDto(), request.Sid);
                // Single-group lookup by SID. On success the group DTO is converted and wrapped in
                // the Info field of the response.
                if (lRetour.TryGetErreurProto<InfoGroupeIdentityProvider>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new InfoGroupeIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return new InfoGroupeIdentityProviderResponse { Info = lRetour.Retour.ToProto() };
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new InfoGroupeIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer toutes les informations des groupes d'un idnetity provider
        /// </summary>
        public override async Task<ListeInfosGroupesIdentityProviderResponse> GetAllInfosGroupes(ConfigurationIdentityProviderProto request, ServerCallContext context)
        {
            try
            {
                //Récupération des groupes
                RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> lRetour = ControleurIdentityProvider.GetAllInfosGroupes(request.ToDto());
                // The whole request is the provider configuration, so no filter is sent and the
                // controller chooses which groups to return.
                if (lRetour.TryGetErreurProto<List<InfoGroupeIdentityProvider>>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new ListeInfosGroupesIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return lRetour.Retour.ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new ListeInfosGroupesIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations des groupes par recherche
        /// </summary>
        public override async Task<ListeInfosGroupesIdentityProviderResponse> GetInfosGroupesBySearch(GetBySearchRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des groupes
                RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> lRetour = ControleurIdentityProvider.GetInfosGroupesBySearch(request.Configuration.ToDto(), request.Recherche);
                // Forwards the configuration and the Recherche text. The list converter produces
                // the complete response on success.
                if (lRetour.TryGetErreurProto<List<InfoGroupeIdentityProvider>>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new ListeInfosGroupesIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return lRetour.Retour.ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new ListeInfosGroupesIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations des groupes par noms
        /// </summary>
        public override async Task<ListeInfosGroupesIdentityProviderResponse> GetInfosGroupesByNoms(GetInfosByListRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des groupes
                RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> lRetour = ControleurIdentityProvider.GetInfosGroupesByNoms(request.Configuration.ToDto(), request.Identifiers.ToList());
                // GetInfosByListRequest is shared with GetInfosUtilisateursBySids and
                // GetInfosGroupesBySids. In this method its Identifiers are handed to the
                // controller as group names.
                if (lRetour.TryGetErreurProto<List<InfoGroupeIdentityProvider>>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new ListeInfosGroupesIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return lRetour.Retour.ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new ListeInfosGroupesIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations des groupes par sids
        /// </summary>
        public override async Task<ListeInfosGroupesIdentityProviderResponse> GetInfosGroupesBySids(GetInfosByListRequest request, ServerCallContext context)
        {
            try
            {
                //Récupération des groupes
                RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> lRetour = ControleurIdentityProvider.GetInfosGroupesBySids(request.Configuration.ToDto(), request.Identifiers.ToList());
                // Same request shape as GetInfosGroupesByNoms, but here the Identifiers are handed
                // to the controller as group SIDs.
                if (lRetour.TryGetErreurProto<List<InfoGroupeIdentityProvider>>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new ListeInfosGroupesIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return lRetour.Retour.ToProto();
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it as ex.ToProto(true) in Erreur.
                return new ListeInfosGroupesIdentityProviderResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de vérifier l'existence d'une liste d'utilisateurs
        /// </summary>
        public override async Task<RetourAvecListErreurProto> VerifierExistenceUtilisateurs(VerifierExistenceUtilisateursRequest request, ServerCallContext context)
        {
            try
            {
                // The controller returns a RetourAvecListErreur. Its Erreurs collection is the
                // only content of the response; no other payload exists.
                RetourAvecListErreur lRetour = ControleurIdentityProvider.VerifierExistenceUtilisateurs(request.Configuration.ToDto(), request.Logins.ToList());
                var lRetourAvecErreur = new RetourAvecListErreurProto();
                // Each controller error is converted one by one, in the controller's order, into
                // the repeated Erreurs field.
                lRetourAvecErreur.Erreurs.Add(lRetour.Erreurs.Select(x => x.ToProto()));
                return lRetourAvecErreur;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                var lRetourAvecErreur = new RetourAvecListErreurProto();
                // An exception gives a list with exactly one entry, built from the exception, in
                // the same Erreurs field that normally holds the controller's errors.
                lRetourAvecErreur.Erreurs.Add(ConverterIdentityHelper.ToProto(ex));
                return lRetourAvecErreur;
            }
        }

        /// <summary>
        /// Méthode permettant de vérifier l'existence d'une liste de groupes
        /// </summary>
        public override async Task<RetourAvecListErreurProto> VerifierExistenceGroupes(VerifierExistenceGroupesRequest request, ServerCallContext context)
        {
            try
            {
                // Same pattern as VerifierExistenceUtilisateurs. The repeated GroupNames field is
                // copied to a list and the resulting errors are converted into the response list.
                RetourAvecListErreur lRetour = ControleurIdentityProvider.VerifierExistenceGroupes(request.Configuration.ToDto(), request.GroupNames.ToList());
                var lRetourAvecErreur = new RetourAvecListErreurProto();
                lRetourAvecErreur.Erreurs.Add(lRetour.Erreurs.Select(x => x.ToProto()));
                return lRetourAvecErreur;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                var lRetourAvecErreur = new RetourAvecListErreurProto();
                // As for users, an exception gives a single-entry Erreurs list.
                lRetourAvecErreur.Erreurs.Add(ConverterIdentityHelper.ToProto(ex));
                return lRetourAvecErreur;
            }
        }

        /// <summary>
        /// Méthode permettant de vérifier le password
        /// </summary>
        public override async Task<VerifierPasswordResponse> VerifierMotDePasse(VerifierMotDePasseRequest request, ServerCallContext context)
        {
            try
            {
                // The login, the already-encrypted password and the salt are passed as received,
                // and the last argument is fixed to true. A wrong password is a success result
                // with IsPasswordOk false, not an Erreur.
                RetourAvecErreurIdentityProvider<bool> lRetour = ControleurIdentityProvider.VerifierMotDePasse(request.Configuration.ToDto(), request.Login, request.PasswordCrypted, request.Sel, true);
                if (lRetour.TryGetErreurProto<bool>(out RetourAvecErreurIdentityProviderProto? lRetourAvecErreur))
                    return new VerifierPasswordResponse { Erreur = lRetourAvecErreur };
                else
                    return new VerifierPasswordResponse { IsPasswordOk = lRetour.Retour };
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and returns it in Erreur, so IsPasswordOk is left unset on
                // failure.
                return new VerifierPasswordResponse { Erreur = ex.ToProto(true) };
            }
        }

        /// <summary>
        /// Méthode permettant de charger le cache des identity provider
        /// </summary>
        public override async Task<RetourAvecErreurProto> ChargerCacheIdentityProvider(ConfigurationIdentityProviderProto request, ServerCallContext context)
        {
            try
            {
                // Together with Abonner, one of only two methods that actually await. The cache
                // load runs asynchronously, and its result is converted to the
                // RetourAvecErreur<bool> form with ToRetour before ToProto.
                RetourAvecErreur lRetourAvecErreur = await ControleurIdentityProvider.ChargerCacheIdentityProviderAsync(request.ToDto());
                return ConverterIdentityHelper.ToProto(lRetourAvecErreur.ToRetour<bool>());
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // Logs the exception and converts it directly with
                // ConverterIdentityHelper.ToProto.
                return ConverterIdentityHelper.ToProto(ex);
            }
        }

        /// <summary>
        /// Méthode permettant de récupérer les informations de chargement du cache des identity provider
        /// </summary>
        public override async Task<InfoChargementCacheIdentityProviderResponse> GetInfoChargementCacheIdentityProvider(ConfigurationIdentityProviderProto request, ServerCallContext context)
        {
            try
            {
                // This controller call returns a plain RetourAvecErreur<T>, not the
                // identity-provider variant. TryGetErreurProto therefore yields a
                // RetourAvecErreurProto, with the type argument inferred from
                // lInfoChargementCache.
                RetourAvecErreur<InfoChargementCacheIdentityProvider> lInfoChargementCache = ControleurIdentityProvider.GetInfoChargementCacheIdentityProvider(request.ToDto());
                if (lInfoChargementCache.TryGetErreurProto(out RetourAvecErreurProto? lRetourAvecErreur))
                    return new InfoChargementCacheIdentityProviderResponse { Erreur = lRetourAvecErreur };
                else
                    return new InfoChargementCacheIdentityProviderResponse { Info = lInfoChargementCache.Retour.ToProto() };
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // ConverterIdentityHelper.ToProto(ex) is used instead of ex.ToProto(true). It
                // produces a RetourAvecErreurProto, the same type this response's Erreur field
                // receives in the branch above.
                return new InfoChargementCacheIdentityProviderResponse { Erreur = ConverterIdentityHelper.ToProto(ex) };
            }
        }

        #endregion
    }
}
