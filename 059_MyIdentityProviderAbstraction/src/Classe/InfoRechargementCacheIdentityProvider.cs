using MyIdentityProvider.Abstraction.Interface;

namespace MyIdentityProvider.Abstraction.Classe;

/// <summary>
/// Information de un rechargement du cache
/// </summary>
public sealed record InfoRechargementCacheIdentityProvider
{
    /// <summary>
    /// Information du service identity provider utilisé pour le rechargement
    /// </summary>
    public IConfigurationIdentityProvider ConfigurationIdentityProvider { get; init; }

    /// <summary>
    /// Utilisateur(s) rechargé(s) par le service identity provider
    /// </summary>
    public IDictionary<string, InfoUtilisateurIdentityProvider> UtilisateursRecharges { get; } = new Dictionary<string, InfoUtilisateurIdentityProvider>();

    /// <summary>
    /// Groupe(s) rechargé(s) par le service identity provider
    /// </summary>
    public IDictionary<string, InfoGroupeIdentityProvider> GroupesRecharges { get; } = new Dictionary<string, InfoGroupeIdentityProvider>();

    /// <summary>
    /// Indique si le chargement est partiel
    /// </summary>
    public bool IsRechargementPartiel { get; init; }

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="configurationIdentityProvider">Configuration identity provider</param>
    /// <param name="groupesRecharges">Groupe(s) Rechargé(s)</param>
    /// <param name="utilisateursRecharges">Utilisateurs Rechargé(s)</param>
    /// <param name="isRechargementPartiel">Indique si le chargement est partiel</param>
    public InfoRechargementCacheIdentityProvider(IConfigurationIdentityProvider configurationIdentityProvider,
                                                 IDictionary<string, InfoGroupeIdentityProvider> groupesRecharges,
                                                 IDictionary<string, InfoUtilisateurIdentityProvider> utilisateursRecharges,
                                                 bool isRechargementPartiel = false)
    {
        // Both constructors assign every property, so the dictionary defaults declared above never
        // survive construction.
        ConfigurationIdentityProvider = configurationIdentityProvider;
        // The caller's dictionaries are stored by reference, not copied, so later changes the
        // caller makes to them show through this record.
        GroupesRecharges = groupesRecharges;
        UtilisateursRecharges = utilisateursRecharges;
        IsRechargementPartiel = isRechargementPartiel;
    }

    /// <summary>
    /// Constructeur
    /// </summary>
    /// <param name="configurationIdentityProvider">Configuration identity provider</param>
    /// <param name="utilisateurRecharge">Utilisateur rechargé</param>
    public InfoRechargementCacheIdentityProvider(IConfigurationIdentityProvider configurationIdentityProvider, InfoUtilisateurIdentityProvider utilisateurRecharge)
    {
        ConfigurationIdentityProvider = configurationIdentityProvider;
        // This shares the user's own ConcurrentDictionary of groups, so groups added to that user
        // afterwards also appear in this reload.
        GroupesRecharges = utilisateurRecharge.Groupes;
        // There is a single entry, keyed by the user's Sid.
        UtilisateursRecharges = new Dictionary<string, InfoUtilisateurIdentityProvider>
        {
            {
                utilisateurRecharge.Sid, utilisateurRecharge
            }
        };
        // A reload built from one user always counts as partial, whatever that user's
        // IsFullyLoaded says.
        IsRechargementPartiel = true;
    }
}
