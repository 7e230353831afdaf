/*
 * Labels the general pagination kinds and lists all of them for choice.
 */
using GalroVik.FW.Helper;
using MyTranslation.FW;

using MyCore.FW.Helper;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumTypePaginationHelper
{
    public static string GetLibelle(this EnumTypePagination typePagination)
    {
        switch (typePagination)
        {
            case EnumTypePagination.Aucun:
                return Traduction.rs_TypePaginationAucun;

            case EnumTypePagination.NumeroDePage:
                return Traduction.rs_TypePaginationPage;

            case EnumTypePagination.NombreElements:
                return Traduction.rs_TypePaginationNbElements;

            case EnumTypePagination.UrlSuivante:
                return Traduction.rs_TypePaginationUrlSuivante;

            default:
                throw new ArgumentOutOfRangeException(nameof(typePagination));
        }
    }

    public static IEnumerable<EnumTypePagination> GetTypePaginations()
    {
        // Yields every value EnumHelper.GetValeurs returns, Aucun included, with no filtering. A
        // value added to EnumTypePagination appears here at once, and GetLibelle throws
        // ArgumentOutOfRangeException for it until it gets a case.
        foreach (EnumTypePagination enumPagination in EnumHelper.GetValeurs<EnumTypePagination>()) yield return enumPagination;
    }
}
