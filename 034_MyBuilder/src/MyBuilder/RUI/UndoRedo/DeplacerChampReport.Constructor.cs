using System.Linq;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Helper;

namespace MyBuilder.RUI.UndoRedo
{
    public partial class DeplacerChampReport
    {
        /// <summary>
        /// Records the field's place in its list, its function and selection, the destination list and index
        /// (-1 appends), and for a sub-report that is not a KPI sub-report, its complement in the final report's
        /// group of that sub-report.
        /// </summary>
        public DeplacerChampReport(ReportVM reportVM, ChampReportVM champ, EnumFonction fonction, MyObservableChampReportCollection listeSource, MyObservableChampReportCollection listeDestination, int indexDestination)
        {
            _ReportVM = reportVM;
            _ChampSource = champ;
            _NewFonction = fonction;
            _OldFonction = champ.Fonction;
            _OldListeChampReport = listeSource;
            _NewListeChampReport = listeDestination;
            _IndexSource = listeSource.IndexOf(champ);
            _IndexDestination = indexDestination;
            _OldChampSelectionneIndex = indexDestination;
            _OldIsSelected = champ.IsSelected;

            if (reportVM.IsSousReport && !reportVM.IsSousReportKPI)
            {
                var complementModele = reportVM.GetReportFinalVM().SelectedComplementModeleVM;
                _ChampGroupeComplementVM = IdentifiableHelper.GetByIdentifiant(complementModele.ChampsDestinations.OfType<ChampGroupeComplementVM>(), reportVM.Identifiant);
                _ChampComplementVM = _ChampGroupeComplementVM.Liste.OfType<ChampComplementVM>().FirstOrDefault(c => c.Identifiant == champ.Identifiant);
            }
        }
    }
}
