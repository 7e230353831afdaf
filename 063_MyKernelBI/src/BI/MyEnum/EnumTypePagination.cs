/*
 * Pagination kinds with explicit values from 0 to 3. The later names are aliases, for example
 * Offset shares NombreElements's value 2.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumTypePagination
    {
        Aucun = 0,
        NumeroDePage = 1,
        NombreElements = 2,
        UrlSuivante = 3,
        AucunType = Aucun,
        Paires = NumeroDePage,
        Offset = NombreElements,
        Numero = NumeroDePage,
        NbElement = NombreElements
    }
}
