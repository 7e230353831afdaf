/*
 * Labels the pagination kinds of CData connections and lists the kinds offered for choice.
 */
using GalroVik.FW.Helper;
using MyCore.FW.Helper;
using MyDatabase.Interface.MyEnum;

using MyTranslation.FW;

namespace MyKernel.BI.BI.MyEnum;

public static partial class EnumTypePaginationCDataHelper
{
    public static string GetLibelle(this EnumPaginationCData typePagination)
    {
        switch (typePagination)
        {
            case EnumPaginationCData.Aucun:
                return Traduction.rs_Aucun;

            case EnumPaginationCData.Offset:
                return Traduction.rs_TypePaginationNbElements;

            case EnumPaginationCData.Page:
                return Traduction.rs_TypePaginationPage;

            case EnumPaginationCData.URL:
                return Traduction.rs_TypePaginationUrlSuivante;

            default:
                throw new ArgumentOutOfRangeException(nameof(typePagination));
        }
    }

    public static IEnumerable<EnumPaginationCData> GetTypePaginations()
    {
        // Curseur and TresGrandeQuantite are filtered out, and GetLibelle has no case for either,
        // so every value this yields can be labelled. The other values keep the order
        // EnumHelper.GetValeurs returns, and the filter runs lazily as the caller enumerates.
        foreach (EnumPaginationCData enumPagination
                 in EnumHelper.GetValeurs<EnumPaginationCData>().Where(x => x != EnumPaginationCData.Curseur && x != EnumPaginationCData.TresGrandeQuantite))
        {
            yield return enumPagination;
        }
    }
}
