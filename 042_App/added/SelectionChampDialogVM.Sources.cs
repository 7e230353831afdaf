using System;
using System.Collections.ObjectModel;
using System.Linq;
using App.Views;
using GalroVik.RUI.Vue;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.VueModele;

/// <summary>
/// The consolidated field's sources: one table of the model each, its source field selected, the search among the
/// tables' fields, and OK recording the new sources as one undo step.
/// </summary>
internal sealed partial class SelectionChampDialogVM
{
    private readonly SelecteurUnique<TableViewModel> _SelecteurTables = new SelecteurUnique<TableViewModel>();

    /// <summary>The dialog opens on the field selected in the editor.</summary>
    internal void ModifierChampsSource(object sender, EventArgs e) => Charger();

    /// <summary>The field's sources changed through the undo history: the tables show them again.</summary>
    internal void CbNiveau_SelectionChanged(object sender, EventArgs e) => Charger();

    /// <summary>Another field selected in the editor reloads the tables; the search result is refreshed in any case.</summary>
    private void SelecteurChampsVM_SelectionChanged()
    {
        if (_Items == null || GetChampConsoSelectionne() != _ChampConso)
        {
            Charger();
            return;
        }
        Filtrer();
    }

    /// <summary>The table's selection goes back to the field's current source in it.</summary>
    private void SelecteurChampsVM_SelectionChanged(TableViewModel table)
    {
        Champ source = _ChampConso?.ChampSources.FirstOrDefault(c => c.Owner == table.ObjetBinded);
        table.GetSelecteur().SelectedItem = source == null ? null : ChampTableFilters.CreateChampVM(table.Champs, true).FirstOrDefault(c => c.ObjetBinded == source);
    }

    private void ReinitialiserToutCommandExecuted()
    {
        foreach (TableViewModel table in Items ?? new ObservableCollection<TableViewModel>())
        {
            SelecteurChampsVM_SelectionChanged(table);
        }
    }

    /// <summary>A consolidated field takes at least one source.</summary>
    internal void MajSelection()
    {
        _IsValide = Items != null && Items.Any(t => t.HasChampSelected);
    }

    private void OkCommandExecuted()
    {
        MajSelection();
        if (!_IsValide) return;
        _CharActionAttribColVM.GetGestionnaireUndoRedo().AjouterEtDo(new ChangeChampSourceCommand(_ChampConso, this, _CharActionAttribColVM));
        WindowManager.CloseWindow(this, true);
    }

    private void AnnulerCommandExecuted() => WindowManager.CloseWindow(this, false);

    private ChampConso GetChampConsoSelectionne() => _CharActionAttribColVM.SelecteurChamps.SelectedItems.OfType<ChampDestinationVM>().FirstOrDefault()?.ObjetBinded as ChampConso;

    private void Charger()
    {
        _ChampConso = GetChampConsoSelectionne();
        ChampConsoVm = _CharActionAttribColVM.SelecteurChamps.SelectedItems.OfType<ChampDestinationVM>().FirstOrDefault();
        Titre = _ChampConso == null ? string.Empty : string.Format(MyTranslation.FW.Traduction.rs_ChangerChampSourceChampConso, _ChampConso.Nom);
        IsWindowEnabled = _ChampConso != null && !_CharActionAttribColVM.IsVerrouilled;
        Modele modele = _CharActionAttribColVM.ObjetBinded;
        Items = _ChampConso == null ? new ObservableCollection<TableViewModel>()
            : new ObservableCollection<TableViewModel>(modele.Tables.Select(t => new TableViewModel(modele, t, new SelecteurUnique<ChampBaseTableBaseVM>(), _SelecteurTables, _ => IsWindowEnabled)));
        foreach (TableViewModel table in Items)
        {
            SelecteurChampsVM_SelectionChanged(table);
            table.GetSelecteur().SelectionChanged += (s, e) => MajSelection();
        }
        MajSelection();
        Filtrer();
    }

    /// <summary>The tables holding a field whose name holds the search text.</summary>
    private void Filtrer()
    {
        string texte = TexteRechercheChamp;
        ItemsFiltred = string.IsNullOrWhiteSpace(texte) ? Items
            : new ObservableCollection<TableViewModel>(Items.Where(t => ChampTableFilters.CreateChampVM(t.Champs, true).Any(c => c.Nom?.Contains(texte.Trim(), StringComparison.CurrentCultureIgnoreCase) == true)));
    }
}
