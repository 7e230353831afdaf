using System;
using MyData.RUI.VueModele;

/// <summary>
/// A published model's move between published folders: its place in the folders' lists and in their models.
/// </summary>
internal sealed partial class MoveHierarchyAction
{
    /// <summary>
    /// The model leaves its folder and goes into the folder at the index, in the view and in the folder's models,
    /// before the model that holds that place.
    /// </summary>
    private void Deplacer(DossierPubliedHierarchieVM dossier, int index)
    {
        DossierPubliedHierarchieVM origine = _HierarchieVM.GetParent();
        origine.Hierarchies.Remove(_HierarchieVM);
        origine.ObjetBinded.Modeles.Remove(_HierarchieVM.Modele.ObjetBinded);

        int position = Math.Clamp(index, 0, dossier.Hierarchies.Count);
        int positionModele = position < dossier.Hierarchies.Count ? dossier.ObjetBinded.Modeles.IndexOf(dossier.Hierarchies[position].Modele.ObjetBinded) : -1;
        dossier.Hierarchies.Insert(position, _HierarchieVM);
        dossier.ObjetBinded.Modeles.Insert(positionModele < 0 ? dossier.ObjetBinded.Modeles.Count : positionModele, _HierarchieVM.Modele.ObjetBinded);
        _HierarchieVM.SetParent(dossier);
    }

    /// <summary>The published folders are marked changed and locked, and the model's folder is shown open.</summary>
    private void Rafraichir()
    {
        _ProjetDataDC.VerrouillageProjet.SetPublicationModificationEtVerrouillage(true);
        _HierarchieVM.GetParent().IsExpanded = true;
    }
}
