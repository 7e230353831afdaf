using System;
using System.Linq;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// The lookup tables' window: the list filtered on the searched text; a table added, deleted or renamed is saved at
/// once (the rename through TableCorrespondenceAction, kept with the window's own actions); the open table's rows are
/// read on opening, pasted from the clipboard, saved by Valider and put back as saved by Annuler.
/// </summary>
internal sealed partial class TableCorrespondenceListVM
{
    private bool RechargerCollectionViewSource(object item)
    {
        return string.IsNullOrEmpty(TexteRechercheElement) || ((TableCorrespondanceVM)item).Nom.Contains(TexteRechercheElement, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>Opens the selected table: its values are read when they are not yet, then its rows are shown.</summary>
    private void LancerRenommer()
    {
        var table = _selectedTable.TableDeCorrespondance;
        if (!table.IsCharged)
        {
            var retour = _persistanceLocal.ChargerTableCorrespondance(table, null);
            if (!retour.IsOperationReussie)
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
        }
        _selectedTable.InitialiserValeurs();
        OnPropertyChanged(SelectedTableName);
    }

    private void AjouterTable()
    {
        string nom = Traduction.rs_NouvelleTable;
        for (int numero = 2; TablesDeCorrespondance.Any(t => t.Nom == nom); numero++)
            nom = $"{Traduction.rs_NouvelleTable} {numero}";
        var table = new TableCorrespondance(nom) { IsCharged = true };
        var retour = _persistanceLocal.AjouterTableCorrespondance(table);
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
            return;
        }
        ((Projet)_projetDataDC.ObjetBinded).TablesCorrespondance.Add(table);
        SelectedTable = Ajouter(new TableCorrespondanceVM(this, table));
    }

    private TableCorrespondanceVM Ajouter(TableCorrespondanceVM tableVM)
    {
        Regles.Add(tableVM.RegleTableDeCorrespondance);
        TablesDeCorrespondance.Add(tableVM);
        return tableVM;
    }

    private void Retirer(TableCorrespondanceVM tableVM)
    {
        Regles.Remove(tableVM.RegleTableDeCorrespondance);
        TablesDeCorrespondance.Remove(tableVM);
    }

    private bool CanSupprimerTable(TableCorrespondanceVM tableVM) => tableVM != null && !_lockSelected;

    private void SupprimerTable(TableCorrespondanceVM tableVM)
    {
        var retour = _persistanceLocal.SupprimerTableCorrespondance(tableVM.Original);
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour, string.Empty);
            return;
        }
        ((Projet)_projetDataDC.ObjetBinded).TablesCorrespondance.Remove(tableVM.Original);
        Retirer(tableVM);
        if (_selectedTable == tableVM)
            _selectedTable = null;
        OnPropertyChanged(SelectedTableName);
    }

    private bool CanLancerRenommerTable(TableCorrespondanceVM tableVM) => tableVM != null && !_lockSelected;

    /// <summary>The table is opened, its name then edited in the list.</summary>
    private void LancerRenommerTable(TableCorrespondanceVM tableVM) => SelectedTable = tableVM;

    /// <summary>The edited name is saved with the table, unless it breaks the table's rule.</summary>
    private void RenommerTable(TableCorrespondanceVM tableVM)
    {
        if (tableVM == null || tableVM.Nom == tableVM.Original.Nom)
            return;
        tableVM.RegleTableDeCorrespondance.Verifier();
        if (!tableVM.RegleTableDeCorrespondance.IsRespected)
            return;
        var action = new TableCorrespondenceAction(_projetDataDC, tableVM, _persistanceLocal);
        UndoRedoManager.Do(action);
        _listeUndoRedoAutonome.Add(action);
        _collectionViewListeTable.Refresh();
    }

    private bool CanColler() => _selectedTable != null && !_lockSelected;

    private void Coller() => _selectedTable.CollerPressePapier();

    private bool CanValider() => _selectedTable != null && _selectedTable.IsModified && !_lockSelected && IsValide().IsOperationReussie;

    /// <summary>The open table's edits are dropped: it is read again as saved.</summary>
    private void Annuler()
    {
        if (_selectedTable == null || _lockSelected)
            return;
        int index = TablesDeCorrespondance.IndexOf(_selectedTable);
        Regles.Remove(_selectedTable.RegleTableDeCorrespondance);
        var tableVM = new TableCorrespondanceVM(this, _selectedTable.Original);
        Regles.Add(tableVM.RegleTableDeCorrespondance);
        TablesDeCorrespondance[index] = tableVM;
        _selectedTable = tableVM;
        LancerRenommer();
    }

    /// <summary>On closing, the edits that were not saved are dropped.</summary>
    internal void CancelCommand()
    {
        _lockSelected = false;
        if (_selectedTable != null && _selectedTable.IsModified)
            Annuler();
    }
}
