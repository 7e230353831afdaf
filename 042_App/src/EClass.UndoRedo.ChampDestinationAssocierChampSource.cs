/*
 * Undoable grouping of destination fields that can run a prerequisite action first. Do runs the
 * optional prerequisite through the undo manager, then runs an AddChampsToGroupAction that is
 * built on the first Do and reused on redo.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using MyData.RUI.VueModele;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed class GroupDestinationChampsUndo : UndoRedoBase
{
    private readonly IList<ChampBaseDestinationBaseVM> _ChampsBaseDestination;
    private readonly ChampGroupeDestinationVM _GroupeDestination;
    private readonly ConstructionModeleVM _ConstructionModele;
    private readonly int _NiveauActuel;
    /// <summary>
    /// Optional action run before the grouping in Do; null means there is none.
    /// </summary>
    private readonly UndoRedoBase? _UndoRedoPrealable;
    private AddChampsToGroupAction? _ChampEmpilerUndoRedoBase;
    public GroupDestinationChampsUndo(IList<ChampBaseDestinationBaseVM> champsBaseDestination, ChampGroupeDestinationVM groupeDestination, ConstructionModeleVM constructionModele, int niveauActuel, UndoRedoBase? undoRedoPrealable)
    {
        _ChampsBaseDestination = champsBaseDestination;
        _GroupeDestination = groupeDestination;
        _ConstructionModele = constructionModele;
        _NiveauActuel = niveauActuel;
        _UndoRedoPrealable = undoRedoPrealable;
    }
    protected override void InternalDo()
    {
        if (_UndoRedoPrealable != null)
        {
            UndoRedoManager.Do(_UndoRedoPrealable);
        }
        // Created only once, so a redo replays the same grouping action instead of building a new
        // one.
        _ChampEmpilerUndoRedoBase ??= new AddChampsToGroupAction(_ChampsBaseDestination, _GroupeDestination, _ConstructionModele, _NiveauActuel);
        UndoRedoManager.Do(_ChampEmpilerUndoRedoBase);
    }
    /// <summary>
    /// Undo order reverses Do order: the grouping is undone first, then the prerequisite.
    /// </summary>
    protected override void InternalUnDo()
    {
        // Assumes Do has run at least once; otherwise this field is still null.
        UndoRedoManager.UnDo(_ChampEmpilerUndoRedoBase!);
        if (_UndoRedoPrealable != null)
        {
            UndoRedoManager.UnDo(_UndoRedoPrealable);
        }
    }
    protected override bool InternalIsUtile()
    {
        // An empty field list makes the action useless.
        return _ChampsBaseDestination.Any();
    }
    public override string GetLibelle()
    {
        // Before the first Do there is no inner action, so the label is empty.
        if (_ChampEmpilerUndoRedoBase != null)
        {
            return _ChampEmpilerUndoRedoBase.GetLibelle();
        }
        return string.Empty;
    }
}
