/*
 * Lazily yields seven EnumPays values starting with FR; the order here is the order any caller
 * listing countries receives, and nothing is filtered out.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumPaysHelper
    {
        public static IEnumerable<EnumPays> EnumerateAll()
        {
            yield return EnumPays.FR;
            yield return EnumPays.BE;
            yield return EnumPays.NL;
            yield return EnumPays.ES;
            yield return EnumPays.CH;
            yield return EnumPays.IT;
            yield return EnumPays.DE;
        }
    }
}
