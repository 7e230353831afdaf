using System.Linq;
using MyKernel.BI.BI.Classe;

/// <summary>A moved model that a published folder shows makes the published folders saved again.</summary>
internal sealed partial class MoveItemsUndoRedo
{
    private bool DoitReconstruireModele(Modele modele) => _Projet.DossiersPublied.EnumererHierarchies().Any(x => x.Modele?.Identifiant == modele.Identifiant);
}
