/*
 * Names four output formats, numbered from zero in declaration order.
 */
namespace TelbeZa.BI.MyEnum
{
    internal enum EnumFormatSortie
    {
        JSon,
        PrettyJSon,
        CSV,
        Simple
    }
}
