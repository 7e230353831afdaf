/*
 * Serializable rupture kinds; None is 3 rather than 0, so default(EnumRupture) is Ligne.
 */
using System;

namespace MyBuilder.Engine.MyEnum;

[Serializable()]
public enum EnumRupture : int
{
    Ligne,
    Colonne,
    Feuille,
    None,
    Title
}
