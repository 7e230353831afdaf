/*
 * Podium value display kinds; Count is first, so default(EnumPodium) is Count.
 */
namespace MyBuilder.Engine.MyEnum;

public enum EnumPodium : int
{
    Count,
    Value,
    Pourcentage,
    Vide,
    ChiffresSeuls,
    Evolution
}
