/*
 * Yields the four EnumPaginationCData values, Aucun first, then Offset, Page and URL, as a
 * sequence rebuilt on each enumeration.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumTypePaginationCDataHelper
    {
        public static IEnumerable<EnumPaginationCData> EnumerateAll()
        {
            yield return EnumPaginationCData.Aucun;
            yield return EnumPaginationCData.Offset;
            yield return EnumPaginationCData.Page;
            yield return EnumPaginationCData.URL;
        }
    }
}
