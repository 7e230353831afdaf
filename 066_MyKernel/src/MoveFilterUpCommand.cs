/*
 * Undoable command that moves a filter through its parent's MoveFiltre, passing false to apply and
 * true to undo, the mirror of the move-down command.
 */
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

internal sealed class MoveFilterUpCommand(IFiltreBaseVM<FiltreBase> pFiltre) : UndoRedoBase
{
    private readonly IFiltreBaseVM<FiltreBase> _filtre = pFiltre;
    protected override void InternalDo()
    {
        _filtre.Parent.MoveFiltre(_filtre, false);
    }
    protected override void InternalUnDo()
    {
        _filtre.Parent.MoveFiltre(_filtre, true);
    }
    protected override bool InternalIsUtile()
    {
        return true;
    }
    public override string GetLibelle()
    {
        // The label shown for this command is the translated "move filter up" text.
        return MyTranslation.FW.Traduction.rs_MonterFiltre;
    }
}
