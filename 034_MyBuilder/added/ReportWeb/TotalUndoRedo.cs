using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Interface;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

/// <summary>
/// Undoable loss of a total's grouping: when the field that a total is grouped on is removed or
/// moved, the total no longer groups on it; undo groups it on that field again.
/// </summary>
internal sealed class TotalUndoRedo : UndoRedoBase
{
    private readonly Total _Total;
    private readonly IChampSousTotal _RegroupementSur;

    internal TotalUndoRedo(Total total)
    {
        _Total = total;
        _RegroupementSur = total.RegroupementSur;
    }

    protected override void InternalDo() => _Total.RegroupementSur = null;

    protected override void InternalUnDo() => _Total.RegroupementSur = _RegroupementSur;

    protected override bool InternalIsUtile() => _RegroupementSur != null;

    public override string GetLibelle() => Traduction.rs_Regroupement;
}
