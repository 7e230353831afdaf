namespace MyBuilder.Engine.MyEnum;

public enum EnumPositionElement : int
{
    Aucun,
    Tete,
    Pied
}
