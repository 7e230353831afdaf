/*
 * Lazily yields the four fixed EnumSeparateur values, PointVirgule first, and appends Autre only
 * when AvecAutre is true, giving five entries.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumSeparateurHelper
    {
        public static IEnumerable<EnumSeparateur> EnumerateAll(bool AvecAutre)
        {
            yield return EnumSeparateur.PointVirgule;
            yield return EnumSeparateur.Tabulation;
            yield return EnumSeparateur.Virgule;
            yield return EnumSeparateur.Espace;
            if(AvecAutre)
                yield return EnumSeparateur.Autre;
        }
    }
}
