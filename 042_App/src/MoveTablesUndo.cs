/*
 * Groups several per-table position changes into one undoable action keyed by TableVM. Do and UnDo
 * forward each stored TablePositionUndo to UndoRedoManager, and merging another MoveTablesUndo
 * folds its entries into this one.
 */
using MyKernel.RUI.UndoRedo;
using System.Collections.Generic;
using MyData.RUI.VueModele;
using MyTranslation.FW;

/// <summary>
/// Représente une action de déplacement d'une ou plusieurs tables.
/// </summary>
internal sealed class MoveTablesUndo : UndoRedoBase
{
    /// <summary>
    /// Holds at most one position entry per table, so repeated moves of a table keep only one
    /// entry.
    /// </summary>
    private readonly Dictionary<TableVM, TablePositionUndo> _Tables2DepSourceDest = new Dictionary<TableVM, TablePositionUndo>();

    public MoveTablesUndo()
        : base()
    {
    }

    protected override void InternalDo()
    {
        // Entries are replayed in dictionary enumeration order, not per table dependency.
        foreach (var kvp in _Tables2DepSourceDest)
        {
            UndoRedoManager.Do(kvp.Value);
        }
    }

    protected override void InternalUnDo()
    {
        foreach (var kvp in _Tables2DepSourceDest)
        {
            UndoRedoManager.UnDo(kvp.Value);
        }
    }

    public override bool IsFusionnable(UndoRedoBase e)
    {
        // Any two table moves can merge, whichever tables they involve.
        if (e is MoveTablesUndo)
        {
            return true;
        }

        return base.IsFusionnable(e);
    }

    public override void Fusionner(UndoRedoBase e)
    {
        if (e is MoveTablesUndo autre)
        {
            foreach (var item in autre._Tables2DepSourceDest)
            {
                // A shared table takes the incoming entry: merging {A, B} with {B, C} keeps this
                // B's slot but with the other's value, giving three entries.
                if (_Tables2DepSourceDest.ContainsKey(item.Key))
                {
                    _Tables2DepSourceDest[item.Key] = item.Value;
                }
                else
                {
                    _Tables2DepSourceDest.Add(item.Key, item.Value);
                }
            }
        }

        base.Fusionner(e);
    }

    protected override bool InternalIsUtile()
    {
        // Reported useful even when it holds no tables.
        return true;
    }

    public override string GetLibelle()
    {
        // The count is of distinct tables, so the merged {A, B, C} above shows 3.
        return string.Format(Traduction.rs_DeplacementDeXTablesDuPMapping, _Tables2DepSourceDest.Count);
    }
}
