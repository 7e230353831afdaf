using System.Collections.Generic;
using System.Linq;
using IxbeRix.RUI.VueModele.Interface;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;

/// <summary>
/// Sharing the project's items in one window: the whole tree, or the items already shared; the selected item's
/// sharing is edited, kept per item, and every edited sharing is saved as one step of the global change.
/// </summary>
internal sealed partial class ItemSharingViewModel
{
    internal ItemSharingViewModel(ProjetDataDC projetDataDC, SourceProjetClient source) : base(false, projetDataDC.GetUndoRedoManager(), true)
    {
        this.projetDataDC = projetDataDC;
        this.source = source;
        sourceExportTable = new Dictionary<ItemProjetBase, PartageItemDC>();
        selecteurVueItemProjet = new SelecteurUnique<IItemProjetVM<ItemProjetBase>>(string.Empty);
        var projet = projetDataDC.ObjetBinded;
        sourceItemProjetToutCollection = new MyObservableItemProjetCollection(projet.Liste, projetDataDC.GetUndoRedoManager(), projetDataDC, source, projetDataDC, projet, selecteurVueItemProjet);
        sourceItemProjetPartageCollection = new MyObservableItemProjetCollection(Enumerer(projet.Liste).Where(item => !item.Droit.IsEnregistrerVide()).ToList(), projetDataDC.GetUndoRedoManager(), projetDataDC, source, projetDataDC, projet, selecteurVueItemProjet);
        selecteurVueItemProjet.SelectionChanged += (sender, e) => PartageItem = GetPartage(selecteurVueItemProjet.SelectedItem);
    }

    private static IEnumerable<ItemProjetBase> Enumerer(IEnumerable<ItemProjetBase> items) =>
        items.SelectMany(item => item is Dossier dossier ? Enumerer(dossier.Liste).Prepend(item) : new[] { item });

    private PartageItemDC GetPartage(IItemProjetVM<ItemProjetBase> item)
    {
        if (item is not IPartageVM acces)
            return null;
        if (!sourceExportTable.TryGetValue(item.ObjetBinded, out var partage))
        {
            partage = new PartageItemDC(projetDataDC.ObjetBinded, acces, source, projetDataDC.GetUndoRedoManager(), acces.DroitUtilisateurLogued.IsDroitModification());
            sourceExportTable.Add(item.ObjetBinded, partage);
        }
        return partage;
    }

    public override UndoRedoBase CreerUndoRedoPourCreation() => CreerUndoRedoPourModification();

    private static UndoRedoBase CreerUndoRedoPartage(KeyValuePair<ItemProjetBase, PartageItemDC> partage) => partage.Value.CreerUndoRedoPourModification();

    /// <summary>
    /// After the change or its undo, the shared items' list is read again.
    /// </summary>
    private void OnSourcePartageChanged() => OnPropertyChanged(nomListeAAfficher);
}
