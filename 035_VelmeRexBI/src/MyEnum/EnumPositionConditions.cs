/*
 * Gives the translated label for where conditions are placed, either on the left or at the top.
 */
using MyTranslation.FW;

namespace VelmeRex.BI.MyEnum;

public enum EnumPositionConditions
{
    Gauche,
    Haut
}

public static class EnumPositionConditionsHelper
{
    public static string GetLibelle(this EnumPositionConditions position)
    {
        switch (position)
        {
            case EnumPositionConditions.Gauche:
                return Traduction.rs_PositionnementAGauche;
            case EnumPositionConditions.Haut:
                return Traduction.rs_PositionnementEnHaut;
            default:
                // Integers cast to this enum outside 0 and 1 reach this branch and throw
                // ArgumentOutOfRangeException.
                throw new ArgumentOutOfRangeException(nameof(position), position, null);
        }
    }
}
