/*
 * Exposes the identity provider operations of IServiceIdentityProviderSimple by forwarding each
 * lookup, check and cache call to the static ControleurIdentityProvider, with no logic of its own.
 * The only per-instance state is the optional cache-refresh callback taken by the constructor, and
 * every forwarding method appends it as the controller's last argument. Initialiser, Deconnecter,
 * GetVersion and Dispose do no work, so no call order is required and a proxy can be used right
 * after construction. Arguments are reordered so that the configuration always comes first in the
 * controller call.
 */
#region using

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Interface;

#endregion

namespace MyIdentityProvider.Server.Classe;

/// <summary>
///     Proxy de l'identity provider
/// </summary>
public sealed class ServiceIdentityProviderProxy : IServiceIdentityProviderSimple, IDisposable
{
    #region Constructeurs

    /// <summary>
    ///     Constructeur
    /// </summary>
    /// <param name="actionApresActualisationCache"></param>
    public ServiceIdentityProviderProxy(Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
    {
        // Stores the callback for this instance, so each proxy notifies its own owner.
        ActionApresActualisationCache = actionApresActualisationCache;
    }

    #endregion

    #region Proprietes

    /// <summary>
    /// Callback of this instance, set by its constructor. Other instances keep their own.
    /// </summary>
    private Action<InfoRechargementCacheIdentityProvider> ActionApresActualisationCache { get; set; }

    #endregion

    #region methodes

    /// <summary>
    /// Releases nothing: the only member is the callback delegate, which the proxy neither owns nor
    /// clears, so disposing and then calling other methods still forwards as before.
    /// </summary>
    public void Dispose()
    {
            
    }
        
    /// <summary>
    /// Reports success at once without contacting anything, so callers that initialise before use
    /// never fail at this step.
    /// </summary>
    public RetourAvecErreur Initialiser()
    {
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Also an immediate success, matching Initialiser: the proxy holds no connection of its own to
    /// close.
    /// </summary>
    public RetourAvecErreur Deconnecter()
    {
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    /// Returns an empty string rather than null, so callers can display or compare it without a
    /// null check; no version is reported by this proxy.
    /// </summary>
    public string GetVersion()
    {
        return string.Empty;
    }

    public RetourAvecErreur TesterConnexion(IConfigurationIdentityProvider configurationIdentityProvider)
    {
        // Every call forwards this instance's callback, so a refresh triggered by any method runs the
        // callback registered by this proxy's constructor.
        return ControleurIdentityProvider.TesterConnexion(configurationIdentityProvider, ActionApresActualisationCache);
    }

    /// <summary>
    /// The interface takes the group SID before the configuration, while the controller takes the
    /// configuration first; keep this order when adding parameters.
    /// </summary>
    public RetourAvecErreurIdentityProvider<List<string>> GetSidsUtilisateursBySidGroupe(string sid, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        return ControleurIdentityProvider.GetSidsUtilisateursBySidGroupe(configurationIdentityProvider, sid, ActionApresActualisationCache);
    }

    /// <summary>
    /// Both optional flags keep their false defaults unless the caller sets them, and are forwarded
    /// after the group flag in the same order as declared here.
    /// </summary>
    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurBySid(string sid, bool isRecupererGroupes, IConfigurationIdentityProvider configurationIdentityProvider, bool isChargementHorsCacheAutorise = false, bool isChargerGroupesParents = false)
    {
        return ControleurIdentityProvider.GetInfoUtilisateurBySid(configurationIdentityProvider, sid, isRecupererGroupes, isChargementHorsCacheAutorise, isChargerGroupesParents, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByNom(string nomUtilisateur, bool isRecupererGroupes, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        // Unlike the SID and login lookups, this one exposes no cache or parent-group flags; only
        // the name and group flag reach the controller.
        return ControleurIdentityProvider.GetInfoUtilisateurByNom(configurationIdentityProvider, nomUtilisateur, isRecupererGroupes, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByLogin(string login, IConfigurationIdentityProvider configurationIdentityProvider, bool isChargementHorsCacheAutorise = false, bool isChargerGroupesParents = false)
    {
        // Same optional flags as GetInfoUtilisateurBySid, with the same false defaults, but
        // without a group flag.
        return ControleurIdentityProvider.GetInfoUtilisateurByLogin(configurationIdentityProvider, login, isChargementHorsCacheAutorise, isChargerGroupesParents, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySearch(string recherche, IConfigurationIdentityProvider configurationIdentityProvider, bool isRecupererGroupes)
    {
        // The search string and group flag are passed through unchanged; any matching rules belong
        // to the controller.
        return ControleurIdentityProvider.GetInfosUtilisateursBySearch(configurationIdentityProvider, recherche, isRecupererGroupes, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySidGroupe(string sidGroupe, IConfigurationIdentityProvider configurationIdentityProvider, bool getOnlyIsActive)
    {
        // getOnlyIsActive has no default here, so every caller must choose it explicitly.
        return ControleurIdentityProvider.GetInfosUtilisateursBySidGroupe(configurationIdentityProvider, sidGroupe, getOnlyIsActive, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursByEmail(string email, IConfigurationIdentityProvider configurationIdentityProvider, bool retournerUniquementPremierResultat = false)
    {
        // retournerUniquementPremierResultat defaults to false and is forwarded as is; the proxy
        // does not trim the returned list itself.
        return ControleurIdentityProvider.GetInfosUtilisateursByEmail(configurationIdentityProvider, email, retournerUniquementPremierResultat, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySids(IList<string> sidsUtilisateurs, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        // The SID list is handed over as given, with no copy, null check or deduplication in the
        // proxy.
        return ControleurIdentityProvider.GetInfosUtilisateursBySids(configurationIdentityProvider, sidsUtilisateurs, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> GetInfoGroupeBySid(string nomGroupe, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        // The parameter named nomGroupe is passed unchanged as the controller's second argument,
        // with no conversion.
        return ControleurIdentityProvider.GetInfoGroupeBySid(configurationIdentityProvider, nomGroupe, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetAllInfosGroupes(IConfigurationIdentityProvider configurationIdentityProvider)
    {
        // Takes no filter: only the configuration and the callback go to the controller.
        return ControleurIdentityProvider.GetAllInfosGroupes(configurationIdentityProvider, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySearch(string recherche, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        return ControleurIdentityProvider.GetInfosGroupesBySearch(configurationIdentityProvider, recherche, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesByNoms(List<string> groupNames, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        // Group names are forwarded as the same list instance the caller supplied.
        return ControleurIdentityProvider.GetInfosGroupesByNoms(configurationIdentityProvider, groupNames, ActionApresActualisationCache);
    }

    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySids(IList<string> sidsGroupes, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        return ControleurIdentityProvider.GetInfosGroupesBySids(configurationIdentityProvider, sidsGroupes, ActionApresActualisationCache);
    }

    /// <summary>
    /// The logins list is passed through unchanged; the result type carries a list of errors rather
    /// than data.
    /// </summary>
    public RetourAvecListErreur VerifierExistenceUtilisateurs(List<string> logins, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        return ControleurIdentityProvider.VerifierExistenceUtilisateurs(configurationIdentityProvider, logins, ActionApresActualisationCache);
    }

    public RetourAvecListErreur VerifierExistenceGroupes(List<string> groupNames, IConfigurationIdentityProvider configurationIdentityProvider)
    {
        return ControleurIdentityProvider.VerifierExistenceGroupes(configurationIdentityProvider, groupNames, ActionApresActualisationCache);
    }

    /// <summary>
    /// Besides the four caller inputs, a fixed true is passed before the callback, and the proxy
    /// offers no way to change it.
    /// </summary>
    public RetourAvecErreurIdentityProvider<bool> VerifierMotDePasse(IConfigurationIdentityProvider configurationIdentityProvider, string login, string passwordCrypted, string sel)
    {
        return ControleurIdentityProvider.VerifierMotDePasse(configurationIdentityProvider, login, passwordCrypted, sel, true, ActionApresActualisationCache);
    }

    public Task<RetourAvecErreur> ChargerCacheIdentityProviderAsync(IConfigurationIdentityProvider configurationIdentityProvider, CancellationToken token)
    {
        // Returns the controller's task directly without awaiting it, so completion and the result
        // come from that task as is.
        return ControleurIdentityProvider.ChargerCacheIdentityProviderAsync(configurationIdentityProvider, ActionApresActualisationCache);
    }
        
    public RetourAvecErreur<InfoChargementCacheIdentityProvider> GetInfoChargementCacheIdentityProvider(IConfigurationIdentityProvider configurationIdentityProvider)
    {
        // Reads loading information for the given configuration; the callback is still passed, as
        // with every other forwarding method.
        return ControleurIdentityProvider.GetInfoChargementCacheIdentityProvider(configurationIdentityProvider, ActionApresActualisationCache);
    }

    #endregion
}
