/*
 * Three choices, Champ, Formule and Aucune, for the basis of an aggregation.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumAgregationFormule
    {
        Champ,
        Formule,
        Aucune
    }
}
