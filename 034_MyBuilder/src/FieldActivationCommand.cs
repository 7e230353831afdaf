/*
 * An undoable command that sets a report field's active state. In a sub-report that is not a KPI
 * sub-report, it also keeps a complement group's list in step: the complement is inserted when the
 * field is activated and removed when it is deactivated. Undo applies the opposite value and swaps
 * the two list branches. Both directions then re-run the field's rules and the report's rule sets,
 * so their status matches the new state.
 */
using System;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

sealed partial class FieldActivationCommand : UndoRedoBase
{
    private readonly ReportVM _report;
    private readonly ChampReportVM _champ;
    private readonly bool _isActif;
    private readonly ChampGroupeComplementVM _groupeComplement;
    private readonly ChampComplementVM _complement;
    protected override void InternalDo()
    {
      // The field is set before the index lookup below, so the lookup sees the new state.
      _champ.IsActif = _isActif;
      if (_report.IsSousReport && !_report.IsSousReportKPI)
      {
        if (_isActif)
        {
          // The complement goes in at the field's position among the matching report fields, so
          // the list order follows the field order. For example, a field that is third among
          // matches is inserted at index 2. A result of -1 means the field is not among the
          // matches, and nothing is inserted.
          int num = _report.GetChampsReport(true, false, true).Where(FieldActivationCache.InsertPredicate ?? (FieldActivationCache.InsertPredicate = FieldActivationCache.Instance.MatchesOnDo)).MyIndexOf(_champ);
          if (num != -1)
          {
            _groupeComplement.Liste.Insert(num, _complement);
          }
        }
        else
        {
          _groupeComplement.Liste.Remove(_complement);
        }
      }
      // Rules are checked only after the list has changed: the field's own rules first, then each
      // report-level rule set.
      RegleHelper.Verifier(_champ.Regles);
      _report.GetReportKwRules().Verifier();
      _report.GetReportKiRules().Verifier();
      _report.RegleChampsNecessaires.Verifier();
      _report.RegleVM.Verifier();
    }
    protected override void InternalUnDo()
    {
      // Undo applies the inverse of _isActif, and the branches below mirror InternalDo.
      _champ.IsActif = !_isActif;
      if (_report.IsSousReport && !_report.IsSousReportKPI)
      {
        if (_isActif)
        {
          _groupeComplement.Liste.Remove(_complement);
        }
        else
        {
          // The complement is put back at the field's index among the report fields that match the
          // undo predicate.
          int num = _report.GetChampsReport(true, false, true).Where(FieldActivationCache.RemovePredicate ?? (FieldActivationCache.RemovePredicate = FieldActivationCache.Instance.MatchesOnUndo)).MyIndexOf(_champ);
          _groupeComplement.Liste.Insert(num, _complement);
        }
      }
      RegleHelper.Verifier(_champ.Regles);
      _report.GetReportKwRules().Verifier();
      _report.GetReportKiRules().Verifier();
      _report.RegleChampsNecessaires.Verifier();
      _report.RegleVM.Verifier();
    }
    protected override bool InternalIsUtile()
    {
      // Returns true whatever the current state of the field.
      return true;
    }
    public override string GetLibelle()
    {
      return string.Format(Traduction.rs_ModificationActivationChamp, _champ.Nom);
    }
    [Serializable]
    private sealed partial class FieldActivationCache
    {
      /// <summary>
      /// One lazily cached predicate for each direction.
      /// </summary>
      public static Func<ChampReportVM, bool> InsertPredicate;
      public static Func<ChampReportVM, bool> RemovePredicate;
      public static readonly FieldActivationCache Instance = new FieldActivationCache();
    }
}
