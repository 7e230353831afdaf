namespace MyKernel.BI.Moteur.Classe;

public sealed partial class CelluleTableur
{
    /// <summary>
    /// La cellule est fusionnée avec ses voisines.
    /// </summary>
    public bool IsMerge => IsFusion;
}
