namespace MyBuilder.Engine.MyEnum;

public enum EnumFonction : int
{
    Colonne,
    Indicateur,
    Ligne,
    Listing,
    Cellule,
    Rupture,
    Liste,
    Invite,
    SeuilHaut,
    SeuilBas,
    Segment
}
