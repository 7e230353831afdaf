/*
 * Describes EnumJointure kinds through two flags and a translated label. HasGauche is true for
 * Gauche and Totale, and HasDroite is true for Droite and Totale. Both are false for Simple, so
 * Totale is the only kind with both flags set. Any other value throws ArgumentOutOfRangeException
 * naming the argument.
 */
using System;
using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static class JointureHelper
{
    public static bool HasGauche(this EnumJointure type)
    {
        return type switch
        {
            EnumJointure.Simple => false,
            EnumJointure.Droite => false,
            EnumJointure.Gauche => true,
            EnumJointure.Totale => true,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
        };
    }

    public static bool HasDroite(this EnumJointure type)
    {
        return type switch
        {
            EnumJointure.Simple => false,
            EnumJointure.Droite => true,
            EnumJointure.Gauche => false,
            EnumJointure.Totale => true,
            _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
        };
    }

    public static string GetLibelle(this EnumJointure type)
    {
        return type switch
            {
                EnumJointure.Simple => Traduction.rs_JointureSimple,
                EnumJointure.Gauche => Traduction.rs_JointureGauche,
                EnumJointure.Droite => Traduction.rs_JointureDroite,
                EnumJointure.Totale => Traduction.rs_JointureTotale,
                _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
            };
    }
}
