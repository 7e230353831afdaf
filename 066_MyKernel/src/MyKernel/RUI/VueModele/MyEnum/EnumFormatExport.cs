/*
 * Export formats Excel, Csv and Texte, implicitly numbered 0 to 2.
 */
namespace MyKernel.RUI.VueModele.MyEnum;

public enum EnumFormatExport
{
    Excel,
    Csv,
    Texte,
}
