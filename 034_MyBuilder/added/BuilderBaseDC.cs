using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.BI.MyPreference.Classe;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Main view model of a report designer: the report (or multi-report) on screen, the model
    /// configuration, the undo/redo history and the workbook's zones that the report's rules check.
    /// The Builder's ReportContext2 and MyPage's BuilderPageDC derive from it.
    /// </summary>
    public abstract class BuilderBaseDC : VueModeleBaseDC, IStatusBar, IComplementModeleArbre
    {
        private ReportVM _reportVM;
        private MultiReportDC _multiReport;
        private readonly WorkerManager _workerManager = new WorkerManager();
        private string _statusMessage;

        protected BuilderBaseDC(ManagerProjetBuilderBase managerReport, ElementsTableur elementsTableur)
        {
            ManagerReport = managerReport;
            ElementsTableur = elementsTableur;
            UndoRedoManager = new UndoRedoManager(this);
            SelecteurReport = new SelecteurUnique<SelectedBaseVM<ReportExecutableBase>>();
            ManagerConfigurationVM = FabriqueManagerConfigurationBuilderVM.Fabriquer(this, managerReport, UndoRedoManager);
        }

        public ManagerProjetBuilderBase ManagerReport { get; }

        /// <summary>The status bar's message: what the last undo/redo step did.</summary>
        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                _statusMessage = value;
                OnPropertyChanged(nameof(StatusMessage));
            }
        }

        public ElementsTableur ElementsTableur { get; }

        public UndoRedoManager UndoRedoManager { get; }

        public SelecteurUnique<SelectedBaseVM<ReportExecutableBase>> SelecteurReport { get; }

        public ManagerConfigurationBuilderPageVM ManagerConfigurationVM { get; }

        public PreferenceBuilder Preference => (PreferenceBuilder)ManagerReport.Preference;

        /// <summary>The report being designed: the single report, or the active report of the multi-report.</summary>
        public ReportVM ReportVM
        {
            get => _reportVM;
            set
            {
                if (_reportVM == value) return;
                _reportVM = value;
                OnPropertyChanged(nameof(ReportVM));
            }
        }

        /// <summary>The multi-report on screen; null for a single report.</summary>
        public MultiReportDC MultiReport
        {
            get => _multiReport;
            set
            {
                if (_multiReport == value) return;
                _multiReport = value;
                OnPropertyChanged(nameof(MultiReport));
            }
        }

        public virtual ReportVM CreerReportVM(ReportExecutableBase report, BuilderBaseDC builderDC, UndoRedoManager undoRedoManager, ManagerProjetBuilderBase manager, GalroVik.RUI.VueModele.Interface.ISelecteur selecteur, bool isSelection = false)
        {
            return new ReportVM(report, builderDC, undoRedoManager, manager, selecteur, isSelection);
        }

        /// <summary>
        /// Shows a report: a multi-report gets its own view model whose final report is the one
        /// edited; a sub-report of the multi-report on screen becomes its active report; any other
        /// report replaces the one on screen.
        /// </summary>
        public void AfficherReport(ReportExecutableBase report, bool isMultiReport = false, ReportVM reportVM = null)
        {
            if (isMultiReport || report.IsMultiReport)
            {
                MultiReport = new MultiReportDC(this, report, false, reportVM);
                ReportVM = MultiReport.ReportFinalVM;
            }
            else
            {
                ReportVM sousReport = report.IsSousReport ? MultiReport?.SousReports.FirstOrDefault(r => r.ObjetBinded == report) : null;
                if (sousReport == null)
                    MultiReport = null;
                ReportVM = sousReport ?? reportVM ?? CreerReportVM(report, this, UndoRedoManager, ManagerReport, SelecteurReport, true);
            }

            RafraichirEtatVisualisation();
        }

        public ChangerReportType GetActionChangerReportType(ReportVM report, EnumTypeReportVM ancienType, EnumTypeReportVM nouveauType, bool isRemplacerChamp)
        {
            return new ChangerReportType(report, ancienType, nouveauType, isRemplacerChamp);
        }

        /// <summary>Turns the report into a multi-report (cross or consolidation), as one undoable step.</summary>
        public void PasserEnMultiReportExecute(ReportVM reportVM, bool isConsolidation)
        {
            ReportExecutableBase multiReport = MultiReportDC.GetMultiReport(reportVM.ObjetBinded, ManagerReport, this, false);
            multiReport.IsConsolidation = isConsolidation;
            UndoRedoManager.AjouterEtDo(new PasserEnMultiReport(reportVM.ObjetBinded, multiReport, this, reportVM.SelectedTypeReportVM));
        }

        /// <summary>Turns the multi-report back into its active report, as one undoable step.</summary>
        public void PasserEnReportExecute(ReportExecutableBase multiReport)
        {
            UndoRedoManager.AjouterEtDo(new PasserEnReport(multiReport, ReportVM.ObjetBinded, this));
        }

        /// <summary>Shows again the step (home, sources, fields, result) that the report's state calls for.</summary>
        public void RafraichirEtatVisualisation()
        {
            OnPropertyChanged(nameof(ReportVM));
            ReportVM?.RaiseSourceRelatedPropertiesChanged();
        }

        /// <summary>A field's favourite flag changed: the other reports of the multi-report show it too.</summary>
        public void OnMiseAJourChampFavori(Champ champ, bool isFavori)
        {
            if (MultiReport == null) return;
            foreach (ReportVM report in MultiReport.SousReports.Where(r => r != ReportVM && r.SelectedComplementModeleVM != null))
                foreach (ChampComplementVM champVM in ChampVMHelper.EnumererArbreChamp(report.SelectedComplementModeleVM.ChampsDestinations).OfType<ChampComplementVM>().Where(p => p.ObjetBinded == champ))
                    champVM.IsFavori = isFavori;
        }

        public abstract bool IsModePage();

        /// <summary>A complement field goes to the rows (true) or the columns (false) of the report on screen, as one undoable step.</summary>
        void IComplementModeleArbre.ArbreMove(IChampBaseComplementVM champ, bool sens)
        {
            if (ReportVM == null) return;
            MyObservableChampReportCollection liste = sens ? ReportVM.ListeChampsLignes : ReportVM.ListeChampsColonnes;
            UndoRedoManager.AjouterEtDo(ReportVM.AjouterChampsComplement(champ, liste.Count, sens ? EnumFonction.Ligne : EnumFonction.Colonne, liste));
        }

        /// <summary>The model's complement (calculated fields, favourites, tree) is saved with the source of the report on screen.</summary>
        void IComplementModeleArbre.EnregistrerComplementModele(ComplementModele complementModele)
        {
            SourceBase source = ReportVM?.ObjetBinded.Source?.GetSource();
            if (source == null) return;
            var retour = ManagerReport.EnregistrerComplementModele(source, complementModele, source is SourceLocale sourceLocale && sourceLocale.IsInstanceEnCours());
            if (!retour.IsOperationReussie)
                GalroVik.FW.Classe.Prompt.ShowRetourAvecErreur(retour);
        }

        /// <summary>The worker that runs the designer's long tasks (execution, value loading).</summary>
        public WorkerManager GetContexteExecution() => _workerManager;

        public WorkerManager GetAllChampReportVmActifs() => _workerManager;

        public WorkerManager GetWorkerManager() => _workerManager;

        /// <summary>Whether the rules check that the fields a report uses still exist in the workbook.</summary>
        public virtual bool GetObjetSupport() => ElementsTableur != null;

        /// <summary>Hands the local (Excel) sources of the workbook to the model configuration.</summary>
        public virtual void AffecterSourcesLocale()
        {
            ManagerConfigurationVM.OnTitreChanged();
        }
    }
}
