using MyTranslation.FW;

namespace VelmeRex.BI.MyEnum;

public enum EnumAffichageLabelsAxeGraphique
{
    Auto,
    Personnalised,
    NonAffiched,
    /// <summary>Les valeurs des points, en ordonnée.</summary>
    ValeursOrdonnees,
    /// <summary>Les valeurs des points.</summary>
    Valeurs,
    /// <summary>Les valeurs absolues (les deux côtés d'une pyramide).</summary>
    ValeurAbsolue
}

public static class EnumAffichageLabelsAxeGraphiqueHelper
{
    /// <summary>
    /// Returns the translated label for an axis-label display mode; values outside the six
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
            case EnumAffichageLabelsAxeGraphique.ValeursOrdonnees:
                return Traduction.rs_ValeursOrdonnees;
            case EnumAffichageLabelsAxeGraphique.Valeurs:
                return Traduction.rs_Valeurs;
            case EnumAffichageLabelsAxeGraphique.ValeurAbsolue:
                return Traduction.rs_ValeurAbsolue;
            default:
                throw new ArgumentOutOfRangeException(nameof(affichage), affichage, null);
        }
    }
}
