using System.Collections.ObjectModel;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.VueModele;

internal sealed partial class ObsoleteElementsViewModel
{
    /// <summary>
    /// The project's models that are obsolete or hold an obsolete field; each one lists its obsolete fields.
    /// </summary>
    private void InitialisSource()
    {
        ListeSourcePourAnalyse = new ObservableCollection<ElementObsoleteVM>(ItemProjetHelper2.EnumererItems(projetDataDC.Liste).OfType<ItemModeleDataVM>()
            .Select(item => item.ObjetBinded)
            .Where(modele => modele.Obsolescence.IsObsolete || ChampHelper.EnumererArbreChamp(modele.ChampDestinations).OfType<Champ>().Any(champ => champ.Obsolescence.IsObsolete))
            .Select(modele => new ElementObsoleteVM(modele, null, selecteur)));
    }

    /// <summary>
    /// The analysis commands and their labels follow the selected element.
    /// </summary>
    private void OnSelectionElementChanged(object sender, SelectionEventArgs e)
    {
        OnPropertyChanged(nomIsItemSelected);
        OnPropertyChanged(nomLibelleActionImpact);
        OnPropertyChanged(nomLibelleActionDependance);
    }

    private bool OnCanImpact() => IsItemSelected;

    private bool OnCanDependance() => IsItemSelected;

    private void OnImpacts() => Analyser(true);

    private void OnDependances() => Analyser(false);

    /// <summary>
    /// The selected element's impacts or dependencies are shown in the project's analysis window.
    /// </summary>
    private void Analyser(bool isImpact)
    {
        IsDropdownBoutonAnalyseOuvert = false;
        projetDataDC.AfficherContenuAnalyseArchitectureObsolete(selecteur.SelectedItem.ObjetBinded, isImpact);
    }
}
