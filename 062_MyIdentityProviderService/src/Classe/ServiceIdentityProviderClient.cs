using MyException.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Fabrique;
using MyIdentityProvider.Service.Interface;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace MyIdentityProvider.Service.Classe;

/// <summary>
/// Thin client that binds one identity provider configuration to a service built by
/// FabriqueServiceIdentityProvider and passes it on every call, so callers never supply it, except
/// for VerifierExistenceUtilisateurs.
/// </summary>
public sealed class ServiceIdentityProviderClient : IDisposable
{
    #region variables
    private readonly IConfigurationIdentityProvider configurationIdentityProvider;
    private readonly IServiceIdentityProviderSimple serviceIdentityProviderSimple;
    #endregion variables

    #region constructeur
    /// <summary>
    /// FabriqueServiceIdentityProvider.Initialiser must have been called first, or construction
    /// fails. The configuration is stored as given, with no null check.
    /// </summary>
    public ServiceIdentityProviderClient(IReadOnlyConfigurationServeur configurationServeur, IConfigurationIdentityProvider configurationIdentityProvider, IServiceIdentityProviderCallBack callback, Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
    {
        this.configurationIdentityProvider = configurationIdentityProvider;
        this.serviceIdentityProviderSimple = FabriqueServiceIdentityProvider.Fabriquer(configurationServeur, callback, actionApresActualisationCache);
    }
    #endregion

    #region IDisposable Support
    /// <summary>
    /// Disconnects before disposing the underlying service, so the disconnect runs while the
    /// service is still usable. The result of Deconnecter is ignored.
    /// </summary>
    public void Dispose()
    {
        this.serviceIdentityProviderSimple.Deconnecter();
        serviceIdentityProviderSimple.Dispose();
    }
    #endregion

    /// <summary>
    /// Retries the underlying initialisation, passing 500 and 5 to RetryHelper, so a transient
    /// failure at start-up does not fail the client at once.
    /// </summary>
    public RetourAvecErreur Initialiser()
    {
        return RetryHelper.RetryRetourAvecErreur(this.serviceIdentityProviderSimple.Initialiser, 500, 5);
    }

    public RetourAvecErreur TesterConnexion()
    {
        return this.serviceIdentityProviderSimple.TesterConnexion(this.configurationIdentityProvider);
    }

    /// <summary>
    /// The token is passed through unchanged; cancellation behaviour belongs to the underlying
    /// service.
    /// </summary>
    public Task<RetourAvecErreur> ChargerCacheIdentityProviderAsync(CancellationToken token)
    {
        return this.serviceIdentityProviderSimple.ChargerCacheIdentityProviderAsync(this.configurationIdentityProvider, token);
    }


    /// <summary>
    /// Returns only the member identifiers, not full user information; use GetUtilisateursDuGroupe
    /// for that.
    /// </summary>
    public RetourAvecErreurIdentityProvider<List<string>> GetSidUtilisateursFromGroupeBySid(string sid)
    {
        return this.serviceIdentityProviderSimple.GetSidsUtilisateursBySidGroupe(sid, this.configurationIdentityProvider);
    }

    /// <summary>
    /// Get the user informations with the user SID.
    /// </summary>
    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurBySid(string sid, bool isRecupererGroupes, bool isChargementHorsCacheAutorise = false, bool isChargerGroupesParents = false)
    {
        // The optional flags keep their false defaults unless the caller sets them, so by default
        // lookups stay within what the service allows without leaving the cache.
        return this.serviceIdentityProviderSimple.GetInfoUtilisateurBySid(sid, isRecupererGroupes, this.configurationIdentityProvider, isChargementHorsCacheAutorise, isChargerGroupesParents);
    }

    /// <summary>
    /// Get the group informations with the SID in parameter.
    /// </summary>
    public RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> GetInfoGroupeBySid(string nomGroupe)
    {
        // The parameter is named nomGroupe but is forwarded as the group SID argument.
        return this.serviceIdentityProviderSimple.GetInfoGroupeBySid(nomGroupe, this.configurationIdentityProvider);
    }

    /// <summary>
    /// Get the user informations with the user Name.
    /// </summary>
    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByNom(string nomUtilisateur, bool isRecupererGroupes)
    {
        return this.serviceIdentityProviderSimple.GetInfoUtilisateurByNom(nomUtilisateur, isRecupererGroupes, this.configurationIdentityProvider);
    }

    /// <summary>
    /// This method will search for the information of a user associated with a search terme.
    /// </summary>
    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySearch(string recherche, bool isRecupererGroupes)
    {
        return this.serviceIdentityProviderSimple.GetInfosUtilisateursBySearch(recherche, this.configurationIdentityProvider, isRecupererGroupes);
    }

    /// <summary>
    /// This method will get a list of users-information associated with a list of SID in parameter.
    /// </summary>
    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySids(IList<string> sidsUtilisateurs)
    {
        return this.serviceIdentityProviderSimple.GetInfosUtilisateursBySids(sidsUtilisateurs, this.configurationIdentityProvider);
    }

    /// <summary>
    /// This method will search for a list of groups-information associated with a search terme.
    /// </summary>
    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySearch(string recherche)
    {
        return this.serviceIdentityProviderSimple.GetInfosGroupesBySearch(recherche, this.configurationIdentityProvider);
    }

    /// <summary>
    /// This method will get a list of groups-information associated with a list of SID in parameter.
    /// </summary>
    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySids(IList<string> sidsGroupes)
    {
        return this.serviceIdentityProviderSimple.GetInfosGroupesBySids(sidsGroupes, this.configurationIdentityProvider);
    }

    /// <summary>
    /// Get all groups.
    /// </summary>
    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetAllGroupes()
    {
        return this.serviceIdentityProviderSimple.GetAllInfosGroupes(this.configurationIdentityProvider);
    }

    /// <summary>
    /// This method will get a list of groups information associated with a list of groups name in parameter.
    /// </summary>
    /// <param name="groupNames"></param>
    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetGroupesByNoms(List<string> groupNames)
    {
        return this.serviceIdentityProviderSimple.GetInfosGroupesByNoms(groupNames, this.configurationIdentityProvider);
    }

    /// <summary>
    /// Get information of users that are member of the group with the group SID in parameter.
    /// </summary>
    /// <param name="getOnlyIsActive"></param>
    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetUtilisateursDuGroupe(string sidGroupe, bool getOnlyIsActive)
    {
        return this.serviceIdentityProviderSimple.GetInfosUtilisateursBySidGroupe(sidGroupe, this.configurationIdentityProvider, getOnlyIsActive);
    }

    /// <summary>
    /// Get the user informations with the user Login.
    /// </summary>
    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByLogin(string login, bool isChargementHorsCacheAutorise = false, bool isChargerGroupesParents = false)
    {
        // Same defaults as GetInfoUtilisateurBySid: loading outside the cache and parent groups
        // are off unless asked for.
        return this.serviceIdentityProviderSimple.GetInfoUtilisateurByLogin(login, this.configurationIdentityProvider, isChargementHorsCacheAutorise, isChargerGroupesParents);
    }

    /// <summary>
    /// Get the user ingormations with the user mail.
    /// </summary>
    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursByEmail(string email, bool retournerUniquementPremierResultat = false)
    {
        // Returns a list because one address may match several users; set
        // retournerUniquementPremierResultat to ask for the first only.
        return this.serviceIdentityProviderSimple.GetInfosUtilisateursByEmail(email, this.configurationIdentityProvider, retournerUniquementPremierResultat);
    }

    /// <summary>
    /// Check if all names of Groups claimed by the login user are real.
    /// </summary>
    /// <param name="groupNames"></param>
    public RetourAvecListErreur VerifierExistenceGroupes(List<string> groupNames)
    {
        // Returns one list of errors, so several missing groups can be reported in one call rather
        // than stopping at the first.
        return this.serviceIdentityProviderSimple.VerifierExistenceGroupes(groupNames, this.configurationIdentityProvider);
    }

    /// <summary>
    /// Check if all names of users are real.
    /// </summary>
    /// <param name="logins"></param>
    public RetourAvecListErreur VerifierExistenceUtilisateurs(List<string> logins, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        // Unlike the other methods, this uses the configuration passed in, not the one held by the
        // client.
        return this.serviceIdentityProviderSimple.VerifierExistenceUtilisateurs(logins, configurationIdentityProvider);
    }

    /// <summary>
    /// This method will check that the password from login is the same in the IdentityProvider.
    /// </summary>
    public RetourAvecErreurIdentityProvider<bool> VerifierMotDePasse(string login, string passwordCrypted, string sel)
    {
        // Argument order differs from this method: the configuration is passed first to the
        // service.
        return this.serviceIdentityProviderSimple.VerifierMotDePasse(this.configurationIdentityProvider, login, passwordCrypted, sel);
    }

    /// <summary>
    /// Reports the cache load state for the held configuration; pairs with
    /// ChargerCacheIdentityProviderAsync.
    /// </summary>
    public RetourAvecErreur<InfoChargementCacheIdentityProvider> GetInfoChargementCacheIdentityProvider()
    {
        return this.serviceIdentityProviderSimple.GetInfoChargementCacheIdentityProvider(this.configurationIdentityProvider);
    }
}
