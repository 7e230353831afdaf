/*
 * Undoable command that moves a filter through its parent's MoveFiltre, passing true to apply and
 * false to undo, so the two calls must be inverse moves.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed class MoveFilterDownCommand(IFiltreBaseVM<FiltreBase> pFiltre) : UndoRedoBase
{
    private readonly IFiltreBaseVM<FiltreBase> _filtre = pFiltre;
    protected override void InternalDo()
    {
        _filtre.Parent.MoveFiltre(_filtre, true);
    }
    protected override void InternalUnDo()
    {
        _filtre.Parent.MoveFiltre(_filtre, false);
    }
    protected override bool InternalIsUtile()
    {
        return true;
    }
    public override string GetLibelle()
    {
        // The label shown for this command is the translated "move filter down" text.
        return MyTranslation.FW.Traduction.rs_DescendreFiltre;
    }
}
