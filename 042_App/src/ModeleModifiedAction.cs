using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;

internal sealed partial class ModeleModifiedAction : UndoRedoBase
{
    private readonly ItemModeleDataVM _ItemModeleDataVM;
    internal ModeleModifiedAction(ProjetDataDC pProjetDataDC, ItemModeleDataVM pItemModeleDataVM, bool pUndoReset)
    {
        _ItemModeleDataVM = pItemModeleDataVM;
        foreach (var undoRedoBase in GetActionResetProprieteVM(pProjetDataDC))
        {
            AddSousAction(undoRedoBase);
        }

        if (pUndoReset)
        {
            GetActionResetProprieteVM();
        }
    }
    /// <summary>
    /// Both do and undo set the flag to true, because undoing an edit still leaves the model
    /// different from its saved state.
    /// </summary>
    protected override void InternalDo()
    {
        _ItemModeleDataVM.IsModified = true;
    }

    protected override void InternalUnDo()
    {
        _ItemModeleDataVM.IsModified = true;
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return string.Empty;
    }
}
