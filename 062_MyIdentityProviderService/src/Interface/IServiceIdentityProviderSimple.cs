using MyException.FW.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MyIdentityProvider.Service.Interface;

/// <summary>
/// Service contract behind the client. Every lookup takes the configuration explicitly, so one
/// instance can serve several identity provider configurations.
/// </summary>
public interface IServiceIdentityProviderSimple : IDisposable
{
    /// <summary>
    /// The client wraps this in a retry, so it should tolerate being called again after a failure.
    /// </summary>
    RetourAvecErreur Initialiser();

    /// <summary>
    /// Called by the client just before Dispose, so an implementation should not rely on Dispose
    /// alone to release connections.
    /// </summary>
    RetourAvecErreur Deconnecter();

    /// <summary>
    /// Get the version of a specific identityProvider.
    /// </summary>
    string GetVersion();

    /// <summary>
    /// This method is to test if the identityProvider is available.
    /// </summary>
    RetourAvecErreur TesterConnexion(IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// This method will retrieve the users Sid list of th group Sid in parameter.
    /// </summary>
    /// <param name="sid"></param>
    RetourAvecErreurIdentityProvider<List<string>> GetSidsUtilisateursBySidGroupe(string sid, IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// Get the user informations with the user SID.
    /// </summary>
    RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurBySid(string sid, bool isRecupererGroupes, IConfigurationIdentityProvider configurationIdentityProvider, bool isChargementHorsCacheAutorise = false, bool isChargerGroupesParents = false);

    /// <summary>
    /// Get the group informations with the SID in parameter.
    /// </summary>
    RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> GetInfoGroupeBySid(string nomGroupe, IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// Get the user informations with the user Name.
    /// </summary>
    RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByNom(string nomUtilisateur, bool isRecupererGroupes, IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// This method will search for the information of a user associated with a search terme.
    /// </summary>
    RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySearch(string recherche, IConfigurationIdentityProvider configurationIdentityProvider, bool isRecupererGroupes);

    /// <summary>
    /// This method will search for a list of groups-information associated with a search terme.
    /// </summary>
    RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySearch(string recherche, IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// This method will get a list of groups-information associated with a list of SID in parameter.
    /// </summary>
    RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySids(IList<string> sidsGroupes, IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// Returns every group for the configuration, with no filter, so the size of the result follows
    /// the size of the directory.
    /// </summary>
    RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetAllInfosGroupes(IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// This method will get a list of groups-information associated with a list of groups name in parameter.
    /// </summary>
    /// <param name="groupNames"></param>
    RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesByNoms(List<string> groupNames, IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// Get information of users that are member of the group with the group SID in parameter.
    /// </summary>
    /// <param name="getOnlyIsActive"></param>
    RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySidGroupe(string sidGroupe, IConfigurationIdentityProvider configurationIdentityProvider, bool getOnlyIsActive);

    /// <summary>
    /// Get the user informations with the user Login.
    /// </summary>
    RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByLogin(string login, IConfigurationIdentityProvider configurationIdentityProvider, bool isChargementHorsCacheAutorise = false, bool isChargerGroupesParents = false);

    /// <summary>
    /// Get the user ingormations with the user mail.
    /// </summary>
    RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursByEmail(string email, IConfigurationIdentityProvider configurationIdentityProvider, bool retournerUniquementPremierResultat = false);

    /// <summary>
    /// This method will get a list of users-information associated with a list of SID in parameter.
    /// </summary>
    RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySids(IList<string> sidsUtilisateurs, IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// Check if all names of users are real.
    /// </summary>
    /// <param name="logins"></param>
    RetourAvecListErreur VerifierExistenceUtilisateurs(List<string> logins, IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// Check if all names of Groups claimed by the login user are real.
    /// </summary>
    /// <param name="groupNames"></param>
    RetourAvecListErreur VerifierExistenceGroupes(List<string> groupNames, IConfigurationIdentityProvider configurationIdentityProvider);

    /// <summary>
    /// This method will check that the password from login is the same in the IdentityProvider.
    /// </summary>
    /// <param name="login"></param>
    /// <param name="passwordCrypted"></param>
    /// <param name="sel"></param>
    RetourAvecErreurIdentityProvider<bool> VerifierMotDePasse(IConfigurationIdentityProvider configurationIdentityProvider, string login, string passwordCrypted, string sel);

    /// <summary>
    /// Loads the cache asynchronously; progress and completion are expected through the callback
    /// given at construction, and GetInfoChargementCacheIdentityProvider reports the state
    /// afterwards.
    /// </summary>
    Task<RetourAvecErreur> ChargerCacheIdentityProviderAsync(IConfigurationIdentityProvider configurationIdentityProvider, CancellationToken token);

    /// <summary>
    /// Returns the cache load information for the given configuration, wrapped with any error.
    /// </summary>
    RetourAvecErreur<InfoChargementCacheIdentityProvider> GetInfoChargementCacheIdentityProvider(IConfigurationIdentityProvider configurationIdentityProvider);
}
