/*
 * The four join kinds, with Simple as the default value 0.
 */
namespace MyKernel.BI.BI.MyEnum
{
    public enum EnumJointure
    {
        Simple,
        Gauche,
        Droite,
        Totale
    }
}
