using System.Collections.Generic;
using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// The report's zone names, title and refreshes that its fields, undo steps and rules call.
    /// </summary>
    public partial class ReportVM
    {
        /// <summary>
        /// The fields of the report's lists, with or without its break fields.
        /// </summary>
        public IEnumerable<ChampReportVM> GetChampsReport(bool isIntegrerRupture) => ListeChampsReport(isIntegrerRupture);

        /// <inheritdoc cref="GetChampsReport(bool)" />
        internal IEnumerable<ChampReportVM> GetChampsReportVM(bool isIntegrerRupture) => ListeChampsReport(isIntegrerRupture);

        /// <summary>
        /// The fields of the report's lists, active or not.
        /// </summary>
        public IEnumerable<ChampReportVM> GetChampsReport(bool isIntegrerChampTableur, bool isIntegrerRupture) => GetChampsReport(isIntegrerChampTableur, isIntegrerRupture, false);

        /// <summary>
        /// The name of the report's zone in the spreadsheet.
        /// </summary>
        internal string TitreZone => GetNomZoneReport();

        /// <summary>
        /// The report writes a named zone, whose name is then checked.
        /// </summary>
        internal bool ExisteMeasureCalculee => ProprieteGenerale.GetHasZoneReport();

        /// <summary>
        /// Every zone name that the report and the other reports of its multi-report write: each one's own zone
        /// and its listing zones. The current name is among them.
        /// </summary>
        internal IEnumerable<string> EnumerateLignes()
        {
            IEnumerable<ReportVM> reports = MultiReportDC?.SousReports ?? (IEnumerable<ReportVM>)new[] { this };
            foreach (var report in reports)
            {
                if (report.ExisteMeasureCalculee)
                    yield return report.TitreZone;
                foreach (var nom in report.ListeNomsZonesListing())
                    yield return nom;
            }
        }

        /// <summary>
        /// Applies a title that an undo step carries.
        /// </summary>
        internal void ChangerTitre(string titre) => TitreFormule.SetEffectifTextFormule(titre);

        private bool CanFormatChamp(ChampReportVM champ) => champ != null;

        private bool CanPodiumChamp(ChampReportVM champ) => champ != null;

        /// <summary>
        /// A calculated field's formula was validated in its editor (whose own step adds a new field to the
        /// model): the report's fields and rules, which may use it, are checked again.
        /// </summary>
        private void ValiderChampCalcule(Champ champ) => VerifierReport();

        /// <summary>
        /// Adds a new field to the list of its function, in edition so that the user names it, as one undoable
        /// step; an index of -1 appends it.
        /// </summary>
        protected void NouveauChampReport(ChampReport champ, int index = -1)
        {
            UndoRedoManager.AjouterEtDo(AjouterChamp(champ, champ.Fonction, GetListeChamps(champ), true, index));
        }

        /// <summary>
        /// The report's type changed: the listing's and the cross table's total flags are read again.
        /// </summary>
        internal void MettreAJourZonesHaveTotalVisible()
        {
            ListingVM?.RaiseListingStateChanged();
            TableauCroiseVM?.NotifyTotalHautBasChanged();
            TableauCroiseVM?.NotifyTotalGaucheDroiteChanged();
        }

        /// <summary>
        /// Shows again the step of the Builder's window that the report's state calls for.
        /// </summary>
        internal void RafraichirEtat() => BuilderDC?.RafraichirEtatVisualisation();

        /// <summary>
        /// The report's totals changed: its flags and rules are read again and the window follows.
        /// </summary>
        internal void RafraichirReport()
        {
            MettreAJourHasTotauxModeles();
            VerifierReport();
            RafraichirEtat();
        }
    }
}
