using System.Collections.Concurrent;
using MyCore.FW.Helper;

namespace MyIdentityProvider.Abstraction.Classe;

/// <summary>
/// Utilisateur identity provider
/// </summary>
public sealed record InfoUtilisateurIdentityProvider
{
    /// <summary>
    /// Login de l'utilisateur
    /// </summary>
    public string Login { get; init; } = string.Empty;

    /// <summary>
    /// Sid de l'utilisateur
    /// </summary>
    public string Sid { get; init; } = string.Empty;

    /// <summary>
    /// Nom de l'utilisateur
    /// </summary>
    public string Nom { get; init; }

    /// <summary>
    /// Prénom de l'utilisateur
    /// </summary>
    public string Prenom { get; init; }

    /// <summary>
    /// Email de l'utilisateur
    /// </summary>
    public string Email { get; init; }

    /// <summary>
    /// L'utilisateur est-il actif
    /// </summary>
    public bool IsActif { get; init; }

    /// <summary>
    /// Groupe(s) dans lequel est déscend l'utilisateur
    /// </summary>
    public ConcurrentDictionary<string, InfoGroupeIdentityProvider> Groupes { get; init; } = new ConcurrentDictionary<string, InfoGroupeIdentityProvider>();

    /// <summary>
    /// Liste des sid des groupes dont l'utilisateur frais partie
    /// </summary>
    public IReadOnlyCollection<string> SidGroupes => Groupes
                                                    .Keys
                                                    .ToList();

    /// <summary>
    /// Les informations de l'utilisateur sont-elles chargées entierement
    /// </summary>
    public bool IsFullyLoaded { get; set; }

    /// <summary>
    /// Défini les groupes de l'utilisateur
    /// </summary>
    /// <param name="groupes">Groupes</param>
    /// <param name="isFullyLoaded">Indique si les données sont complétes</param>
    public void AffecterGroupes(IEnumerable<InfoGroupeIdentityProvider> groupes, bool isFullyLoaded = false)
    {
        // Création des groupes
        groupes.ForEach(AjouterGroupe);

        // On défini que les informations sont complétes
        IsFullyLoaded |= isFullyLoaded;
    }

    /// <summary>
    /// Ajoute le groupe à la liste des groupes de l'utilisateur
    /// </summary>
    /// <param name="info">Info groupe</param>
    private void AjouterGroupe(InfoGroupeIdentityProvider info)
    {
        // This uses indexer assignment, not Add, so a Sid already present is overwritten instead
        // of throwing, and duplicates in the input keep the last group seen. Nothing is ever
        // removed, so repeated AffecterGroupes calls merge into the existing set. Because
        // IsFullyLoaded is combined with |=, it never goes back to false once set.
        Groupes[info.Sid] = info;
    }
}
