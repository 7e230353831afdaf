/*
 * Composite undo for a formula change across a set of fields, which merges with later changes made
 * in the same undo scope.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MyData.RUI.VueModele;
using GalroVik.FW;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyData.RUI.UndoRedo;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

internal sealed partial class ChampFormulaCompositeUndo : UndoRedoCompositeUpdatableBase<string >
{
    private readonly string _NomSQL;
    private readonly UndoScopeToken _UndoScopeToken;
    private readonly List<ChampBase> _ListChampBase;
    internal ChampFormulaCompositeUndo(IEnumerable<UndoRedoBase> undoRedoDoAndUndo, string? valueOld, IEnumerable<ChampBase> listChampBase, string nomSql, UndoScopeToken undoScopeToken) : base(undoRedoDoAndUndo, valueOld)
    {
        _NomSQL = nomSql;
        _UndoScopeToken = undoScopeToken;
        // Copied to a list so that the set compared during merging does not change later.
        _ListChampBase = listChampBase.ToList();
    }
    /// <summary>
    /// Merges only actions sharing the same scope token that touch the same set of fields, compared
    /// by Identifiant.
    /// </summary>
    public override bool IsFusionnable(UndoRedoBase undoRedoBase)
    {
        if (undoRedoBase is ChampFormulaCompositeUndo other && _UndoScopeToken == other._UndoScopeToken)
        {
            // The counts must match and every field must appear in the other list: {A,B} and {B,A}
            // merge, while {A,B} and {A,C} do not.
            return _ListChampBase.Count == other._ListChampBase.Count && _ListChampBase.All(x => other._ListChampBase.Any(y => y.Identifiant == x.Identifiant));
        }
        return base.IsFusionnable(undoRedoBase);
    }
    public override void Fusionner(UndoRedoBase undoRedoBase)
    {
        if (undoRedoBase is ChampFormulaCompositeUndo equalsNomSqlUndoRedo)
        {
            // Merging takes the newer action's SQL name as the current value before the base merge
            // runs.
            UpdateValue(equalsNomSqlUndoRedo._NomSQL);
        }
        base.Fusionner(undoRedoBase);
    }
}
