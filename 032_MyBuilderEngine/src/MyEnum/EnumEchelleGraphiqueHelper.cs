/*
 * Gives two views of a chart axis scale setting: a translated label for display and an integer
 * order for sorting. Both methods switch over the same three values and throw
 * ArgumentOutOfRangeException for anything else. A new scale value therefore needs a case in both
 * methods.
 */
using System;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.Helper;

namespace MyBuilder.Engine.MyEnum;

/// <summary> Extensions pour <see cref="EnumEchelleAxeGraphique"/>. </summary>
public static class EnumEchelleGraphiqueHelper
{
    /// <inheritdoc cref="ILibelleEnumHelper.GetLibelle"/>
    public static string GetLibelle(this EnumEchelleAxeGraphique echelle)
    {
        switch (echelle)
        {
            case EnumEchelleAxeGraphique.Auto:
                return Traduction.rs_Dynamique;
            case EnumEchelleAxeGraphique.AfficherZero:
                return Traduction.rs_AfficherZero;
            case EnumEchelleAxeGraphique.Personnalised:
                return Traduction.rs_Personnalisee;
            default:
                throw new ArgumentOutOfRangeException(nameof(echelle), echelle, null);
        }
    }

    /// <summary> Ordre. </summary>
    /// <param name="echelle"> Echelle. </param>
    /// <returns> Ordre. </returns>
    /// <exception cref="ArgumentOutOfRangeException"> Echelle {0} inconnue. </exception>
    public static int GetOrder(this EnumEchelleAxeGraphique echelle)
    {
        // The order differs from the order of the label switch. AfficherZero ranks 1, Auto 2 and
        // Personnalised 3, so an ascending sort by this key puts AfficherZero first.
        switch (echelle)
        {
            case EnumEchelleAxeGraphique.AfficherZero:
                return 1;
            case EnumEchelleAxeGraphique.Auto:
                return 2;
            case EnumEchelleAxeGraphique.Personnalised:
                return 3;
            default:
                throw new ArgumentOutOfRangeException(nameof(echelle), echelle, null);
        }
    }
}
