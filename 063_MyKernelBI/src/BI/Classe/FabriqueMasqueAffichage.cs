using MyKernel.BI.BI.MyEnum;
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Fabrique des masques.
/// </summary>
public static class FabriqueMasqueAffichage
{
    /// <summary>
    /// Crée un masque d'affichage à partir d'un masque Natif.
    /// Si le masque natif est connu dans MyKernel, il revoit un masque prédéfini.
    /// Sinon, il crée un masque personnalisé.
    /// </summary>
    /// <param name="masque">Le masque natif.</param>
    /// <returns>Le masque d'affichage.</returns>
    public static MasqueAffichage CreerMasque(string masque)
    {
        // Masque connu, on recupère le predéfini
        foreach(MasqueAffichage predefini in GetTous())
        {
            // Ordinal equality against each predefined native mask; a null or unmatched string
            // falls through to a custom mask.
            if (predefini.MasqueNatif == masque)
                return predefini;
        }

        // Masque inconnu, on crée le Masque personnalisé.
        return new MasqueAffichage(masque);
    }

    /// <summary>
    /// Crée un masque d'affichage depuis un des masques prédéfinis.
    /// </summary>
    /// <param name="masque">Masque prédéfini à utiliser.</param>
    /// <returns>Le masque prédéfini.</returns>
    public static MasqueAffichage CreerMasque(EnumMasqueAffichage masque) => new(masque);

    /// <summary>
    /// Masque d'affichage par défaut pour un type de champ.
    /// </summary>
    /// <param name="type">Le type de Champ.</param>
    /// <returns>Le masque d'affichage par défaut.</returns>
    public static MasqueAffichage ParDefaut(EnumChamp type) => type switch
    {
        EnumChamp.Texte => CreerMasque(EnumMasqueAffichage.MasqueTexte),
        EnumChamp.Entier => CreerMasque(EnumMasqueAffichage.Masque0Decimale),
        EnumChamp.Decimal => CreerMasque(EnumMasqueAffichage.Masque2Decimales),
        EnumChamp.Date => CreerMasque(EnumMasqueAffichage.MasqueDateCourte),
        EnumChamp.Heure => CreerMasque(EnumMasqueAffichage.MasqueHeureCourte),
        EnumChamp.DateHeure => CreerMasque(EnumMasqueAffichage.MasqueDateHeure),
        _ => CreerMasque(EnumMasqueAffichage.MasqueTexte),
    };

    /// <summary>
    /// Builds one mask per enum value on every call, so each CreerMasque(string) lookup rebuilds
    /// the full list.
    /// </summary>
    private static IEnumerable<MasqueAffichage> GetTous() => ((EnumMasqueAffichage[])System.Enum.GetValues(typeof(EnumMasqueAffichage))).Select(masque => CreerMasque(masque));
}
