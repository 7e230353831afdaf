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
    Segment,
    /// <summary>No function: the value an unknown name of an older (Gray) report reads as (builder: named by 030's ChampReport, appended).</summary>
    NONE
}
