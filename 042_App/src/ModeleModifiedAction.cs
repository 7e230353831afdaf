using System.Collections.Generic;
using MyData.RUI.VueModele;
using MyException.FW.Classe;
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

    /// <summary>
    /// L'étape qui, faite ou défaite, montre de nouveau les propriétés des champs du modèle.
    /// </summary>
    private List<UndoRedoBase> GetActionResetProprieteVM(ProjetDataDC projetDataDC) =>
        [new UndoRedoGenerique<bool>(false, true, _ => { GetActionResetProprieteVM(); return new RetourAvecErreur(true); })];

    /// <summary>
    /// Les propriétés des champs du modèle, quand son éditeur est ouvert, sont montrées de nouveau.
    /// </summary>
    private void GetActionResetProprieteVM() => _ItemModeleDataVM.GetConstructionModele()?.ProprieteMultiChamps.InitialiserProprietes();
}
