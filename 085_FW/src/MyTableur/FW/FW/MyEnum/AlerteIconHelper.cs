using System.Linq;

namespace MyTableur.FW.FW.MyEnum
{
    /// <summary>
    /// The family of an advanced alert type, as the Builder's alert editor groups them (highlight, value, data bar,
    /// colour scale, icon set).
    /// </summary>
    public enum AlerteIconKind
    {
        Surbrillance,
        Valeur,
        Barre,
        Nuance,
        Icone
    }

    /// <summary>
    /// The family of an alert type, read from EnumAlerteAvancedHelper's lists (the alert editor calls it and shows
    /// the range box and the icon options by family); a type in none of them is a highlight.
    /// </summary>
    public static class AlerteIconHelper
    {
        public static AlerteIconKind GetIconKind(EnumAlerteAvanced type)
        {
            if (EnumAlerteAvancedHelper.GetIcones().Contains(type)) return AlerteIconKind.Icone;
            if (EnumAlerteAvancedHelper.GetNuances().Contains(type)) return AlerteIconKind.Nuance;
            if (EnumAlerteAvancedHelper.GetBarres().Contains(type)) return AlerteIconKind.Barre;
            if (EnumAlerteAvancedHelper.GetDivers().Contains(type)) return AlerteIconKind.Valeur;
            return AlerteIconKind.Surbrillance;
        }
    }
}
