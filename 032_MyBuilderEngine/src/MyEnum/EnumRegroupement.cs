/*
 * Grouping modes; SansRegroupement is first, so default(EnumRegroupement) is SansRegroupement.
 */
namespace MyBuilder.Engine.MyEnum;

public enum EnumRegroupement : int
{
    SansRegroupement,
    Regrouped,
    RegroupedEnCascade,
    Top,
    Bas,
    Niveau
}
