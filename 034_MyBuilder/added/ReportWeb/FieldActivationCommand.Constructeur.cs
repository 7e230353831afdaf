using System.Linq;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Helper;

sealed partial class FieldActivationCommand
{
    /// <summary>
    /// In a sub-report that is not a KPI sub-report, the field's complement in the final report's group of that
    /// sub-report is the one that the switch inserts or removes: the group's own entry when the field has one, a new
    /// one otherwise.
    /// </summary>
    internal FieldActivationCommand(ReportVM report, ChampReportVM champ, bool isActif)
    {
        _report = report;
        _champ = champ;
        _isActif = isActif;
        if (report.IsSousReport && !report.IsSousReportKPI)
        {
            var complementModele = report.GetReportFinalVM().SelectedComplementModeleVM;
            _groupeComplement = IdentifiableHelper.GetByIdentifiant(complementModele.ChampsDestinations.OfType<ChampGroupeComplementVM>(), report.Identifiant);
            _complement = _groupeComplement.Liste.OfType<ChampComplementVM>().FirstOrDefault(c => c.Identifiant == champ.Identifiant)
                ?? new ChampComplementVM(champ.ObjetBinded, complementModele, null) { Parent = _groupeComplement };
        }
    }

    private sealed partial class FieldActivationCache
    {
        /// <summary>
        /// The sub-report's complement lists the active fields, in the report's order: the field switched on already
        /// counts among them, and so does the field switched back on by an undo.
        /// </summary>
        public bool MatchesOnDo(ChampReportVM champ) => champ.IsActif;

        public bool MatchesOnUndo(ChampReportVM champ) => champ.IsActif;
    }
}
