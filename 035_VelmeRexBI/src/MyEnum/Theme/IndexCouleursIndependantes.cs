/*
 * Gives the translated label for the single independent-colour index, ButtonCapacity.
 */
using MyTranslation.FW;

namespace VelmeRex.BI.MyEnum.Theme;

public enum EnumIndexCouleursIndependantes
{
    ButtonCapacity = 0
}

public static class IndexCouleursIndependantesHelper
{
    public static string Traduire(this EnumIndexCouleursIndependantes couleur)
    {
        if (couleur == EnumIndexCouleursIndependantes.ButtonCapacity)
        {
            return Traduction.rs_CouleurBoutonDAction;
        }
        // Any value other than ButtonCapacity, which is 0, throws ArgumentOutOfRangeException.
        throw new ArgumentOutOfRangeException(nameof(couleur), couleur, null);
    }
}
