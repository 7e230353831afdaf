using System;
using System.Collections.Generic;
using System.Linq;
using GalroVik.RUI.VueModele.Interface;
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.UndoRedo;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using VelmeRex.BI.Classe;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// The report designer opened from a dashboard (BuilderPageWindow): a clone of a report, multi-report,
    /// condition or KPI of the dashboard, edited over the Page's Builder project manager and the dashboard's
    /// workbook (TableurPage); ConstructionDashboardVM reads the edited report back once the window is confirmed.
    /// </summary>
    public sealed class BuilderPageDC : BuilderBaseDC, GalroVik.RUI.VueModele.Interface.IVueModeleBaseDC
    {
        private readonly Dashboard _dashboard;
        private ReportKPIDC _reportKPIDC;
        private bool _isOuvert;

        private BuilderPageDC(ManagerProjetBuilderPourPage managerReport, Dashboard dashboard, bool isDonneesReportALire)
            : base(managerReport, new ElementsTableur(string.Empty))
        {
            _dashboard = dashboard;
            IsDonneesReportALire = isDonneesReportALire;
        }

        internal static RetourAvecErreur<BuilderPageDC> cdr(ManagerProjetBuilderPourPage managerReport, Dashboard dashboard, bool isDonneesReportALire)
        {
            try
            {
                return new RetourAvecErreur<BuilderPageDC>(new BuilderPageDC(managerReport, dashboard, isDonneesReportALire));
            }
            catch (Exception e)
            {
                return new RetourAvecErreur<BuilderPageDC>(e);
            }
        }

        /// <summary>The KPI on screen with its three reports; null while a report or multi-report is edited.</summary>
        public ReportKPIDC ReportKPIDC
        {
            get => _reportKPIDC;
            set
            {
                _reportKPIDC = value;
                OnPropertyChanged(nameof(ReportKPIDC));
            }
        }

        /// <summary>Whether the edited report reads its data (a condition's values, a report's preview).</summary>
        public bool IsDonneesReportALire { get; }

        public bool IsReportCondition => ReportVM?.ObjetBinded.TypeReport.IsCondition() == true;

        public override bool IsModePage() => true;

        /// <summary>The dashboard whose report is edited: its theme, conditions and identifiers.</summary>
        internal Dashboard GetConstructionDashboard() => _dashboard;

        /// <summary>The designer window is open (true once made, false when it closes).</summary>
        internal void cdr(bool isOuvert) => _isOuvert = isOuvert;

        internal bool cdr() => _isOuvert;

        /// <summary>The designer window closes.</summary>
        public void OnFermer() => cdr(false);

        internal void cdr(ReportKPI reportKPI) => AfficherKPI(reportKPI);

        /// <summary>Shows a KPI: its view model is made unless it is the one on screen, and its main report is selected.</summary>
        public void AfficherKPI(ReportKPI reportKPI)
        {
            if (ReportKPIDC?.ObjetBinded != reportKPI)
            {
                ReportKPIDC = new ReportKPIDC(this, reportKPI);
            }
            ReportKPIDC.ApplySelectedReport(ReportKPIDC.GetReportPrincipal());
            RafraichirEtatVisualisation();
        }

        /// <summary>The KPI on screen becomes another KPI (a slot's report turned into a multi-report); nothing is selected yet.</summary>
        internal void ChangerObjetBinded(ReportKPI reportKPI) => ReportKPIDC = new ReportKPIDC(this, reportKPI);

        /// <summary>The dashboard's reports are report tiles (ReportCenterVM).</summary>
        public override ReportVM CreerReportVM(ReportExecutableBase report, BuilderBaseDC builderDC, UndoRedoManager undoRedoManager, ManagerProjetBuilderBase manager, ISelecteur selecteur, bool isSelection = false)
            => new ReportCenterVM((ReportCenter)report, (BuilderPageDC)builderDC, undoRedoManager, manager, selecteur, isSelection);

        /// <summary>A tile's type change, which also enters and leaves the KPI.</summary>
        internal new ChangerReportType GetActionChangerReportType(ReportVM report, EnumTypeReportVM ancienType, EnumTypeReportVM nouveauType, bool isRemplacerChamp)
            => new ReportTypeChangeAction((ReportCenterVM)report, ancienType, nouveauType, isRemplacerChamp);

        /// <summary>The fields that the KPI's title formula proposes: the active break fields of the report on screen.</summary>
        public List<Champ> TempChampsUtilisesFormuleEnCours => ReportVM?.ObjetBinded.ChampRuptures.Where(c => c.IsActif).OfType<Champ>().ToList() ?? new List<Champ>();

        /// <summary>The KPI's title formula changed: one undoable step.</summary>
        internal void LoadFormuleDependanceHandler(string nouveauTitre, string ancienTitre)
        {
            UndoRedoManager.AjouterEtDo(new UndoRedoGenerique<string>(ancienTitre, nouveauTitre, titre =>
            {
                ReportKPIDC.TitreFormuleCenter.SetEffectifTextFormule(titre);
                return RetourAvecErreur.OperationReussie;
            }, null, Traduction.rs_ModificationTitreReport));
        }
    }
}
