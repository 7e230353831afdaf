using System;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.Moteur.Classe;

/// <summary>
/// Comparaison des champs placés dans le SELECT.
/// </summary>
internal static class ChampSQLHelper
{
    /// <summary>
    /// Vrai quand les deux champs désignent la même colonne : même champ, ou même identifiant chez le
    /// même propriétaire.
    /// </summary>
    internal static bool EstIdentiqueUtilise(this IChampSQL champ, IChampSQL autre)
    {
        if (ReferenceEquals(champ, autre))
        {
            return true;
        }

        if (champ == null || autre == null)
        {
            return false;
        }

        return string.Equals(champ.Identifiant, autre.Identifiant, StringComparison.Ordinal)
            && string.Equals(champ.Owner?.Identifiant, autre.Owner?.Identifiant, StringComparison.Ordinal);
    }
}
