/*
 * Plain enumeration of five Excel marks: row dimension, column dimension, indicator, greyed, or
 * Aucun.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumFlagExcel
{
    DimensionLigne,
    DimensionColonne,
    Indicateur,
    Grised,
    Aucun,
}
