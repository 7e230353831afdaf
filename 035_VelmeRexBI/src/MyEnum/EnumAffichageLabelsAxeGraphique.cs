using MyTranslation.FW;

namespace VelmeRex.BI.MyEnum;

public enum EnumAffichageLabelsAxeGraphique
{
    Auto,
    Personnalised,
    NonAffiched
}

public static class EnumAffichageLabelsAxeGraphiqueHelper
{
    /// <summary>
    /// Returns the translated label for an axis-label display mode; values outside the three
    /// members throw ArgumentOutOfRangeException.
    /// </summary>
    public static string GetLibelle(this EnumAffichageLabelsAxeGraphique affichage)
    {
        switch (affichage)
        {
            case EnumAffichageLabelsAxeGraphique.Auto:
                return Traduction.rs_Automatique;
            case EnumAffichageLabelsAxeGraphique.Personnalised:
                return Traduction.rs_Personnalise;
            case EnumAffichageLabelsAxeGraphique.NonAffiched:
                return Traduction.rs_NonAffiches;
            default:
                throw new ArgumentOutOfRangeException(nameof(affichage), affichage, null);
        }
    }
}
