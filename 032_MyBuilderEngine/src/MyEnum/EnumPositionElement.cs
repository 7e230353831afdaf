/*
 * Element positions; Aucun is 0, the value a field of this type holds until it is assigned.
 */
namespace MyBuilder.Engine.MyEnum;

public enum EnumPositionElement : int
{
    Aucun,
    Tete,
    Pied,
    Debut,
    Droite,
    Fin,
    Gauche
}
