/*
 * Wraps another undo action as a sub-action and re-runs a list of rules after each do and each
 * undo. Its own Do and Undo are empty, so every change comes from the wrapped action, and its
 * label is the wrapped action's label.
 */
using System.Linq.Expressions;
using System.Collections.Generic;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele.MyEnum;
using MyBuilder.BI.BI.Classe;
using MyBuilder.BI.BI.MyEnum;
using MyTranslation.FW;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Exceptions;
using GalroVik.RUI.VueModele.Interface;
using GalroVik.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using MyFile.Data;

internal sealed class RuleVerifyingUndoAction : UndoRedoBase
{
    private readonly UndoRedoBase _undoRedoBase;
    private readonly List<RegleBase> _listeRegles;

    internal RuleVerifyingUndoAction(UndoRedoBase undoRedoBase, List<RegleBase> listeRegles)
    {
        _undoRedoBase = undoRedoBase;
        _listeRegles = listeRegles;
        AddSousAction(undoRedoBase);
    }

    protected override void InternalDo()
    {
    }

    protected override void InternalUnDo()
    {
    }

    /// <summary>
    /// The base post-step runs before the rules are checked, so the rules see the state that step
    /// leaves behind.
    /// </summary>
    protected override void InternalPostDo()
    {
        base.InternalPostDo();
        RegleHelper.Verifier(_listeRegles);
    }

    protected override void InternalPostUnDo()
    {
        base.InternalPostUnDo();
        RegleHelper.Verifier(_listeRegles);
    }

    protected override bool InternalIsUtile()
    {
        // Returns false for the wrapper itself; the wrapped action was registered separately
        // through AddSousAction.
        return false;
    }

    public override string GetLibelle()
    {
        return _undoRedoBase.GetLibelle();
    }
}
