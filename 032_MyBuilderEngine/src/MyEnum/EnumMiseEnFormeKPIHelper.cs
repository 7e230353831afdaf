/*
 * Turns a KPI formatting target (IndicateurPrincipal, Tendance or CouleurFond) into the translated
 * label of its colour-change action. Each of the three values has exactly one label, and any other
 * value, such as an unnamed integer cast to the enum, throws ArgumentOutOfRangeException.
 */
using System;
using GalroVik.FW.Helper;
using MyTranslation.FW;
using MyTranslation.FW.Helper;

namespace MyBuilder.Engine.MyEnum;

/// <summary>
/// Helper d'extension pour <see cref="EnumMiseEnFormeKPI"/>
/// </summary>
public static class EnumMiseEnFormeKPIHelper
{
    /// <inheritdoc cref="ILibelleEnumHelper.GetLibelle"/>
    public static string GetLibelle(this EnumMiseEnFormeKPI miseEnFormeKpi)
    {
        switch (miseEnFormeKpi)
        {
            case EnumMiseEnFormeKPI.IndicateurPrincipal:
                return Traduction.rs_ModifierCouleurIndicateurPrincipal;
            case EnumMiseEnFormeKPI.Tendance:
                return Traduction.rs_ModifierCouleurTendance;
            case EnumMiseEnFormeKPI.CouleurFond:
                return Traduction.rs_ModifierCouleurFondRapport;
            default:
                throw new ArgumentOutOfRangeException(nameof(miseEnFormeKpi), miseEnFormeKpi, null);
        }
    }
}
