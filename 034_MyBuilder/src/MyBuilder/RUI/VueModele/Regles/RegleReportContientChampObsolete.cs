/*
 * Fails a report that holds obsolete fields or filters whose parent field is still valid. Fields
 * come from GetChampsReport, and filters come from both the WHERE and HAVING filter groups. An
 * obsolete item whose parent is also obsolete does not break the rule. When the rule fails, Detail
 * lists the fields and filters involved.
 */
using System;
using System.Linq;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;

namespace MyBuilder.RUI.VueModele.Regles
{
  public sealed class RegleReportContientChampObsolete : RegleBase
  {
    private readonly ReportVM _ReportVm;

    internal RegleReportContientChampObsolete(ReportVM reportVm) => _ReportVm = reportVm;

    protected override void InternalVerifier()
    {
      // All three outputs are reset so that a passing check leaves no text behind from an earlier
      // failure.
      IsRespected = true;
      Description = string.Empty;
      Detail = string.Empty;

      var listReferencesObsoletes = _ReportVm.GetChampsReport(true, true, false);
      // WHERE and HAVING filters are merged into one sequence, because an obsolete filter in
      // either group counts.
      var listFiltreObsolettes = _ReportVm.FiltreWhereBuilder.FiltreGroupe.Enumerer().OfType<FiltreVM>().Concat(_ReportVm.FiltreHavingBuilder.FiltreGroupe.Enumerer().OfType<FiltreVM>());

      var listeRefObsoletes = listReferencesObsoletes.Where(ch => ch.IsObsolete).ToList();
      var listeFiltreObsolettesEfc = listFiltreObsolettes.Where(f => f.IsObsolete).ToList();
      // All on an empty list is true, so a report with no obsolete items passes.
      IsRespected = listeRefObsoletes.All(a => a.ChampParenteEstObsolete) && listeFiltreObsolettesEfc.All(b => b.ChampParenteEstObsolete);
      
      if (!IsRespected)
      {
        Description = Traduction.rs_ReportContientElementsObsoletes;
        if (listeRefObsoletes.Count != 0)
        {
          // Detail lists every obsolete field, including those whose parent is obsolete, with
          // duplicate descriptions removed.
          Detail += string.Join(Environment.NewLine, listeRefObsoletes.Select(c => c.ReferenceObsoleteAfficherDescription).Distinct());
          Detail += Environment.NewLine;
        }
        if (listeFiltreObsolettesEfc.Count != 0)
        {
          var listeFiltreObsolettesEfcLibelle = listeFiltreObsolettesEfc.Select(c => c.ObjetBinded.CalculerEnteteLibelle()).Distinct().ToList();
          // A single filter label is appended directly. Several labels each go on their own line:
          // labels A and B give a newline, then A, a newline, then B.
          Detail += listeFiltreObsolettesEfcLibelle.Count == 1 ? listeFiltreObsolettesEfcLibelle[0] : Environment.NewLine + string.Join(Environment.NewLine, listeFiltreObsolettesEfcLibelle);
        }
      }
    }
  }
}
