/*
 * Replaces the source-field list of one consolidated field as an undoable step. The constructor
 * snapshots the current sources for undo and gathers the new ones from the rows of the selection
 * dialog. Do and undo then swap in the whole list, and both refresh the dialog when the edited
 * field is the one selected in the model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyKernel.RUI.UndoRedo;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;
using App.Views;

internal sealed class ChangeChampSourceCommand : UndoRedoBase
{
    private readonly ChampConso _champ;
    private readonly ConstructionModeleVM _modeleVM;
    private readonly SelectionChampDialogVM _window;
    private readonly List<Champ> _refChampSoucesADo;
    private readonly List<Champ> _refChampSoucesAUnDo;
    public ChangeChampSourceCommand(ChampConso champBase, SelectionChampDialogVM editeurWindow, ConstructionModeleConsoVM modeleVM)
    {
        _champ = champBase;

        _modeleVM = modeleVM;
        _window = editeurWindow;

        // Copied into a new list, so later edits to ChampSources do not change the undo snapshot.
        _refChampSoucesAUnDo = new List<Champ>(champBase.ChampSources);
        _refChampSoucesADo = new List<Champ>();

        foreach (TableViewModel lvi in _window.Items)
        {
            // A direct cast: a null selection gives null and the row is skipped, but a selected
            // item of another type throws. The new sources keep the dialog's row order.
            var c = (MyKernel.RUI.VueModele.VueModeleBase<ChampBase>)lvi.GetSelecteur().SelectedItem;
            Champ ch = c?.ObjetBinded as Champ;
            if (ch != null)
            {
                _refChampSoucesADo.Add(ch);
            }
        }
    }

    protected override void InternalDo()
    {
        _champ.ChampSources.Clear();
        _champ.ChampSources.AddRange(_refChampSoucesADo);
        // This is set in both do and undo, so once a locked inherited field is touched it stays
        // marked as overriding its sources.
        if (_champ.Heritage.IsItemVerrouilled)
        {
            _champ.HasSurchargeChampsSource = true;
        }
        // Only the first selected field is compared, by identifier, before the dialog is refreshed
        // with a null sender and null arguments.
        if (_modeleVM.SelecteurChamps.SelectedItems.Any() == true && _modeleVM.SelecteurChamps.SelectedItems.First().ObjetBinded.Identifiant == _champ.Identifiant)
        {
            _window.CbNiveau_SelectionChanged(null, null);
        }
    }

    protected override void InternalUnDo()
    {
        _champ.ChampSources.Clear();
        _champ.ChampSources.AddRange(_refChampSoucesAUnDo);
        if (_champ.Heritage.IsItemVerrouilled)
        {
            _champ.HasSurchargeChampsSource = true;
        }
        if (_modeleVM.SelecteurChamps.SelectedItems.Any() == true && _modeleVM.SelecteurChamps.SelectedItems.First().ObjetBinded.Identifiant == _champ.Identifiant)
        {
            _window.CbNiveau_SelectionChanged(null, null);
        }
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return String.Format(MyTranslation.FW.Traduction.rs_ChangerChampSourceChampConso, _champ.Nom);
    }
}
