/*
 * Translates the two ways of handling axis labels that are too long, and throws for anything else.
 */
using MyTranslation.FW;

namespace VelmeRex.BI.MyEnum;

public enum EnumTexteLongLabelsAxeGraphique
{
    Tronquer,
    MasquerPartiel
}

public static class EnumTexteLongLabelsAxeGraphiqueHelper
{
    public static string GetLibelle(this EnumTexteLongLabelsAxeGraphique depassement)
    {
        switch (depassement)
        {
            case EnumTexteLongLabelsAxeGraphique.Tronquer:
                return Traduction.rs_Tronquer;
            case EnumTexteLongLabelsAxeGraphique.MasquerPartiel:
                // The member name and the resource key differ here, since MasquerPartiel returns
                // the rs_MasquerDynamiquement text.
                return Traduction.rs_MasquerDynamiquement;
            default:
                throw new ArgumentOutOfRangeException(nameof(depassement), depassement, null);
        }
    }
}
