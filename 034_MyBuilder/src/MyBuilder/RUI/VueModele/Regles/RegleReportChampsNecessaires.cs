/*
 * Checks that a report has the fields its report type needs. Each branch of the switch adds error
 * entries to one RetourAvecListErreur, and the rule fails only if that list ends up non-empty.
 * Most types need at least one field in a given collection that is both active and visible.
 * ListeDeroulante, Invite and a gauge run with a graph test only HasActif. Waterfall runs three
 * independent checks, so a single pass can report up to three errors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles
{
  public class RegleReportChampsNecessaires : RegleBase
  {
    /// <summary>
    /// Report view model whose bound object supplies the report type and the field collections that
    /// are checked.
    /// </summary>
    protected readonly ReportVM _ReportVM;
    
    /// <summary>
    /// The rule keeps this reference and reads the bound object again on every check, so it always
    /// sees the current fields.
    /// </summary>
    protected internal RegleReportChampsNecessaires(ReportVM reportVM) => this._ReportVM = reportVM;
    
    protected override void InternalVerifier()
    {
      // Collects every error from the branch that matches, so that all of them can be shown
      // together in Description.
      RetourAvecListErreur retourAvecListErreur = new RetourAvecListErreur();

      EnumTypeReport report = _ReportVM.ObjetBinded.TypeReport;

      // Report types with no case here add no error, so for them the rule is always respected.
      switch (report)
      {
        case EnumTypeReport.Tableau:
          // A table passes as soon as one indicator is active and visible. If no indicator is
          // active and visible, it fails.
          if (!_ReportVM.ObjetBinded.ChampIndicateurs.Any((Func<ChampReport,bool>)(c => c.IsActifEtVisible)))
          {
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_TableauDoitContenirIndicateurActifVisible));
            break;
          }
          break;
        case EnumTypeReport.Listing:
          if (!_ReportVM.ObjetBinded.ChampListings.Any((Func<ChampReport,bool>)(c => c.IsActifEtVisible)))
          {
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_ListingDoitContenirChampActifVisible));
            break;
          }
          break;
        // Both tree types look at every field that GetChamps returns rather than one collection,
        // and they reuse the listing message.
        case EnumTypeReport.ArbreRepetitif:
        case EnumTypeReport.ArbreSuperposition:
          if (!_ReportVM.ObjetBinded.GetChamps().Any((Func<ChampReport,bool>)(c => c.IsActifEtVisible)))
          {
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_ListingDoitContenirChampActifVisible));
            break;
          }
          break;
        case EnumTypeReport.Jauge:
          // When the gauge runs with a graph, only the two threshold fields are checked and the
          // cell fields are ignored. Otherwise only the cells are checked.
          if (_ReportVM.ObjetBinded.ProprieteJauge.IsExecuterAvecGraphe)
          {
            // Both thresholds must contain an active field. This check uses HasActif, so
            // visibility is not required.
            if (!((IEnumerable<ChampReport >) _ReportVM.ObjetBinded.ChampSeuilBas).HasActif() || !((IEnumerable<ChampReport>) _ReportVM.ObjetBinded.ChampSeuilHaut).HasActif())
            {
              retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_JaugeDoitContenirChampActifSeuilHautSeuilBas));
              break;
            }
            break;
          }
          // A gauge without a graph needs at least one cell field that is active and visible.
          if (!_ReportVM.ObjetBinded.ChampCellules.Any((Func<ChampReport,bool>)(c => c.IsActifEtVisible)))
          {
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_CelluleDoitContenirChampActif));
            break;
          }
          break;
        case EnumTypeReport.ListeDeroulante:
          // Drop-down lists and prompts (the following case) only need an active field. Visibility
          // is not tested.
          if (!((IEnumerable<ChampReport>) _ReportVM.ObjetBinded.ChampListeDeroulantes).HasActif())
          {
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_ListeDeroulanteDoitContenirChampActif));
            break;
          }
          break;
        case EnumTypeReport.Invite:
          if (!((IEnumerable<ChampReport >) _ReportVM.ObjetBinded.ChampInvites).HasActif())
          {
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_InviteDoitContenirChampActif));
            break;
          }
          break;
        // The column, line and indicator checks do not stop one another. For example, two visible
        // columns, no visible line and one indicator produce two errors: the single-column error
        // and the missing-line error.
        case EnumTypeReport.Waterfall:
          if (!_ReportVM.ObjetBinded.ChampColonnes.Any((Func<ChampReport,bool>)(c => c.IsActifEtVisible)))
          {
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_WaterfallDoitContenirChampColonneActifVisible));
          }
          else 
          {
            // A waterfall accepts exactly one active, visible column field. A second one is an
            // error.
            if(_ReportVM.ObjetBinded.ChampColonnes.Where((Func<ChampReport, bool>) (c => c.IsActifEtVisible)).Count() > 1)
            {
              retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_ReportWaterfallUnChampColonneVisible));
            }
          }

          if (!_ReportVM.ObjetBinded.ChampLignes.Any((Func<ChampReport,bool>)(c => c.IsActifEtVisible)))
          {
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_WaterfallDoitContenirUnChampLigneActifVisible));
          }
          else
          {
            // The same single-field limit applies to line fields.
            if(_ReportVM.ObjetBinded.ChampLignes.Where((Func<ChampReport, bool>) (c => c.IsActifEtVisible)).Count() > 1)
            {
              retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_ReportWaterfallUnChampLigneVisible));
            }
          }

          // Gestion des indicateurs
          if (!_ReportVM.ObjetBinded.ChampIndicateurs.Any((Func<ChampReport,bool>)(c => c.IsActifEtVisible)))
          {
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_WaterfallDoitContenirIndicateurActifVisible));
          } else if(_ReportVM.ObjetBinded.ChampIndicateurs.Where((Func<ChampReport, bool>) (c => c.IsActifEtVisible)).Count() != 1)
          {
            // This branch is reached only when at least one indicator is visible, so a count other
            // than one here means two or more.
            retourAvecListErreur.Erreurs.Add(new RetourAvecErreur(false, Traduction.rs_ReportWaterfallUnChampIndicateurVisible));
          }

          break;
      }

      // Both values are reset first, so a result left over from an earlier check never survives a
      // passing check.
      IsRespected = true;
      Description = string.Empty;
      
      if (((IEnumerable<RetourAvecErreur>) retourAvecListErreur.Erreurs).Any<RetourAvecErreur>())
      {
        IsRespected = false;
        // The rule is not respected if any branch added an error. The combined message of all
        // collected errors becomes the description.
        Description = retourAvecListErreur.MessageErreur;
      }
    }
  }
}
