/*
 * Yields the three EnumFormatDonneeREST values, JSON then XML then CSV, as a lazy sequence rebuilt
 * on each enumeration.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumFormatDonneeRESTHelper
    {
        public static IEnumerable<EnumFormatDonneeREST> EnumerateAll()
        {
            yield return EnumFormatDonneeREST.JSON;
            yield return EnumFormatDonneeREST.XML;
            yield return EnumFormatDonneeREST.CSV;
        }
    }
}
