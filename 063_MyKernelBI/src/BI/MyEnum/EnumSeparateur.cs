/*
 * Field separators, from tab to a custom separator, plus fixed width.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumSeparateur
    {
        Tabulation,
        PointVirgule,
        Virgule,
        Espace,
        Autre,
        LargeurFixe
    }
}
