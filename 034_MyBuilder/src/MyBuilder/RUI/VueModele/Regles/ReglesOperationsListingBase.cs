/*
 * Base class for listing-operation rules that ask the user to confirm before references are lost.
 * Subclasses fill _ListeActions and add one line to Description per lost reference through
 * MiseAJourDescription. After confirmation, Agir wraps the queued actions into one composite
 * undo/redo step. A user who chooses to stop the warnings has the preference turned off and saved.
 */
using System.Collections.Generic;
using MyKernel.BI.MyPreference;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles
{
  public abstract class ReglesOperationsListingBase : RegleAvecConfirmationBase
  {
    protected readonly ReportVM _Report;
    /// <summary>
    /// Undo/redo actions that subclasses queue before confirmation. Together they make up the
    /// composite that Agir returns.
    /// </summary>
    protected readonly List<UndoRedoBase> _ListeActions;

    private List<UndoRedoBase> _ActionAAfficher;

    protected ReglesOperationsListingBase(ReportVM report, PreferenceBase preference)
      : base(preference)
    {
      _Report = report;
      _ListeActions = new List<UndoRedoBase>();
    }

    /// <summary>
    /// The confirmation shows every lost reference and ends with the question about continuing.
    /// </summary>
    protected override string MessageConfirmation => Description + System.Environment.NewLine + Traduction.rs_ReferencesSupprimeesVoulezVousContinuer;

    protected override UndoRedoBase Agir()
    {
      // The composite receives a new list holding the queued actions. Later additions to
      // _ListeActions or clearing it do not change that list.
      _ActionAAfficher = new List<UndoRedoBase>(_ListeActions);
      return new UndoRedoComposite(_ActionAAfficher);
    }

    protected override void RetirerIsConfirmerAvertissement(bool userWantsToStop)
    {
      if (userWantsToStop)
      {
        // The preference is changed and then saved at once, so the warning stays off after the
        // program restarts.
        _Report.GetPreferenceBuilder().IsConfirmerAvertissement = false;
        _Report.GetManagerProjetBuilder().EnregistrerPreference();
      }
    }

    protected void MiseAJourDescription(string nomCalcul, string nomChamp, string nomChampReferenceEnDefaut)
    {
      // A newline is added only between entries, so the first entry has no leading blank line.
      if (!string.IsNullOrEmpty(Description))
      {
        Description += System.Environment.NewLine;
      }
      // Each call adds one line from the calculation name, the field name and the default
      // reference field.
      Description += string.Format(Traduction.rs_VousAllezPerdreReferenceSurChamp, nomCalcul, nomChamp, nomChampReferenceEnDefaut);
    }
  }
}
