using System;

namespace MyCore.FW.Helper;

/// <summary>
/// A value left at its type's least value (DateTime.MinValue, int.MinValue) stands for no value.
/// </summary>
public static class ValeurNullableHelper
{
    public static void AssignerVNullSiAMin(ref this DateTime? valeur)
    {
        if (valeur == DateTime.MinValue)
            valeur = null;
    }

    public static void AssignerVNullSiAMin(ref this int? valeur)
    {
        if (valeur == int.MinValue)
            valeur = null;
    }
}
