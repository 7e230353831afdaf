/*
 * Text file layouts; Separateur is an alias of Delimite (0) and TexteLargeurFixe of Fixe (1).
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumTypeFichier
    {
        Delimite,
        Fixe,
        Separateur = Delimite,
        TexteLargeurFixe = Fixe
    }
}
