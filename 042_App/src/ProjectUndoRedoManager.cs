/*
 * Undo/redo manager that runs the base do or undo first, then refreshes through Actualiser,
 * passing true after do and false after undo. Project data comes from a delegate, so the current
 * project is read whenever it is needed.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;

internal sealed partial class ProjectUndoRedoManager : UndoRedoManagerForIModifiable
{
    private readonly Func<ProjetDataDC> getProjetDataDC;

    internal ProjectUndoRedoManager(Func<UndoRedoBase, UndoRedoIModifiable> creerUndoRedoPropre, IStatusBar statusBar, Func<ProjetDataDC> getProjetDataDC) : base(creerUndoRedoPropre, statusBar)
    {
        this.getProjetDataDC = getProjetDataDC;
    }

    protected override void InterneDo(UndoRedoBase undoRedoBase)
    {
        base.InterneDo(undoRedoBase);
        // Refreshing after the base call lets Actualiser see the applied change.
        Actualiser(undoRedoBase, true);
    }

    protected override void InterneUnDo(UndoRedoBase undoRedoBase)
    {
        base.InterneUnDo(undoRedoBase);
        Actualiser(undoRedoBase, false);
    }
}
