/*
 * Converts a break level (row, column or sheet) into its translated label. The switch covers only
 * Ligne, Colonne and Feuille, and any other value throws ArgumentOutOfRangeException carrying that
 * value.
 */
using System;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.Helper;

namespace MyBuilder.Engine.MyEnum;

/// <summary>
/// Helper d'extension pour <see cref="EnumRupture"/>
/// </summary>
public static class EnumRuptureHelper
{
    /// <inheritdoc cref="ILibelleEnumHelper.GetLibelle"/>
    public static string GetLibelle(this EnumRupture rupture)
    {
        switch (rupture)
        {
            case EnumRupture.Ligne:
                return Traduction.rs_Ligne;
            case EnumRupture.Colonne:
                return Traduction.rs_Colonne;
            case EnumRupture.Feuille:
                return Traduction.rs_Feuille;
            default:
                throw new ArgumentOutOfRangeException(nameof(rupture), rupture, null);
        }
    }
}
