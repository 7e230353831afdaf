/*
 * Indicator operation kinds; Aucune is first, so it is also the default value 0.
 */
namespace MyBuilder.Engine.MyEnum;

public enum EnumOperation : int
{
    Aucune,
    Pourcentage,
    Cumul,
    Difference,
    Variation,
    Rang
}
