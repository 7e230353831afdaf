/*
 * Undo step with no state change of its own; it exists so that PostDoOrUnDo runs after both Do and
 * UnDo for the given destination field.
 */
using System;
using MyData.RUI.VueModele;
using GalroVik.FW.Interface;
using MyKernel.RUI.UndoRedo;

internal sealed partial class ChampDestinationPostUndo : UndoRedoBase
{
    private readonly ChampDestinationVM _ChampDestinationVM;
    private readonly ConstructionModeleVM _ConstructionModeleVM;

    public ChampDestinationPostUndo(ChampDestinationVM champDestinationVM, ConstructionModeleVM constructionModeleVM)
    {
        _ChampDestinationVM = champDestinationVM;
        _ConstructionModeleVM = constructionModeleVM;
    }

    /// <summary>
    /// There is nothing to apply here; the work happens in the post hooks.
    /// </summary>
    protected override void InternalDo()
    {
        //NA
    }

    protected override void InternalUnDo()
    {
        //NA
    }

    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        PostDoOrUnDo();
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        PostDoOrUnDo();
    }

    /// <summary>
    /// Always useful, so the step is never dropped as a no-op.
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return String.Empty;
    }
}
