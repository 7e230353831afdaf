/*
 * Lazily yields four EnumTypePagination values, Aucun first, then NumeroDePage, NombreElements and
 * UrlSuivante; the method takes no flags, so its output never varies.
 */
using System.Collections.Generic;

namespace MyKernel.BI.BI.MyEnum
{
    public static partial class EnumTypePaginationHelper
    {
        public static IEnumerable<EnumTypePagination> EnumerateAll()
        {
            yield return EnumTypePagination.Aucun;
            yield return EnumTypePagination.NumeroDePage;
            yield return EnumTypePagination.NombreElements;
            yield return EnumTypePagination.UrlSuivante;
        }
    }
}
