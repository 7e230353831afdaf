/*
 * Undoable action that replaces the displayed report with a final report and can bring back the
 * earlier one. The constructor keeps the result of Cloneur.Cloner on the current report. It also
 * saves the visualization state, read from the multi-report's final report when a multi-report
 * exists and from the simple report otherwise. Undo displays the kept report and restores that
 * state unless it was the final-report or field view.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyBuilder.RUI.VueModele.MyEnum;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

namespace MyBuilder.RUI.UndoRedo
{
    /// <summary>
    /// Classe d'action de récupération du report actif.
    /// </summary>
    public class RecupererReportActif : UndoRedoBase
    {
        private readonly EnumEtatVisualisationBuilder _SavedEtatVisualisationBuilder;
        private readonly BuilderBaseDC _Builder;
        protected readonly ReportExecutableBase _ReportInitial;
        protected readonly ReportExecutableBase _ReportFinal;

        public RecupererReportActif(BuilderBaseDC builder, ReportExecutableBase reportEnCours, ReportExecutableBase reportFinal)
        {
            this._Builder = builder;
            this._SavedEtatVisualisationBuilder = _Builder.MultiReport?.ReportFinalVM.EtatVisualisationBuilder ?? _Builder.ReportVM.EtatVisualisationBuilder;
            this._ReportInitial = Cloneur.Cloner(reportEnCours);
            this._ReportFinal = reportFinal;
        }

        protected override void InternalDo()
        {
            this._Builder.AfficherReport(this._ReportFinal);
        }

        protected override void InternalUnDo()
        {
            this._Builder.AfficherReport(this._ReportInitial);
            
            // The VueReportFinal and VueChamp states are not reapplied; any other saved state is
            // written back onto ReportVM after the report is displayed.
            if (!this._SavedEtatVisualisationBuilder.IsIn(EnumEtatVisualisationBuilder.VueReportFinal, EnumEtatVisualisationBuilder.VueChamp))
                this._Builder.ReportVM.EtatVisualisationBuilder = this._SavedEtatVisualisationBuilder;
        }

        protected override bool InternalIsUtile()
        {
            return true;
        }

        public override string GetLibelle()
        {
            return Traduction.rs_RecupererReportActif;
        }
    }
}
