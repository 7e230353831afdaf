/*
 * An undoable action changes the source selected on a report view model. The constructor records
 * the current source and the names of the selected published folder and model. InternalDo selects
 * the new source and sets IsAborted when the selection is refused. InternalUnDo reselects the old
 * source, then looks the folder and model up again by name. After both do and undo, the WHERE and
 * HAVING filter compatibility rules are re-checked before the base post-step.
 */
using MyKernel.RUI.UndoRedo;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.Classe;
using System;
using MyKernel.RUI.VueModele.Interface;
using MyKernel.BI.BI.Helper;
using MyBuilder.RUI.VueModele;

/// <summary>
/// *************** RUI-OK ***************
/// </summary>
internal sealed class SourceSelectionUndoRedo : UndoRedoBase
{
    #region Champs privés
    private readonly ReportVM ReportVM;
    private readonly ISourceVM<SourceBase> SourceVM;
    /// <summary>
    /// This is captured in the constructor, so the action must be built before the selection
    /// changes.
    /// </summary>
    private readonly ISourceVM<SourceBase> AncienneSourceVM;

    /// <summary>
    /// Names are stored instead of objects. InternalUnDo uses them to look the folder and model up
    /// again in the lists available after the old source is reselected.
    /// </summary>
    private readonly string? NomDossierSelectionnee;
    private readonly string? NomModeleSelectionee;

    #endregion

    #region Constructeur
    /// <summary>
    /// Constructeur de la classe <see cref="SourceSelectionUndoRedo"/>.
    /// </summary>
    /// <param name="report">Rapport à modifier.</param>
    /// <param name="source">Source à sélectionnée.</param>

    internal SourceSelectionUndoRedo(ReportVM report, ISourceVM<SourceBase> source)
    {
        ReportVM = report;
        SourceVM = source;
        AncienneSourceVM = ReportVM.SelectedSourceBaseVM;
        NomDossierSelectionnee = ReportVM.SelectedDossierPublied?.Nom;
        NomModeleSelectionee = ReportVM.SelectedModelePubliedVM?.Nom;
    }

    #endregion

    #region Méthodes privées

    /// <summary>
    /// <see cref="UndoRedoBase.InternalDo()"/>
    /// </summary>
    protected override void InternalDo()
    {
        // A false result from SelectionnerSource sets IsAborted. No other state is touched here.
        if (!ReportVM.SelectionnerSource(SourceVM))
        {
            IsAborted = true;
        }
    }

    /// <summary>
    /// <see cref="UndoRedoBase.InternalUnDo()"/>
    /// </summary>
    protected override void InternalUnDo()
    {
        ReportVM.SelectionnerSource(AncienneSourceVM);

        // The folder is restored only when a project-builder source is selected after reselection
        // and a folder name was recorded. GetByNomOrDefault can yield the default when no folder
        // has that name.
        if (ReportVM.SelectedSourceProjetBuilder is not null
            && !String.IsNullOrEmpty(NomDossierSelectionnee))
        {
            ReportVM.SelectDossierPublied(ReportVM.SelectedSourceProjetBuilder.Dossiers.GetByNomOrDefault(NomDossierSelectionnee, p => p.Nom));
        }

        // This test reads SelectedDossierPublied after the folder step above, so the two steps
        // must stay in this order.
        if (ReportVM.SelectedDossierPublied is not null
            && !String.IsNullOrEmpty(NomModeleSelectionee))
        {
            ReportVM.SelectModelePublied(ReportVM.SelectedDossierPublied.ModelesAutorised.GetByNomOrDefault(NomModeleSelectionee));
        }
    }

    /// <summary>
    /// PostDo.
    /// </summary>
    protected override void InternalPostDo()
    {
        // Both filter groups are re-checked because changing the source may affect their
        // compatibility. The check runs before the base post-step.
        ReportVM.FiltreWhereBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();
        ReportVM.FiltreHavingBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();

        base.InternalPostDo();
    }

    /// <summary>
    /// PostUnDo.
    /// </summary>
    protected override void InternalPostUnDo()
    {
        // The same re-check follows undo, since reselecting the old source changes the selection
        // again.
        ReportVM.FiltreWhereBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();
        ReportVM.FiltreHavingBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();

        base.InternalPostUnDo();
    }

    /// <summary>
    /// <see cref="UndoRedoBase.InternalIsUtile()"/>
    /// </summary>
    protected override bool InternalIsUtile()
    {
        return true;
    }

    /// <summary>
    /// <see cref="UndoRedoBase.GetLibelle()"/>
    /// </summary>
    public override string GetLibelle()
    {
        // The label inserts the new source's name into the translated format string.
        return string.Format(MyTranslation.FW.Traduction.rs_SelectionDeLaSource, SourceVM.Nom);
    }
    #endregion
}
