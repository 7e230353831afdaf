using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyMessenger.Engine.Processus;

/// <summary>
/// Comparateur d'utilisateurs selon leurs groupes de filtres.
/// </summary>
internal sealed partial class UtilisateurGroupComparer : IEqualityComparer<Utilisateur>
{
    /// <summary>
    /// Caches each user's filter groups, so repeated Equals and GetHashCode calls on the same user
    /// agree without reloading them.
    /// </summary>
    private readonly Dictionary<Utilisateur, HashSet<FiltreGroupe>> _filtreGroupesDeUtilisateurDejaPresent = new();

    private readonly GestionUtilisateurs _gestionUtilisateurs;
    private readonly ScanneurClasseur _scanneurClasseur;

    /// <summary>
    /// Construit l'objet.
    /// </summary>
    /// <param name="gestionUtilisateurs">Gestion des utilisateurs.</param>
    /// <param name="scanneurClasseur">Scanneur.</param>
    internal UtilisateurGroupComparer(GestionUtilisateurs gestionUtilisateurs, ScanneurClasseur scanneurClasseur)
    {
        _gestionUtilisateurs = gestionUtilisateurs;
        _scanneurClasseur = scanneurClasseur;
    }

    /// <summary>
    /// Détermine si les deux utilisateurs passés en paramètre sont égaux. L'égalité est régie par les filtres utilisateur et les groupes.
    /// </summary>
    /// <returns>Retourne vrai si les deux utilisateurs passés sont totalement égaux.</returns>
    /// <param name="utilisateur1">Utilisateur 1.</param>
    /// <param name="utilisateur2">Utilisateur 2.</param>
    public bool Equals(Utilisateur utilisateur1, Utilisateur utilisateur2)
    {
        bool retour;
        var utilisateurFiltreGroupes1 = GetFiltreGroupes(utilisateur1);
        var utilisateurFiltreGroupes2 = GetFiltreGroupes(utilisateur2);

        // Sets of different sizes cannot be equal, so the two subset tests run only when the
        // counts match.
        if (utilisateurFiltreGroupes1.Count != utilisateurFiltreGroupes2.Count)
        {
            retour = false;
        }
        else
        {
            // Mutual inclusion makes this a set equality, so the order of the groups does not
            // matter, and neither does their count once duplicates are removed.
            retour = utilisateurFiltreGroupes1.IsSubsetOf(utilisateurFiltreGroupes2) && utilisateurFiltreGroupes2.IsSubsetOf(utilisateurFiltreGroupes1);
        }

        if (retour)
        {
            // Any active user filter makes the user unique, so two such users are never merged
            // even when their groups match.
            if (utilisateurFiltreGroupes1.SelectMany(filtreGroupe => filtreGroupe.FiltresUtilisateurs).Any(filtreUtilisateur => filtreUtilisateur.IsFiltre))
            {
                return false;
            }
        }

        if (retour)
        {
            if (utilisateurFiltreGroupes2.SelectMany(filtreGroupe => filtreGroupe.FiltresUtilisateurs).Any(filtreUtilisateur => filtreUtilisateur.IsFiltre))
            {
                return false;
            }
        }

        if (retour)
        {
            // The filters are compared only once both users share exactly the same groups and
            // neither carries an active filter.
            retour = EvaluerAvecFiltres(utilisateur1, utilisateur2);
        }

        return retour;
    }

    /// <summary>
    /// Retourne le code associé à utilisateur passé en paramètre pour respecter la procédure de hachage.
    /// </summary>
    /// <returns>Code associé à utilisateur passé en paramètre.</returns>
    /// <param name="utilisateur">Utilisateur à tester.</param>
    public int GetHashCode(Utilisateur utilisateur)
    {
        // The hash is built only from the filter groups, which matches Equals because equal users
        // always have equal group sets. Users with the same groups but different filters collide
        // here and are then told apart by Equals.
        return GetFiltreGroupes(utilisateur).Select(filtreGroupe => filtreGroupe.GetHashCode()).CalculerHashCode();
    }
}
