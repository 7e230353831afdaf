/*
 * Indicator alignment with int backing: Ligne is 0 and Colonne is 1, following declaration order.
 */
namespace MyBuilder.Engine.MyEnum;

public enum EnumAlignementIndicateur : int
{
    Ligne,
    Colonne
}
