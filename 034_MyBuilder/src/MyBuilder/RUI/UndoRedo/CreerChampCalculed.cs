using System;
using MyKernel.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyTranslation.FW;


namespace MyBuilder.RUI.UndoRedo;

/// <summary>
/// Classe d'action qui gère la création d'un nouveau Champ Calculé pour le Report.
/// </summary>
public sealed class CreerChampCalculed : UndoRedoBase
{
    /// <summary>
    /// Both references are kept for the life of the action so that undo and redo act on the very
    /// same field instance in the same complement.
    /// </summary>
    private readonly ComplementModeleVM _ComplementModele;
    private readonly ChampCalculed _ChampReport;
    
    /// <summary>
    /// constructeur de l'action
    /// </summary>
    public CreerChampCalculed(ComplementModeleVM complementModeleVM, ChampCalculed champReport)
    {
        this._ComplementModele = complementModeleVM;
        this._ChampReport = champReport;
    }

    /// <summary>
    /// Méthode de création du champ Calculé dans la liste
    /// </summary>
    protected override void InternalDo()
    {
        // Redo calls this again after an undo, so the complement must accept the same instance
        // being added back once it was removed.
        this._ComplementModele.AjouterChampCalcule(this._ChampReport);
    }
    
    /// <summary>
    /// Méthode de suppression du Champ calculé de la liste
    /// </summary>
    protected override void InternalUnDo()
    {
        // Removes by the same instance that was added, so undo relies on the field keeping its
        // identity between do and undo.
        this._ComplementModele.RetirerChampCalcule(this._ChampReport);
    }
    
    protected override bool InternalIsUtile()
    {
        return true;
    }

    /// <summary>
    /// Retourne le libellé du Undo/Redo
    /// </summary>
    public override string GetLibelle()
    {
        // The label is built on each call, so renaming the field afterwards changes the text shown
        // in the undo list.
        return String.Format(Traduction.rs_NouveauChamp_0_, this._ChampReport.Nom);
    }
}
