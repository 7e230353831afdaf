/*
 * Gives display labels for aggregation kinds and two predicates on them. GetLibellePourListing
 * reuses GetLibelle except for Indicateur, IsAgregationTotalModeleParDefaut is true only for
 * Moyenne and NombreDeSansDoublon, and IsAgreged is true for every value but Aucune.
 */
using MyCore.FW.Helper;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

/// <summary>
/// Helper du <see cref="EnumAgregation"/>.
/// </summary>
public static class EnumAgregationHelper
{
    public static string GetLibelle(this EnumAgregation agregation)
    {
        // SommeDistinct has no resource of its own, so its label is built from two: the sum label
        // followed by the distinct label in parentheses.
        return agregation switch
        {
            EnumAgregation.Aucune => Traduction.rs_Aucune,
            EnumAgregation.Somme => Traduction.rs_Somme,
            EnumAgregation.Moyenne => Traduction.rs_Moyenne,
            EnumAgregation.Maximum => Traduction.rs_Maximum,
            EnumAgregation.Minimum => Traduction.rs_Minimum,
            EnumAgregation.NombreDe => Traduction.rs_NombreDe,
            EnumAgregation.NombreDeSansDoublon => Traduction.rs_NombreDeSansDoublon,
            EnumAgregation.Defaut => Traduction.rs_ParDefaut,
            EnumAgregation.Indicateur => Traduction.rs_ParIndicateur,
            EnumAgregation.SommeDistinct => $"{Traduction.rs_Somme} ({Traduction.rs_SansDoublon})",
            _ => throw new ArgumentOutOfRangeException("agregation"),
        };
    }

    public static string GetLibellePourListing(this EnumAgregation agregation)
    {
        // Only Indicateur gets a different wording here; every other value, including undeclared
        // ones that throw, goes through GetLibelle.
        if (agregation == EnumAgregation.Indicateur)
        {
            return Traduction.rs_ParChampAgrege;
        }

        return agregation.GetLibelle();
    }

    /// <summary>
    /// Agrégation total pour mettre au calcul par défaut d'un modèle
    /// </summary>
    public static bool IsAgregationTotalModeleParDefaut(this EnumAgregation agregation)
    {
        return agregation.IsIn(EnumAgregation.Moyenne, EnumAgregation.NombreDeSansDoublon);
    }

    /// <summary>
    /// Agrégation avec effet ?
    /// </summary>
    public static bool IsAgreged(this EnumAgregation agregation)
    {
        return agregation != EnumAgregation.Aucune;
    }
}
