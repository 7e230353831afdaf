/*
 * Splits a merged grid cell back into single cells, and can undo the split. The constructor saves
 * the header's spans, records whether it holds a report or text, and creates one GhostCellVM for
 * each position the merge covered. A header with content keeps its own cell and is reduced to a
 * single-cell span. An empty header is removed and replaced by a ghost at its position as well.
 */
using System.Collections.Generic;
using Dialogs;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyPage.RUI.VueModele;
using MyPage.RUI.VueModele.Interface;
using MyTranslation.FW;

/// <summary>
/// Undo de défusion
/// </summary>
internal sealed class UnmergeCellUndoRedo : UndoRedoBase
{
    private readonly MyObservableBlocsCollection _blocCollection;
    private readonly BlocVM _blocHeader;
    private readonly List<IBlocVM> _removedBlocs;
    private readonly int _oldLigneSpan;
    private readonly int _oldColonneSpan;
    private readonly bool _hasContain;

    #region Constructeurs

    internal UnmergeCellUndoRedo(MyObservableBlocsCollection blocCollection, BlocVM blocHeader, SelecteurMultiple<IBlocVM> selectionHelper)
    {
        _blocCollection = blocCollection;
        _blocHeader = blocHeader;
        _oldLigneSpan = blocHeader.LigneSpan;
        _oldColonneSpan = blocHeader.ColonneSpan;
        // This flag selects the branch in both InternalDo and InternalUnDo, and also which
        // positions get ghosts.
        _hasContain = blocHeader.HasReport || blocHeader.HasTexte;
        _removedBlocs = new List<IBlocVM>();

        //on ne prend que les blocs qui sont dans la colonnespan loi de la fusion
        foreach (GridPosition position in ((IBlocVM)_blocHeader).GetBlocsInSpan())
        {
            // The header's own position is skipped only when it has content. For a span covering
            // four positions, a header with content gets three ghosts; an empty header gets four.
            if (position.GetLigne() != blocHeader.Ligne || position.GetColonne() != blocHeader.Colonne || !_hasContain)
            {
                _removedBlocs.Add(new GhostCellVM(selectionHelper, position.GetLigne(), position.GetColonne()));
            }
        }
    }

    #endregion

    /// <inheritdoc/>
    protected override void InternalDo()
    {
        // With content, the header stays in the collection as a single cell and remains selected.
        if (_hasContain)
        {
            _blocHeader.LigneSpan = 1;
            _blocHeader.ColonneSpan = 1;
            _blocHeader.IsSelected = true;
        }
        else
        {
            _blocHeader.IsSelected = false;
            // An empty header is removed, and the ghost at its position takes its place.
            _blocCollection.Remove(_blocHeader);
        }

        _blocCollection.AddRange(_removedBlocs);
        // The new ghost cells are added to the grid unselected.
        _removedBlocs.ForEach(bloc => bloc.IsSelected = false);
    }

    /// <inheritdoc/>
    protected override void InternalUnDo()
    {
        //pour l'affichage
        _removedBlocs.ForEach(bloc => bloc.IsSelectedMulti = true);

        // Ghosts are removed before the header is restored, so no ghost stays inside the merged
        // area.
        _blocCollection.RemoveRange(_removedBlocs);
        if (_hasContain)
        {
            _blocHeader.LigneSpan = _oldLigneSpan;
            _blocHeader.ColonneSpan = _oldColonneSpan;
        }
        else
        {
            // An empty header was removed in InternalDo, so undo adds it back to the collection;
            // its spans were never changed.
            _blocCollection.Add(_blocHeader);
        }

        _blocHeader.IsSelected = true;
    }

    /// <inheritdoc/>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    /// <inheritdoc/>
    public override string GetLibelle()
    {
        return Traduction.rs_DefusionDUneCellule;
    }
}
