/*
 * View model that lets the user pick project items for sharing. It switches between two item
 * collections, filters the displayed one with search text, and builds an undo/redo entry from the
 * share table. Changing the source flag swaps the displayed list and clears the selection. Setting
 * the search text reapplies the filter to whichever list is shown at that moment.
 */
using MyCore.FW.Helper;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

internal sealed partial class ItemSharingViewModel : ProprieteVueModeleDCBase, IProjectItemPicker
{
    /// <summary>
    /// Member names are resolved once per type and passed to OnPropertyChanged so notifications
    /// match the bound properties.
    /// </summary>
    private static readonly string nomPartageItem = ReflexionHelper<ItemSharingViewModel>.GetNomMembreAvecAjout(e => e.PartageItem);
    private static readonly string nomListeAAfficher = ReflexionHelper<ItemSharingViewModel>.GetNomMembreAvecAjout(e => e.ListeAAfficher);
    private static readonly string nomTexteRechercheItemProjet = ReflexionHelper<ItemSharingViewModel>.GetNomMembreAvecAjout(e => e.TexteRechercheItemProjet);
    private static readonly string nomIsItemsProjetSourceSelected = ReflexionHelper<ItemSharingViewModel>.GetNomMembreAvecAjout(e => e.IsItemsProjetSourceSelected);

    public SelecteurMultiple<IItemProjetVM<ItemProjetBase>> SelecteurItemProjet => null;

    public PartageItemDC PartageItem
    {
        get => partageItem;
        set
        {
            partageItem = value;
            OnPropertyChanged(nomPartageItem);
        }
    }
    private PartageItemDC partageItem;

    /// <summary>
    /// False, the default, shows the shared-items collection; true shows the collection of all
    /// items.
    /// </summary>
    public MyObservableItemProjetCollection ListeAAfficher => IsItemsProjetSourceSelected ? sourceItemProjetToutCollection : sourceItemProjetPartageCollection;

    public string TexteRechercheItemProjet
    {
        get => texteRechercheItemProjet;
        set
        {
            texteRechercheItemProjet = value;
            // The search is applied only to the list displayed when the text is set; toggling the
            // source later does not rerun it on the other list.
            TreeViewHelper.Rechercher(ListeAAfficher, value, true);
            OnPropertyChanged(nomTexteRechercheItemProjet);
        }
    }
    private string texteRechercheItemProjet;

    public bool IsItemsProjetSourceSelected
    {
        get => isItemsProjetSourceSelected;
        set
        {
            isItemsProjetSourceSelected = value;
            // ListeAAfficher is computed from this flag, so its change is raised here; deselection
            // then keeps the selection from pointing into the list that is no longer shown.
            OnPropertyChanged(nomListeAAfficher);
            OnPropertyChanged(nomIsItemsProjetSourceSelected);
            selecteurVueItemProjet.Deselectionner(true);
        }
    }
    private bool isItemsProjetSourceSelected = false;

    public bool IsAfficherModelesInvalides => false;
    public bool IsAfficherArbreItemsProjet => true;
    /// <summary>
    /// Created once on first read; clearing goes through the setter, so the filter is reapplied
    /// with empty text and the change is notified.
    /// </summary>
    public ICommand ClearRechercheCommand => clearRechercheCommand ??= new DelegateCommand(() => TexteRechercheItemProjet = string.Empty);
    private ICommand clearRechercheCommand;

    private readonly ProjetDataDC projetDataDC;
    private readonly SourceProjetClient source;
    private readonly SelecteurUnique<MyData.RUI.VueModele.Interface.IItemProjetVM<MyKernel.BI.BI.Classe.ItemProjetBase>> selecteurVueItemProjet;
    private readonly MyObservableItemProjetCollection sourceItemProjetPartageCollection;
    private readonly MyObservableItemProjetCollection sourceItemProjetToutCollection;
    /// <summary>
    /// Holds one share entry per project item; the undo/redo composite is built from all its pairs.
    /// </summary>
    private readonly Dictionary<ItemProjetBase, PartageItemDC> sourceExportTable;

    public void NettoyeSelection()
    {
        // Deselects only when something is selected, so an empty selection does nothing.
        if (selecteurVueItemProjet.SelectedItem != null)
        {
            selecteurVueItemProjet.Deselectionner(true);
        }
    }

    public override UndoRedoBase CreerUndoRedoPourModification()
    {
        // Every share entry becomes one undo step, grouped under the global-sharing label with
        // OnSourcePartageChanged as callback and wrapped with no extra modifiables.
        return new ModifiableUndoGroup(new UndoRedoComposite(sourceExportTable.Select(CreerUndoRedoPartage), Traduction.rs_PartageGlobal, OnSourcePartageChanged), false, Array.Empty<IModifiable>());
    }
}
