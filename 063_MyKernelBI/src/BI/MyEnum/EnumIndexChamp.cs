/*
 * How a field is indexed: not at all (0), indexed (1), or as the primary key (2).
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumIndexChamp
    {
        Aucun = 0,
        Index = 1,
        ClePrimaire = 2
    }
}
