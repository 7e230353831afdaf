/*
 * Builds a Microsoft Graph client from the configured tenant, client id and decrypted client
 * secret, and uses it to answer identity-provider queries about Azure AD users and groups. The
 * synchronous overrides required by the base class block on private async methods. Those methods
 * page through Graph results with PageIterator and map each User or Group through
 * DelegateHolder.ToInfo. A full cache load runs in a fixed order: all users, then all groups, then
 * the transitive user members of each group, loaded concurrently through an Orchestrator. Single
 * lookups by login, id or group id write into the caller's cache, so users and groups end up as
 * shared instances linked in both directions, while resolving a login and requesting a token are
 * left to subclasses.
 */
using Azure.Core;
using Azure.Identity;
using Microsoft.Graph;
using Microsoft.Graph.Models;
using Microsoft.Graph.Users.Item.TransitiveMemberOf;
using Microsoft.Graph.Users.Item.TransitiveMemberOf.GraphGroup;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.FW.Classe;
using MyTranslation.FW;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyAzureActiveDirectory.FW.Classe
{
    /// <summary>
    /// Subclasses supply how a login is resolved and how a token is requested. All direct Graph
    /// access lives here and shares the single client built in the constructor.
    /// </summary>
    public abstract class IdentityProviderAzureBase : MyIdentityProvider.FW.Classe.IdentityProviderBase
    {
        /// <summary>
        /// Kept for the progress callbacks, for the text of InfoConfiguration and for the
        /// group-not-found message.
        /// </summary>
        private readonly IConfigurationIdentityProviderGraph _Configuration;

        /// <summary>
        /// Holds the concurrency limit handed to the Orchestrator when group members are loaded.
        /// </summary>
        private readonly struct MyConst
        {
            public const Byte NombreMaxThread = 20;
        }

        /// <summary>
        /// Created once per instance in the constructor. Every Graph request below uses it,
        /// including the page iterators that follow next-page links through it.
        /// </summary>
        protected readonly GraphServiceClient _GraphServiceClient;

        /// <summary>
        /// Le gestionnaire HTTP des demandes de jeton (un nouveau par client, que le client libère)
        /// </summary>
        protected static System.Net.Http.HttpMessageHandler LienWebService => new System.Net.Http.HttpClientHandler();

        /// <summary>
        /// Message d'une demande de jeton qui n'a rien rendu
        /// </summary>
        protected static String MessageErreurRecuperationCle => Traduction.rs_ProblemeConnexionIdentityProvider;

        /// <summary>
        /// Credential behind _GraphServiceClient. It must exist before the client, because the
        /// client is constructed from it.
        /// </summary>
        private readonly ClientSecretCredential _ClientSecretCredential;

        /// <summary>
        /// Retourner l'utilisateur Azure correspondant au login, sans passer par le cache
        /// </summary>
        protected abstract Task<RetourAvecErreur<User>> InterneGetUtilisateurHorsCacheByLogin(String login);

        /// <summary>
        /// Générer un token pour le login et le mot de passe crypté
        /// </summary>
        protected abstract Task<RetourAvecErreur<String>> InterneGenererTokenParHttpClient(String login, String passwordCrypted, String sel);

        /// <summary>
        /// Initialisation d'un IdentityProvider
        /// </summary>
        internal IdentityProviderAzureBase(
        IConfigurationIdentityProviderGraph configuration,
        IServiceIdentityProviderCallBack? callback = null,
        Action<InfoRechargementCacheIdentityProvider>? onRechargementCacheIdentityProvider = null
        ) : base(configuration, callback, onRechargementCacheIdentityProvider)
        {

            this._Configuration = configuration;

            // Both fields are still unassigned at this point, so both blocks run on each
            // construction: the credential first, then the client that depends on it.
            if (_ClientSecretCredential == null)
            {
                // The stored ClientSecret is decrypted with MyDES, with the client id passed as
                // its second argument, and then handed to ClientSecretCredential along with the
                // tenant and client ids.
                _ClientSecretCredential = new ClientSecretCredential(configuration.TenantId, configuration.ClientId, MyDES.DeCrypter(configuration.ClientSecret, configuration.ClientId));
            }

            if (_GraphServiceClient == null)
            {
                _GraphServiceClient = new GraphServiceClient(_ClientSecretCredential);
            }

        }


        /// <summary>
        /// Property names produced by nameof form the $select list of every user query here, so
        /// only these fields are requested for returned User objects.
        /// </summary>
        protected readonly static string[] _SelectParamInfoUtilisateur = [
            nameof(User.Id)

            , nameof(User.DisplayName)
            , nameof(User.UserPrincipalName)
            , nameof(User.OnPremisesSecurityIdentifier)
            , nameof(User.CreatedDateTime)
            , nameof(User.UserType)
            , nameof(User.EmployeeId)
        ];

        /// <summary>
        /// Plays the same role for group queries: only the id and the display name are requested.
        /// </summary>
        protected readonly static string[] _SelectParamInfoGroupe = [
            nameof(Group.Id)
            , nameof(Group.DisplayName)
        ];




        /// <summary>
        /// Retourner l'information de connexion
        /// </summary>
        protected override String InfoConfiguration()
        {
            // Builds a one-line description from the configured Authority and ClientId, with
            // translated labels.
            return $"{Traduction.rs_Authority} : {_Configuration.Authority} - {Traduction.rs_IDClient} : {_Configuration.ClientId}";
        }

        /// <summary>
        /// Tester la connexion
        /// </summary>
        public override RetourAvecErreur TesterConnexion()
        {
            // Blocks the calling thread until the async test finishes, then returns its result.
            return TesterConnexionAsync().Result;
        }
        private async Task<RetourAvecErreur> TesterConnexionAsync()
        {
            try
            {
                // Uses the smallest query possible, one user and one field. A success shows that
                // the credential is accepted and Graph is reachable, without transferring a list
                // of users.
                await _GraphServiceClient.Users.GetAsync(requestConfiguration =>
                {
                    requestConfiguration.QueryParameters.Select = ["displayName"];
                    requestConfiguration.QueryParameters.Top = 1;
                });

                return new RetourAvecErreur(true, Traduction.rs_ConnexionRealiseeAvecSucces, null, false, null);
            }
            catch (System.Exception ex)
            {
                // Any exception, whether raised by authentication or by the request, becomes a
                // failure result carrying the exception and the generic connection message.
                return new RetourAvecErreur(ex, false, Traduction.rs_ProblemeConnexionIdentityProvider);
            }
        }

        protected override RetourAvecErreurIdentityProvider<Boolean> InterneVerifierMotDePasse(String login, String passwordCrypted, String sel, CacheIdentityProvider? cache)
        {
            // The subclass tries to obtain a token for the login with the encrypted password and
            // salt. The password counts as correct only when this yields a non-blank token.
            var resultat = InterneGenererTokenParHttpClient(login, passwordCrypted, sel).Result;

            if (resultat.TryGetRetour(out var token))
            {
                if (String.IsNullOrWhiteSpace(token) == false)
                {
                    return RetournerResultat(true, true);
                }
            }

            // Reached both when the token request reports an error and when it succeeds with a
            // blank token. In either case the message passed on is whatever resultat carries.
            return RetournerResultat(false, false, resultat.MessageErreur);
        }

        /// <summary>
        /// Rechercher l'utilisateur par son sid et le retourner
        /// </summary> 
        protected override RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> InterneGetInfoUtilisateurBySid(String sid, CacheIdentityProvider? cache, Boolean isChargerGroupesParents = false)
        {
            // The sid is used directly as the Graph user key, and the async lookup result is
            // wrapped for the base class.
            return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>(GetInfoUtilisateurBySidAsync(sid, cache).Result, true);
        }


        /// <summary>
        /// Recherche si le login existe et le retourner
        /// </summary> 
        protected override RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> InterneGetInfoUtilisateurByLogin(String login, CacheIdentityProvider? cache, Boolean isChargerGroupesParents = false)
        {
            // Resolving the login is left to the subclass through
            // InterneGetUtilisateurHorsCacheByLogin; this wrapper only blocks on the async chain.
            return new RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider>(GetInfoUtilisateurByLoginAsync(login, cache).Result, true);
        }

        /// <summary>
        /// Retourner l'information d'un groupe
        /// </summary>
        protected override RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> InterneGetInfoGroupeBySid(String sid, CacheIdentityProvider? cache)
        {
            // Blocks on GetInfoGroupeBySidAsync, which also loads the group's transitive user
            // members into the cache.
            return new RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider>(GetInfoGroupeBySidAsync(sid, cache).Result, true);
        }

        /// <summary>
        /// Recharger le cache
        /// </summary> 
        protected override RetourAvecErreurIdentityProvider<CacheIdentityProviderTravail> InterneChargerCacheIdentityProvider()
        {
            // From the base class's point of view the full reload is synchronous, and the working
            // cache it returns is built from scratch on each call.
            return new RetourAvecErreurIdentityProvider<CacheIdentityProviderTravail>(chargerCacheIdentityProviderAsync().Result, true);
        }


        /// <summary>
        /// Recharger le cache
        /// </summary> 
        private async Task<RetourAvecErreur<CacheIdentityProviderTravail>> chargerCacheIdentityProviderAsync()
        {
            // Progress is reported before each phase, so a listener sees users, then groups, then
            // finalisation. ChargementGroupes is reported twice: before groups are listed and
            // again before their members are loaded.
            CallBack_Chargement_EnCours(_Configuration, EnumProgressionChargementCacheIdP.ChargementUtilisateurs);

            var cacheTravail = new CacheIdentityProviderTravail();

            //Chargement des utilisateurs
            var resultatHttp = await InterneListerUtilisateurs(cacheTravail.Utilisateurs);
            // Users are loaded first, straight into cacheTravail.Utilisateurs. If that fails, the
            // error is converted to the return type and no group request is made.
            if (!resultatHttp.IsOperationReussie)
            {
                return RetourAvecErreurHelper.ToRetour<CacheIdentityProviderTravail>(resultatHttp);
            }

            CallBack_Chargement_EnCours(_Configuration, EnumProgressionChargementCacheIdP.ChargementGroupes);

            // Listing groups returns only ids and names; their members are not loaded at this
            // stage.
            var chargementDesGroupes = await InterneListerGroupes();

            if (chargementDesGroupes.TryGetRetour(out var groupes) == false)
            {
                return RetourAvecErreurHelper.ToRetour<CacheIdentityProviderTravail>(chargementDesGroupes);
            }

            CallBack_Chargement_EnCours(_Configuration, EnumProgressionChargementCacheIdP.ChargementGroupes);

            // With no groups, member loading is skipped and the cache holds users only.
            if (groupes.Any())
            {
                // Member loading writes into the same cacheTravail and reuses the user instances
                // from the first phase, so each user's Groupes fills in as groups are processed.
                var resultat = await InterneChargerMembresDesGroupes(groupes, cacheTravail);
                if (!resultat.IsOperationReussie)
                {
                    return RetourAvecErreurHelper.ToRetour<CacheIdentityProviderTravail>(resultat);
                }
            }

            CallBack_Chargement_EnCours(_Configuration, EnumProgressionChargementCacheIdP.Finalisation);

            // The working cache converts implicitly to the success result.
            return cacheTravail;
        }


        /// <summary>
        /// Rejects a blank login before making any request, then asks the subclass for the Graph
        /// user. A user without an id falls through to the not-found message built from the login.
        /// </summary>
        private async Task<RetourAvecErreur<InfoUtilisateurIdentityProvider>> GetInfoUtilisateurByLoginAsync(String login, CacheIdentityProvider? cache)
        {
            if (String.IsNullOrWhiteSpace(login))
            {
                return new RetourAvecErreur<InfoUtilisateurIdentityProvider>(Traduction.rs_LeLoginNePeutPasEtreVide);
            }

            try
            {
                var resultat = await InterneGetUtilisateurHorsCacheByLogin(login);

                if (resultat.TryGetRetour(out var utilisateur) == false)
                {
                    // A failure from the subclass is passed on unchanged apart from its result
                    // type.
                    return RetourAvecErreurHelper.ToRetour<InfoUtilisateurIdentityProvider>(resultat);
                }

                if (String.IsNullOrWhiteSpace(utilisateur?.Id) == false)
                {
                    return await GetInfoUtilisateurAsync(utilisateur, cache);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions, including those thrown while the user's groups are loaded, are
                // logged and returned as a failed result instead of propagating.
                Journal.EcrireException(ex);
                return new RetourAvecErreur<InfoUtilisateurIdentityProvider>(ex);
            }

            return new RetourAvecErreur<InfoUtilisateurIdentityProvider>(string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, login));
        }

        /// <summary>
        /// Follows the same flow as the login lookup, but the Graph request is made here, with the
        /// sid as the user key and the shared select list.
        /// </summary>
        private async Task<RetourAvecErreur<InfoUtilisateurIdentityProvider>> GetInfoUtilisateurBySidAsync(String sid, CacheIdentityProvider? cache)
        {
            if (String.IsNullOrWhiteSpace(sid))
            {
                return new RetourAvecErreur<InfoUtilisateurIdentityProvider>(Traduction.rs_LIdentifiantNePeutPasEtreVide);
            }

            try
            {
                var utilisateurs = await _GraphServiceClient.Users[sid].GetAsync(requestConfiguration =>
                {
                    requestConfiguration.QueryParameters.Select = _SelectParamInfoUtilisateur;
                });


                if (String.IsNullOrWhiteSpace(utilisateurs?.Id) == false)
                {
                    return await GetInfoUtilisateurAsync(utilisateurs, cache);
                }
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<InfoUtilisateurIdentityProvider>(ex);
            }

            // Reached when Graph returned no user or a user without an id; the message reuses the
            // sid.
            return new RetourAvecErreur<InfoUtilisateurIdentityProvider>(default(InfoUtilisateurIdentityProvider), false, string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, sid), null, false, null);
        }
        /// <summary>
        /// Converts the Graph user and stores it in cache.Utilisateurs under its Sid, replacing any
        /// earlier entry. It then loads every group the user belongs to, directly or through
        /// nesting, 500 per page. cache is dereferenced right away, so a null cache throws, and the
        /// caller's catch turns that into a failed result.
        /// </summary>
        private async Task<InfoUtilisateurIdentityProvider> GetInfoUtilisateurAsync(User user, CacheIdentityProvider cache)
        {
            var info = DelegateHolder.ToInfo(user);

            cache.Utilisateurs[info.Sid] = info;

            var groupes = await _GraphServiceClient.Users[info.Sid].TransitiveMemberOf.GraphGroup.GetAsync(requestConfiguration =>
            {
                requestConfiguration.QueryParameters.Select = _SelectParamInfoGroupe;
                requestConfiguration.QueryParameters.Top = 500;
            });

            // A null first page is treated as an error and thrown; the caller's catch logs it and
            // returns a failure.
            if (groupes == null)
            {
                throw new Exception($"Aucun groupe n'a été retourné pour l'utilisateur {info.Nom} ({info.Sid})");
            }

            // PageIterator runs the lambda for each group on every page, following next links
            // through _GraphServiceClient; returning true keeps the iteration going.
            var pageIterator = PageIterator<Group, GroupCollectionResponse>.CreatePageIterator(
                _GraphServiceClient,
                groupes,
                group =>
                {
                    var groupeAzure = DelegateHolder.ToInfo(group);

                    info.Groupes[groupeAzure.Sid] = groupeAzure;

                    // The fresh group is stored first and then replaced by the cached instance
                    // when one exists, so users share a single group object. Example: if
                    // cache.Groupes already holds group G with its members loaded, info.Groupes[G]
                    // ends up pointing to that object rather than to the new, memberless one.
                    // Otherwise the new object is added to both dictionaries.
                    if (cache.Groupes.TryGetValue(groupeAzure.Sid, out var newGroupe))
                    {
                        info.Groupes[groupeAzure.Sid] = newGroupe;
                    }
                    else
                    {
                        info.Groupes[groupeAzure.Sid] = groupeAzure;
                        cache.Groupes[groupeAzure.Sid] = groupeAzure;
                    }

                    return true;
                }
            );

            await pageIterator.IterateAsync();

            // The returned info is the same instance placed in cache.Utilisateurs, now with its
            // Groupes filled.
            return info;
        }
        /// <summary>
        /// Reads a single group by id with the group select list, then delegates member loading to
        /// GetInfoGroupeAsync. Exceptions are logged and returned as failures.
        /// </summary>
        private async Task<RetourAvecErreur<InfoGroupeIdentityProvider>> GetInfoGroupeBySidAsync(String sid, CacheIdentityProvider? cache)
        {
            try
            {
                var groupe = await _GraphServiceClient.Groups[sid].GetAsync(requestConfiguration =>
                {
                    requestConfiguration.QueryParameters.Select = _SelectParamInfoGroupe;
                });

                if (String.IsNullOrWhiteSpace(groupe?.Id) == false)
                {
                    return await GetInfoGroupeAsync(groupe, cache);
                }
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<InfoGroupeIdentityProvider>(ex);
            }

            // The not-found message includes both the sid and the configuration description, so
            // the domain that was searched is visible.
            return new RetourAvecErreur<InfoGroupeIdentityProvider>(default(InfoGroupeIdentityProvider), false, string.Format(Traduction.rs_GroupeXPasEteTrouveSurDomaineY, sid, _Configuration.InfoConfiguration()), null, false, null);
        }

        /// <summary>
        /// Wraps the caller's user and group dictionaries in a working cache so that chargerEnfant
        /// can be reused, then writes the working cache's dictionaries back onto cache.
        /// </summary>
        private async Task<InfoGroupeIdentityProvider> GetInfoGroupeAsync(Group groupe, CacheIdentityProvider cache)
        {
            var info = DelegateHolder.ToInfo(groupe);

            var cacheTravail = new CacheIdentityProviderTravail(cache.Utilisateurs, cache.Groupes);

            var result = await chargerEnfant(info, cacheTravail);

            cache.Groupes = cacheTravail.Groupes;
            cache.Utilisateurs = cacheTravail.Utilisateurs;

            // The cached group is preferred when it is fully loaded. Example: if G was already
            // loaded by a full reload, chargerEnfant returns at once and the cached G, with its
            // members, is returned. If G was cached but not fully loaded, TryAdd keeps the old
            // entry, the check fails, and the freshly loaded info is returned instead.
            return cache.Groupes.TryGetValue(info.Sid, out var groupeCache) && groupeCache.IsFullyLoaded ? groupeCache : info;
        }


        /// <summary>
        /// Lists every user in the tenant, 999 per page, and returns them as a set while also
        /// adding each one to dicUtilisateur. An existing entry with the same Sid is kept, so
        /// instances already in the dictionary are never replaced.
        /// </summary>
        private async Task<RetourAvecErreur<HashSet<InfoUtilisateurIdentityProvider>>> InterneListerUtilisateurs(ConcurrentDictionary<string, InfoUtilisateurIdentityProvider> dicUtilisateur)
        {
            try
            {
                var result = new HashSet<InfoUtilisateurIdentityProvider>();

                var requetePropre = await _GraphServiceClient.Users.GetAsync(requestConfiguration =>
                {

                    requestConfiguration.QueryParameters.Select = _SelectParamInfoUtilisateur;
                    requestConfiguration.QueryParameters.Top = 999;

                });


                // A null first page is treated as an empty tenant, not as an error.
                if (requetePropre == null)
                {
                    return result;
                }

                var pageIterator = PageIterator<User, UserCollectionResponse>
                    .CreatePageIterator(
                        _GraphServiceClient,
                        requetePropre,
                        (user) =>
                        {
                            var infoutilisateur = DelegateHolder.ToInfo(user);
                            result.Add(infoutilisateur);

                            if (dicUtilisateur.ContainsKey(infoutilisateur.Sid) == false)
                            {
                                dicUtilisateur.TryAdd(infoutilisateur.Sid, infoutilisateur);
                            }

                            return true;
                        }
                    );

                // this will iterate through all the users in the tenant and execute the function.
                // the function will return true for the users to iterate over
                // the function will return false when you want to stop iterating.
                await pageIterator.IterateAsync();

                return result;
            }
            catch (System.Exception ex)
            {
                // The failure result carries both the exception and the cache-loading message.
                return new RetourAvecErreur<HashSet<InfoUtilisateurIdentityProvider>>(ex, message: Traduction.rs_ErreurLorsChargementCacheIdentityProvider);
            }
        }

        /// <summary>
        /// Lists all groups, 999 per page, with only id and name. The returned objects have no
        /// members yet; InterneChargerMembresDesGroupes fills them in.
        /// </summary>
        private async Task<RetourAvecErreur<HashSet<InfoGroupeIdentityProvider>>> InterneListerGroupes()
        {
            try
            {
                var request = await _GraphServiceClient.Groups.GetAsync(requestConfiguration =>
                {
                    requestConfiguration.QueryParameters.Select = _SelectParamInfoGroupe;
                    requestConfiguration.QueryParameters.Top = 999;
                });

                var result = new HashSet<InfoGroupeIdentityProvider>();

                // A null first page yields an empty set, which makes the caller skip member
                // loading.
                if (request == null)
                {
                    return result;
                }

                var pageIterator = PageIterator<Group, GroupCollectionResponse>.CreatePageIterator(
                    _GraphServiceClient,
                    request,
                    group =>
                    {
                        result.Add(DelegateHolder.ToInfo(group));
                        return true;
                    }
                );

                await pageIterator.IterateAsync();

                return result;
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<HashSet<InfoGroupeIdentityProvider>>(ex, message: Traduction.rs_ErreurLorsChargementCacheIdentityProvider);
            }
        }


        /// <summary>
        /// Creates one job per group, keyed by the group's Sid, each running chargerEnfant against
        /// the shared cache. The jobs are handed to the Orchestrator with NombreMaxThread (20) as
        /// the limit.
        /// </summary>
        private async Task<RetourAvecErreur> InterneChargerMembresDesGroupes(IEnumerable<InfoGroupeIdentityProvider> groupes, CacheIdentityProviderTravail cache)
        {
            try
            {
                var orchestrateur = new Orchestrator<string, IRetourAvecErreur>(
                    groupes.Select<InfoGroupeIdentityProvider, (string, Func<Task<IRetourAvecErreur>>)>(itemGroupe =>
                        (itemGroupe.Sid, async () => await chargerEnfant(itemGroupe, cache))),
                    MyConst.NombreMaxThread);

                orchestrateur.Lancer();

                // Success is returned once Fini completes. The result of each job is not read
                // here; chargerEnfant logs its own exceptions.
                await orchestrateur.Fini();

                return RetourAvecErreur.OperationReussie;
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex, message: Traduction.rs_ErreurLorsChargementCacheIdentityProvider);
            }
        }

        /// <summary>
        /// Loads the transitive user members of one group into the shared cache, links each user
        /// and the group in both directions, and then flags the group as fully loaded. A group
        /// already present and fully loaded in the cache is skipped.
        /// </summary>
        private async Task<RetourAvecErreur> chargerEnfant(InfoGroupeIdentityProvider infoGroupe, CacheIdentityProviderTravail cache)
        {
            try
            {
                //Si on a déjà chargé ce groupe, on sort
                if (cache.Groupes.TryGetValue(infoGroupe.Sid, out var groupeCharge) && groupeCharge.IsFullyLoaded)
                {
                    return RetourAvecErreur.OperationReussie;
                }

                var chargementUtilisateurs = await chargerUtilisateursDuGroupe(infoGroupe, cache);

                // A failed member load, or a group with no members, returns success without
                // setting IsFullyLoaded, so a later call requests that group again.
                if (chargementUtilisateurs.TryGetRetour(out var utilisateurs) == false || utilisateurs.Any() == false)
                {
                    return RetourAvecErreur.OperationReussie;
                }

                foreach (var itemUtilisateur in utilisateurs)
                {
                    // The cached instance of a user takes precedence over the one just read, so
                    // every group points to the same user object; a user seen for the first time
                    // is added.
                    if (cache.Utilisateurs.TryGetValue(itemUtilisateur.Key, out var newInfoutilisateur) == false)
                    {
                        cache.Utilisateurs[itemUtilisateur.Key] = itemUtilisateur.Value;
                        newInfoutilisateur = itemUtilisateur.Value;
                    }

                    infoGroupe.Utilisateurs[newInfoutilisateur.Sid] = newInfoutilisateur;
                    newInfoutilisateur.Groupes[infoGroupe.Sid] = infoGroupe;
                }

                // Set only after all members are linked. Both this method and
                // chargerUtilisateursDuGroupe check this flag to avoid requesting the group a
                // second time.
                infoGroupe.IsFullyLoaded = true;
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur(ex);
            }

            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Requests the group's transitive members filtered to users, 500 per page, and builds a
        /// dictionary of them keyed by Sid. Cached users are reused, and the links in both
        /// directions are made as each page is read.
        /// </summary>
        private async Task<RetourAvecErreur<ConcurrentDictionary<string, InfoUtilisateurIdentityProvider>>> chargerUtilisateursDuGroupe(InfoGroupeIdentityProvider infoGroupe, CacheIdentityProviderTravail cache)
        {
            try
            {
                // When the group is already cached and fully loaded, its existing member dictionary
                // is returned as is and no request is made.
                if (cache.Groupes.TryGetValue(infoGroupe.Sid, out var groupeExistant) && groupeExistant.IsFullyLoaded)
                {
                    return groupeExistant.Utilisateurs;
                }

                //Chargement des utilisateurs membres de ce groupe
                var repertoireMembers = await _GraphServiceClient.Groups[infoGroupe.Sid].TransitiveMembers.GraphUser.GetAsync(requestConfiguration =>
                {
                    requestConfiguration.QueryParameters.Select = _SelectParamInfoUtilisateur;
                    requestConfiguration.QueryParameters.Top = 500;
                });

                // A null first page is reported as a cache-loading error, which chargerEnfant then
                // treats as nothing to load.
                if (repertoireMembers == null)
                {
                    return new RetourAvecErreur<ConcurrentDictionary<string, InfoUtilisateurIdentityProvider>>(Traduction.rs_ErreurLorsChargementCacheIdentityProvider);
                }

                var utilisateurs = new ConcurrentDictionary<string, InfoUtilisateurIdentityProvider>();

                var pageIterator = PageIterator<User, UserCollectionResponse>.CreatePageIterator(
                _GraphServiceClient,
                repertoireMembers,
                utilisateurAzure =>
                {
                    var infoutilisateur = DelegateHolder.ToInfo(utilisateurAzure);

                    if (cache.Utilisateurs.TryGetValue(infoutilisateur.Sid, out var newInfoutilisateur) == false)
                    {
                        cache.Utilisateurs[infoutilisateur.Sid] = infoutilisateur;
                        newInfoutilisateur = infoutilisateur;
                    }

                    utilisateurs[newInfoutilisateur.Sid] = newInfoutilisateur;
                    infoGroupe.Utilisateurs[newInfoutilisateur.Sid] = newInfoutilisateur;
                    newInfoutilisateur.Groupes[infoGroupe.Sid] = infoGroupe;

                    return true;
                }
                );

                await pageIterator.IterateAsync();

                // TryAdd keeps any group already stored under this Sid, so an existing instance is
                // never replaced; only an unknown group is registered here.
                cache.Groupes.TryAdd(infoGroupe.Sid, infoGroupe);

                // The values of the returned dictionary are the cache instances, which
                // chargerEnfant relinks to the group.
                return utilisateurs;
            }
            catch (System.Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreur<ConcurrentDictionary<string, InfoUtilisateurIdentityProvider>>(ex, message: Traduction.rs_ErreurLorsChargementCacheIdentityProvider);
            }
        }


    }
}
