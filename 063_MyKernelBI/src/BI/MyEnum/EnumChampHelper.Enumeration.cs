/*
 * Lazily yields the seven EnumChamp values, starting with Texte and ending with Booleen, in the
 * same order on every enumeration of the returned sequence.
 */
using System;
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumChampHelper
    {
        public static IEnumerable<EnumChamp> EnumerateAll()
        {
            yield return EnumChamp.Texte;
            yield return EnumChamp.Entier;
            yield return EnumChamp.Decimal;
            yield return EnumChamp.Date;
            yield return EnumChamp.Heure;
            yield return EnumChamp.DateHeure;
            yield return EnumChamp.Booleen;
        }
    }
}
