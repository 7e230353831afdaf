/*
 * Undoable action that wraps a report field in a new calculated-field object once, when the action
 * is built. Do adds that object to the model complement and Undo removes it, so redo and undo both
 * act on the same instance.
 */
using System;
using MyKernel.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyTranslation.FW;


namespace MyBuilder.RUI.UndoRedo;

/// <summary>
/// Action de Duplication d'un Champ Calculé du Report.
/// </summary>
public sealed class CreerChampCalculedReport : UndoRedoBase
{
    private readonly ComplementModeleVM _ComplementModele;
    private readonly ChampCalculedReport _ChampReport;
    
    /// <summary>
    /// constructeur de l'action
    /// </summary>
    public CreerChampCalculedReport(ComplementModeleVM complementModeleVM, ChampReport champReport)
    {
        this._ComplementModele = complementModeleVM;
        // The object is built here rather than in InternalDo, so each redo adds back the exact
        // instance that the last undo removed.
        this._ChampReport = new ChampCalculedReport(champReport);
    }

    protected override void InternalDo()
    {
        this._ComplementModele.AjouterChampCalculeReport(this._ChampReport);
    }
    
    protected override void InternalUnDo()
    {
        this._ComplementModele.RetirerChampCalculeReport(this._ChampReport);
    }
    
    protected override bool InternalIsUtile()
    {
        return true;
    }

    public override string GetLibelle()
    {
        return String.Format(Traduction.rs_NouveauChamp_0_, this._ChampReport.Nom);
    }
}
