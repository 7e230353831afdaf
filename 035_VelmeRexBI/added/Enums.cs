// Enums of VelmeRex.BI.MyEnum that the dashboard classes use and no part holds, with the members their callers name.
namespace VelmeRex.BI.MyEnum
{
    /// <summary>Which part of a KPI an alert applies to.</summary>
    public enum EnumChoixAlerte
    {
        IndicateurPrincipal,
        Comparaison1,
        Secononde,
        Tertiaire,
        Tout,
        AlerteManquante,
        AlerteNonExploitee
    }

    /// <summary>Formatting chosen for a KPI value (ResultEngineKPI); the callers name no member.</summary>
    public enum EnumMiseEnForme
    {
    }

    /// <summary>Direction of the trend symbol of a KPI (ResultEngineKPI); the callers name no member.</summary>
    public enum EnumSensSymbole
    {
    }

    /// <summary>Kind of variation asked of a palette's colours (Palette.VariationCouleurs, which reads no argument); the callers name no member.</summary>
    public enum EnumTypedeVariation
    {
    }
}
