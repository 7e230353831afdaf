/*
 * Pagination kinds. Values are implicit, so Curseur and TresGrandeQuantite come after URL and the
 * earlier members keep their numbers.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumPaginationCData
    {
        Aucun,
        Offset,
        Page,
        URL,
        // named by EnumTypePaginationCDataHelper, appended
        Curseur,
        TresGrandeQuantite
    }
}
