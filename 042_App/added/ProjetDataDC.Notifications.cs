using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyData.RUI.VueModele.Interface;

namespace MyData.RUI.VueModele;

/// <summary>
/// What the project does when an edit outside its own commands changes one of its models or its options.
/// </summary>
public sealed partial class ProjetDataDC
{
    /// <summary>A join of the model is about to change: the model counts as modified, so closing asks to save it.</summary>
    internal void BeforePropertyChanged(ItemModeleDataVM item, Jointure jointure) => item.IsModified = true;

    /// <summary>A join of the model changed: the open models that read it check their rules again.</summary>
    internal void AfterPropertyChanged(ItemModeleDataVM item, Jointure jointure) => MettreAJourModelesUtilisant(item);

    /// <summary>The tree is bound again after items moved, and the status bar tells the end of the work.</summary>
    internal void DoRefreshBindingFavoris(string message)
    {
        OnPropertyChanged(ListePropertyName);
        DataDC.StatusMessage = message;
    }

    /// <summary>The project's options changed: the window shows them again, and the project counts as modified when asked.</summary>
    internal void MiseAJourFenetre(bool isModifie)
    {
        if (isModifie)
            SetIsModified(true);
        OnPropertyChanged(string.Empty);
        DataDC.ManagerConfigurationDataVM?.OnTitreChanged();
    }

    /// <summary>The selection of the project's items that opening a model goes through (OpenModeleUndo).</summary>
    internal SelecteurMultiple<IItemProjetVM<ItemProjetBase>> GetConstructionMultiRequeteActif() => itemsSelector;

    /// <summary>A model that the ETL properties dialog edits is loaded first, as the dialog reads its tables.</summary>
    internal void AddModeleInListe(ItemModeleDataVM item)
    {
        if (item.IsModeleCharged())
            return;
        var retour = ChargerModele(item);
        if (!retour.IsOperationReussie)
            Prompt.ShowRetourAvecErreur(retour);
    }
}
