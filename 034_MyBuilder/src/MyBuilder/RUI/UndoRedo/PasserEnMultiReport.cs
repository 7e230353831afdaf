/*
 * Undoable action that switches the builder from a single report to a multi-report display. Do
 * first computes all formulas of the sub-report. If that fails, it marks the action aborted and
 * shows the error. Otherwise it deactivates each field whose calculation is NonMonoReport, tells
 * the user which fields were dropped, displays the sub-report and, if needed, changes the final
 * report type through a nested action. Undo displays the initial report again; both display steps
 * are virtual so derived actions can replace them.
 */
using MyKernel.RUI.UndoRedo;
using MyBuilder.BI.BI.Classe;
using MyException.FW.Interface;
using MyBuilder.Engine.Moteur.Helper;
using GalroVik.FW.Classe;
using GalroVik.RUI.Vue;
using System.Collections.Generic;
using MyBuilder.RUI.VueModele;
using MyTranslation.FW;
using System.Linq;
using GalroVik.RUI.Vue.Resources;
using MyBuilder.Engine.MyEnum;
using MyBuilder.RUI.VueModele.MyEnum;
using MyBuilder.RUI.Vue.Resources;

namespace MyBuilder.RUI.UndoRedo
{
    /// <summary>
    /// Classe d'action de passage en multireport du report.
    /// </summary>
    public class PasserEnMultiReport : UndoRedoBase
    {
        /// <summary>
        /// Report actuel
        /// </summary>
        protected readonly ReportExecutableBase _Report;

        /// <summary>
        /// Report selectionné
        /// </summary>
        protected readonly ReportExecutableBase _SousReport;
        protected readonly BuilderBaseDC _BuilderDC;
        protected readonly EnumTypeReportVM _TypeReportFinal;

        /// <summary>
        /// multiReport is stored as _SousReport and is the report shown on Do, while report is the
        /// one shown again on Undo.
        /// </summary>
        public PasserEnMultiReport(ReportExecutableBase report, ReportExecutableBase multiReport, BuilderBaseDC builderDC, EnumTypeReportVM typeReportFinal)
        {
            _Report = report;
            _SousReport = multiReport;
            _BuilderDC = builderDC;
            _TypeReportFinal = typeReportFinal;
        }

        /// <summary>
        /// The type change is not applied directly but pushed through UndoRedoManager.Do as its own
        /// action, built by the builder with the currently selected type as the old value.
        /// </summary>
        private void ActioneMultiReport_SetTypeReportFinal(ReportVM reportVM, EnumTypeReportVM typeReport)
        {
            UndoRedoManager.Do(this._BuilderDC.GetActionChangerReportType(reportVM, reportVM.SelectedTypeReportVM, typeReport, true));
        }

        protected override void InternalDo()
        {
            List<ChampReport> listChampNonMonoReport = new List<ChampReport>();
            IRetourAvecErreur retour = GenerateurFormuleReportHelper.GenererToutesLesFormules_JusteCalcul(this._SousReport, null, null, false);
            if (!retour.IsOperationReussie)
            {
                // Returning right after setting IsAborted skips the field loop and the display, so
                // nothing is deactivated or shown when formula generation fails.
                IsAborted = true;
                Prompt.ShowRetourAvecErreur(retour, string.Empty);
                return;
            }
            foreach (ChampReport champReport in this._SousReport.GetChampsReport(true, false, false))
            {
                if (champReport.Calcul == MyKernel.BI.BI.MyEnum.EnumCalcul.NonMonoReport)
                {
                    listChampNonMonoReport.Add(champReport);
                    // Incompatible fields stay in the sub-report but are marked inactive.
                    champReport.IsActif = false;
                }
            }

            // One field gets the singular message with its name; two or more get the plural
            // message with names joined as "A, B"; none shows no message.
            if (listChampNonMonoReport.Count == 1)
                Prompt.ShowInformation(String.Format(Traduction.rs_LeChampXPasCompatibleAvecMR, listChampNonMonoReport.First().Nom));
            else if (listChampNonMonoReport.Any())
                Prompt.ShowInformation(String.Format(Traduction.rs_LesChampsXPasCompatiblentAvecMR, String.Join(", ", listChampNonMonoReport.Select(p => p.Nom))));

            AfficherMultiReportEtChangerTypeReportFinal();
        }

        protected virtual void AfficherMultiReportEtChangerTypeReportFinal()
        {
            // Affichage du multireport
            this._BuilderDC.AfficherReport(this._SousReport, true, null);

            // Changement du mode par défaut
            if (this._TypeReportFinal != this._BuilderDC.MultiReport.ReportFinalVM.SelectedTypeReportVM)
                ActioneMultiReport_SetTypeReportFinal(this._BuilderDC.MultiReport.ReportFinalVM, this._TypeReportFinal);
        }

        protected override void InternalUnDo()
        {
            AfficherReportInitial();
        }

        protected virtual void AfficherReportInitial()
        {
            this._BuilderDC.AfficherReport(this._Report);
        }

        protected override bool InternalIsUtile()
        {
            return true;
        }

        public override string GetLibelle()
        {
            return Traduction.rs_CroisementDuReport;
        }
    }
}
