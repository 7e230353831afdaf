using System.Diagnostics;
using MyException.FW.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Abstraction.MyEnum;
using MyTranslation.FW;

namespace MyIdentityProvider.FW.Classe;

/// <summary>
/// Base des identity providers (écrite d'après ses appelants) : les recherches passent par le cache,
/// les classes filles fournissent la connexion, le mot de passe, le chargement hors cache et le chargement du cache.
/// </summary>
public abstract class IdentityProviderBase : IIdentityProvider
{
    private readonly IConfigurationIdentityProvider _configuration;
    private readonly IServiceIdentityProviderCallBack _callback;
    private readonly Action<InfoRechargementCacheIdentityProvider> _onRechargementCache;
    private readonly CacheIdentityProvider _cache = new();
    private InfoChargementCacheIdentityProvider _infoChargement = new(EnumEtatCacheIdentityProvider.NonCharge);

    protected IdentityProviderBase(IConfigurationIdentityProvider configuration, IServiceIdentityProviderCallBack callback, Action<InfoRechargementCacheIdentityProvider> onRechargementCache)
    {
        _configuration = configuration;
        _callback = callback;
        _onRechargementCache = onRechargementCache;
    }

    #region A fournir par les classes filles

    public abstract RetourAvecErreur TesterConnexion();

    protected abstract RetourAvecErreurIdentityProvider<bool> InterneVerifierMotDePasse(string login, string passwordCrypted, string sel, CacheIdentityProvider cache);

    protected abstract RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> InterneGetInfoUtilisateurBySid(string sid, CacheIdentityProvider cache, bool isChargerGroupesParents = false);

    protected abstract RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> InterneGetInfoUtilisateurByLogin(string login, CacheIdentityProvider cache, bool isChargerGroupesParents = false);

    protected abstract RetourAvecErreurIdentityProvider<CacheIdentityProviderTravail> InterneChargerCacheIdentityProvider();

    /// <summary>
    /// Par défaut le groupe est cherché dans le cache
    /// </summary>
    protected virtual RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> InterneGetInfoGroupeBySid(string sid, CacheIdentityProvider cache)
        => cache.Groupes.TryGetValue(sid ?? string.Empty, out var groupe)
            ? new(groupe, true)
            : new(true, string.Format(Traduction.rs_GroupeXPasEteTrouveSurDomaineY, sid, InfoConfiguration()));

    protected virtual string InfoConfiguration() => _configuration.InfoConfiguration();

    #endregion

    #region Outils des classes filles

    protected RetourAvecErreurIdentityProvider<bool> RetournerResultat(bool retour, bool reussie, string messageErreur = null)
        => new(retour, reussie, reussie, messageErreur);

    protected void CallBack_Chargement_EnCours(IConfigurationIdentityProvider configuration, EnumProgressionChargementCacheIdP progression)
        => _callback?.CallBack_Chargement_EnCours(InfoConfiguration(), configuration, progression);

    #endregion

    #region Recuperation d'info

    public RetourAvecErreurIdentityProvider<List<string>> GetSidUtilisateursFromGroupeBySid(string sid)
    {
        var groupe = GetInfoGroupeBySid(sid);
        return groupe.TryGetRetour(out var info) ? new(info.SidUtilisateurs.ToList(), true) : new(groupe.IsIdentityProviderAccessible, groupe.MessageErreur);
    }

    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurBySid(string sid, bool isRecupererGroupes, bool isChargementHorsCache = false, bool isChargerGroupesParents = false)
    {
        if (_cache.Utilisateurs.TryGetValue(sid ?? string.Empty, out var utilisateur))
            return new(AvecOuSansGroupes(utilisateur, isRecupererGroupes), true);
        if (!isChargementHorsCache)
            return new(true, string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, sid));
        return Recharger(InterneGetInfoUtilisateurBySid(sid, _cache, isChargerGroupesParents), isRecupererGroupes);
    }

    public RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> GetInfoGroupeBySid(string nomGroupe) => InterneGetInfoGroupeBySid(nomGroupe, _cache);

    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByNom(string nomUtilisateur, bool isRecupererGroupes, bool isChargerGroupesParents = false)
    {
        var utilisateur = _cache.Utilisateurs.Values.FirstOrDefault(u => string.Equals(u.Nom, nomUtilisateur, StringComparison.OrdinalIgnoreCase) || string.Equals(u.Login, nomUtilisateur, StringComparison.OrdinalIgnoreCase));
        return utilisateur != null ? new(AvecOuSansGroupes(utilisateur, isRecupererGroupes), true) : new(true, string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, nomUtilisateur));
    }

    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySearch(string recherche, bool isRecupererGroupes)
        => new(_cache.Utilisateurs.Values.Where(u => Contient(u.Login, recherche) || Contient(u.Nom, recherche) || Contient(u.Prenom, recherche) || Contient(u.Email, recherche)).Select(u => AvecOuSansGroupes(u, isRecupererGroupes)).ToList(), true);

    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursByEmail(string email, bool retournerUniquementPremierResultat)
    {
        var utilisateurs = _cache.Utilisateurs.Values.Where(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        return new((retournerUniquementPremierResultat ? utilisateurs.Take(1) : utilisateurs).ToList(), true);
    }

    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySids(IList<string> sidsUtilisateurs)
        => new((sidsUtilisateurs ?? []).Select(sid => _cache.Utilisateurs.GetValueOrDefault(sid)).Where(u => u != null).ToList(), true);

    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySearch(string recherche)
        => new(_cache.Groupes.Values.Where(g => Contient(g.Nom, recherche)).ToList(), true);

    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetAllGroupes() => new(_cache.Groupes.Values.ToList(), true);

    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetGroupesByNoms(List<string> groupNames)
        => new(_cache.Groupes.Values.Where(g => (groupNames ?? []).Contains(g.Nom, StringComparer.OrdinalIgnoreCase)).ToList(), true);

    public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetGroupesBySids(IList<string> sidsGroupes)
        => new((sidsGroupes ?? []).Select(sid => _cache.Groupes.GetValueOrDefault(sid)).Where(g => g != null).ToList(), true);

    public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetUtilisateursDuGroupe(string sidGroupe, bool getOnlyIsActive)
    {
        var groupe = GetInfoGroupeBySid(sidGroupe);
        return groupe.TryGetRetour(out var info) ? new(info.Utilisateurs.Values.Where(u => !getOnlyIsActive || u.IsActif).ToList(), true) : new(groupe.IsIdentityProviderAccessible, groupe.MessageErreur);
    }

    #endregion

    #region V2

    public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByLogin(string login, bool isChargementHorsCacheAutorise = false, bool isChargerGroupesParents = false)
    {
        var utilisateur = _cache.Utilisateurs.Values.FirstOrDefault(u => string.Equals(u.Login, login, StringComparison.OrdinalIgnoreCase));
        if (utilisateur != null)
            return new(utilisateur, true);
        if (!isChargementHorsCacheAutorise)
            return new(true, string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, login));
        return Recharger(InterneGetInfoUtilisateurByLogin(login, _cache, isChargerGroupesParents), true);
    }

    public RetourAvecListErreur VerifierExistenceUtilisateurs(List<string> logins)
        => Verifier(logins, login => GetInfoUtilisateurByLogin(login, true).IsOperationReussie, Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved);

    public RetourAvecListErreur VerifierExistenceGroupes(List<string> groupNames)
        => Verifier(groupNames, nom => _cache.Groupes.Values.Any(g => string.Equals(g.Nom, nom, StringComparison.OrdinalIgnoreCase)), Traduction.rs_GroupeXPasEteTrouveSurDomaineY);

    public RetourAvecErreurIdentityProvider<bool> VerifierMotDePasse(string login, string passwordCrypted, string sel, bool isVerifierChargementCache)
    {
        if (isVerifierChargementCache && _infoChargement.Etat == EnumEtatCacheIdentityProvider.NonCharge)
            ChargerCacheIdentityProviderAsync().Wait();
        return InterneVerifierMotDePasse(login, passwordCrypted, sel, _cache);
    }

    public Task<RetourAvecErreur> ChargerCacheIdentityProviderAsync() => Task.Run(ChargerCacheIdentityProvider);

    public RetourAvecErreur<InfoChargementCacheIdentityProvider> GetInfoChargementCacheIdentityProvider() => new(_infoChargement);

    #endregion

    private RetourAvecErreur ChargerCacheIdentityProvider()
    {
        var serveur = InfoConfiguration();
        var chrono = Stopwatch.StartNew();
        _infoChargement = _infoChargement with { Etat = EnumEtatCacheIdentityProvider.EnCoursDeChargement };
        _callback?.CallBack_Chargement_Debut(serveur, _configuration);
        RetourAvecErreurIdentityProvider<CacheIdentityProviderTravail> resultat;
        try
        {
            resultat = InterneChargerCacheIdentityProvider();
        }
        catch (Exception ex)
        {
            resultat = new(ex, false, Traduction.rs_ErreurLorsChargementCacheIdentityProvider, false);
        }

        if (!resultat.TryGetRetour(out var travail) || travail == null)
        {
            _infoChargement = _infoChargement with { Etat = EnumEtatCacheIdentityProvider.EnErreur };
            _callback?.CallBack_Chargement_EnErreur(serveur, _configuration, resultat.MessageErreur);
            return new RetourAvecErreur(resultat.MessageErreur);
        }

        _cache.Utilisateurs = travail.Utilisateurs;
        _cache.Groupes = travail.Groupes;
        _infoChargement = new(EnumEtatCacheIdentityProvider.Charge, DateTime.Now, chrono.Elapsed, travail.Utilisateurs.Count, travail.Groupes.Count);
        _callback?.CallBack_Chargement_Termine(serveur, _configuration, _infoChargement);
        _onRechargementCache?.Invoke(new InfoRechargementCacheIdentityProvider(_configuration, travail.Groupes, travail.Utilisateurs));
        return RetourAvecErreur.OperationReussie;
    }

    private RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> Recharger(RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> resultat, bool isRecupererGroupes)
    {
        if (!resultat.TryGetRetour(out var utilisateur) || utilisateur == null)
            return resultat;
        _cache.Utilisateurs[utilisateur.Sid] = utilisateur;
        _onRechargementCache?.Invoke(new InfoRechargementCacheIdentityProvider(_configuration, utilisateur));
        return new(AvecOuSansGroupes(utilisateur, isRecupererGroupes), true);
    }

    private static InfoUtilisateurIdentityProvider AvecOuSansGroupes(InfoUtilisateurIdentityProvider utilisateur, bool isRecupererGroupes)
        => isRecupererGroupes ? utilisateur : utilisateur with { Groupes = new() };

    private static bool Contient(string valeur, string recherche)
        => valeur != null && valeur.Contains(recherche ?? string.Empty, StringComparison.OrdinalIgnoreCase);

    private static RetourAvecListErreur Verifier(List<string> noms, Func<string, bool> isExiste, string messageErreur)
    {
        var retour = new RetourAvecListErreur();
        foreach (var nom in (noms ?? []).Where(n => !isExiste(n)))
            retour.Add(new RetourAvecErreur(string.Format(messageErreur, nom, string.Empty)));
        return retour;
    }
}
