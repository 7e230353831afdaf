/*
 * Undoable command that wraps a set of actions into one composite and saves the ETLs after running
 * it. Do and Undo both hand the composite to UndoRedoManager and then call SaveEtls, so each
 * direction persists the ETL state it leaves behind.
 */
using System.Collections.Generic;
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

internal sealed class EtlModificationUndoRedo : UndoRedoBase
{
    private readonly GestionETLVM _GestionEtlVm;
    private readonly UndoRedoComposite _Undoredo;

    public EtlModificationUndoRedo(GestionETLVM gestionEtlVm, IEnumerable<UndoRedoBase> actions)
    {
        _GestionEtlVm = gestionEtlVm;
        _Undoredo = new UndoRedoComposite(actions, string.Empty, null);
    }

    protected override void InternalDo()
    {
        UndoRedoManager.Do(_Undoredo);
        _GestionEtlVm.SaveEtls();
    }

    protected override void InternalUnDo()
    {
        UndoRedoManager.UnDo(_Undoredo);
        _GestionEtlVm.SaveEtls();
    }

    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return Traduction.rs_ModificationDesEtls;
    }
}
