/*
 * Builds, for one dashboard, a tree of published dossiers with the conditions and blocs that use
 * their reports, and shows it in a window that a command closes. The constructor walks the
 * dashboard's conditions and then every bloc that has a report. Three find-or-create helpers
 * supply each level of the tree, so a dossier entry, a bloc entry or a sub-report node is reused
 * instead of repeated. Top-level entries in ModelesUtilised are keyed by a report's
 * DossierPublied, so a bloc whose reports come from several dossiers appears once under each of
 * them.
 */
using DevExpress.Mvvm.Native;
using DevExpress.Mvvm.UI;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Core.Native;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Interface;
using VelmeRex.BI.Services.Outils;
using VelmeRex.BI.Services.Outils.Dashboards;
using VelmeRex.BI.Services.Outils.Decorateurs;
using VelmeRex.BI.Services.Outils.Informations;
using GalroVik.FW.Services.Outils.Things;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.ExtMenu;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.VueModele;
using MyPage.RUI.Vue.Fenetres;
using MyPage.RUI.VueModele;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using GalroVik.RUI.Helper.HelperService;

namespace Dialogs
{
    /// <summary>
    /// Logique d'interaction pour DashboardWindow.xaml
    /// </summary>
    internal sealed partial class DashboardWindow : FormVM
    {
        private readonly MyObservableCollectionSimple<PublishedDossierVM> _modelesUtilised;
        private ICommand _fermercommand;

        internal DashboardWindow(Dashboard dashboard)
        {
            this.InitializeComponent();
            // The collection must exist before InitialiserPourDashboard runs, because every path
            // through the helpers reads and adds to it.
            this._modelesUtilised = new MyObservableCollectionSimple<PublishedDossierVM>();
            this.InitialiserPourDashboard(dashboard);
        }

        public override string NomUniquePourSizeForm { get { return "FormulaireLinkedReport"; } }


        public MyObservableCollectionSimple<PublishedDossierVM> ModelesUtilised { get { return this._modelesUtilised; } }

        public ICommand FermerCommand
        {
            // The command is created on first read and then reused, so every binding gets the same
            // instance.
            get { return _fermercommand ?? (_fermercommand = new DelegateCommand(FermerMethod)); }
        }

        private void FermerMethod() { this.Close(); }

        #region privée

        private void InitialiserPourDashboard(Dashboard dashboard)
        {
            ReportKPI rtc;
            string nomOnglet;
            ReportCenter rc;
            // Conditions are attached straight under their dossier with no lookup at that level,
            // so each condition adds its own LinkedReportVM.
            foreach (ReportCenter condition in dashboard.Conditions)
            {
                this.AjouterMiseAJourLinkedReport(condition).LinkedReports.Add(new LinkedReportVM(condition));
            }

            foreach (Onglet onglet in dashboard.Onglets)
            {
                nomOnglet = onglet.Nom;
                foreach (Bloc bloc in onglet.Blocs.Where(b => b.HasReport))
                {
                    // Blocs whose report is not a ReportCenter fail this cast and are skipped.
                    rc = bloc.Report as ReportCenter;
                    if (rc != null)
                    {
                        if (rc.IsMultiReport)
                        {
                            // A multi-report is split. Each ReportCenter sub-report files the bloc
                            // under the sub-report's own dossier, and the sub-report becomes a
                            // child of that bloc entry. Sub-reports of any other type are ignored.
                            foreach (ReportCenter report in rc.SousReportList.OfType<ReportCenter>())
                            {
                                AjouterMiseAJourLinkedReport(AjouterLinkedReport(this.AjouterMiseAJourLinkedReport(report), bloc, rc, nomOnglet), report);
                            }        
                            continue;
                        }
                        // If IsReportKPI is set but the cast to ReportKPI fails, control falls
                        // through to the plain case below.
                        if (rc.IsReportKPI)
                        {
                            rtc = rc as ReportKPI;
                            if (rtc != null)
                            {
                                // The three KPI parts are handled alike. A single part goes as a
                                // child under the bloc entry of its own dossier, and a
                                // multi-report part adds one more level. For example, a principal
                                // report with sub-reports A in dossier X and B in dossier Y gives
                                // X, then bloc, then principal, then A; and separately Y, then
                                // bloc, then principal, then B.
                                if (rtc.ReportPrincipal.IsMultiReport)
                                {
                                    foreach (ReportCenter report in rtc.ReportPrincipal.SousReportList.OfType<ReportCenter>())
                                    {
                                        AjouterMiseAJourLinkedReport(AjouterMiseAJourLinkedReport(AjouterLinkedReport(this.AjouterMiseAJourLinkedReport(report), bloc, (ReportCenter)rtc, nomOnglet), rtc.ReportPrincipal), report);
                                    }
                                }
                                else
                                {
                                    AjouterMiseAJourLinkedReport(AjouterLinkedReport(this.AjouterMiseAJourLinkedReport(rtc.ReportPrincipal), bloc, (ReportCenter)rtc, nomOnglet), rtc.ReportPrincipal);
                                }

                                if (rtc.ReportSecondaire.IsMultiReport)
                                {
                                    foreach (ReportCenter report in rtc.ReportSecondaire.SousReportList.OfType<ReportCenter>())
                                    {
                                        AjouterMiseAJourLinkedReport(AjouterMiseAJourLinkedReport(AjouterLinkedReport(this.AjouterMiseAJourLinkedReport(report), bloc, (ReportCenter)rtc, nomOnglet), rtc.ReportSecondaire), report);
                                    }
                                }
                                else
                                {
                                    AjouterMiseAJourLinkedReport(AjouterLinkedReport(this.AjouterMiseAJourLinkedReport(rtc.ReportSecondaire), bloc, (ReportCenter)rtc, nomOnglet), rtc.ReportSecondaire);
                                }

                                if (rtc.ReportTertiaire.IsMultiReport)
                                {
                                    foreach (ReportCenter report in rtc.ReportTertiaire.SousReportList.OfType<ReportCenter>())
                                    {
                                        AjouterMiseAJourLinkedReport(AjouterMiseAJourLinkedReport(AjouterLinkedReport(this.AjouterMiseAJourLinkedReport(report), bloc, (ReportCenter)rtc, nomOnglet), rtc.ReportTertiaire), report);
                                    }
                                }
                                else
                                {
                                    AjouterMiseAJourLinkedReport(AjouterLinkedReport(this.AjouterMiseAJourLinkedReport(rtc.ReportTertiaire), bloc, (ReportCenter)rtc, nomOnglet), rtc.ReportTertiaire);
                                }
                                continue;
                            }
                        }
                        // For a plain report, the bloc is filed under that report's dossier and
                        // gets no child node.
                        AjouterLinkedReport(this.AjouterMiseAJourLinkedReport(rc), bloc, rc, nomOnglet);
                    }

                }
            }
        }

        /// <summary>
        /// Finds the top-level entry whose NomReportModele equals the report's DossierPublied. When
        /// there is none, it creates one from DossierPublied and Modele, so repeated calls for one
        /// dossier return the same entry.
        /// </summary>
        private PublishedDossierVM AjouterMiseAJourLinkedReport(ReportCenter report)
        {
            PublishedDossierVM res = this.ModelesUtilised.FirstOrDefault(m => m.NomReportModele == report.DossierPublied);
            if (res == null)
            {
                res = new PublishedDossierVM(report.DossierPublied, report.Modele);
                this.ModelesUtilised.Add(res);
            }
            return res;
        }

        /// <summary>
        /// Looks for a bloc entry whose ReportPrincipal equals, by ==, the report passed in. For
        /// KPI and multi-report blocs that is the bloc's own report, not the sub-report. A new
        /// entry is built only from the bloc and the tab name.
        /// </summary>
        private static BlocLinkedReportVM AjouterLinkedReport(PublishedDossierVM modele, Bloc bloc, ReportCenter ReportPrincipal, string nomOnglet)
        {
            BlocLinkedReportVM res = modele.LinkedReports.OfType<BlocLinkedReportVM>().FirstOrDefault(l => l.ReportPrincipal == ReportPrincipal);
            if (res == null)
            {
                res = new BlocLinkedReportVM(bloc, nomOnglet);
                modele.LinkedReports.Add(res);
            }
            return res;
        }

        /// <summary>
        /// Does the same lookup one level down: it matches the node's children by DossierPublied,
        /// so two sub-reports from one dossier under the same node share a single child.
        /// </summary>
        private static LinkedReportVM AjouterMiseAJourLinkedReport(LinkedReportVM LinkedReport, ReportCenter report)
        {
            LinkedReportVM res = LinkedReport.LinkedSousReports.FirstOrDefault(m => m.NomReportModele == report.DossierPublied);
            if (res == null)
            {
                res = new LinkedReportVM(report);
                LinkedReport.LinkedSousReports.Add(res);
            }
            return res;
        }

        #endregion privée
    }
}
