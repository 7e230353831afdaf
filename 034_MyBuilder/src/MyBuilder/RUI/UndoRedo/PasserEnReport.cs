using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;
using MyKernel.BI.BI.Helper;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

namespace MyBuilder.RUI.UndoRedo
{
    /// <summary>
    /// Classe d'action de passage en report simple d'un multireport.
    /// </summary>
    public class PasserEnReport : UndoRedoBase
    {
        /// <summary>
        /// sous-report
        /// </summary>
        protected readonly ReportExecutableBase _SelectedReport;

        /// <summary>
        /// multi-report
        /// </summary>
        private readonly ReportExecutableBase _MultiReport;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="multiReport"></param>
        /// <param name="selectedReport"></param>
        /// <param name="builderBaseDc"></param>
        public PasserEnReport(ReportExecutableBase multiReport, ReportExecutableBase selectedReport, BuilderBaseDC builderBaseDc) : base()
        {
            // The multi-report is cloned here, so later edits to the live one do not change what
            // undo brings back.
            this._MultiReport = Cloneur.Cloner(multiReport);
            this._BuilderBaseDc = builderBaseDc;
            
            this._SelectedReport = selectedReport;
            // The selected report is changed in the constructor, not in InternalDo: it becomes a
            // plain report with no name, and undo does not reset these flags.
            this._SelectedReport.IsSousReport = false;
            this._SelectedReport.IsConsolidation = false;
            this._SelectedReport.Nom = null;
        }

        protected readonly BuilderBaseDC _BuilderBaseDc;
        
        protected override void InternalDo()
        {
            // Afficher le report actif
            this._BuilderBaseDc.AfficherReport(this._SelectedReport);
        }

        /// <summary>
        /// Undo shows the clone taken at construction, so it always brings back the multi-report as
        /// it was when the action was created.
        /// </summary>
        protected override void InternalUnDo()
        {
            // Afficher le multireport
            this._BuilderBaseDc.AfficherReport(this._MultiReport);
        }

        /// <summary>
        /// seulement les changements visibles
        /// </summary>
        protected override bool InternalIsUtile()
        {
            return true;
        }

        /// <summary>
        /// libelle de l'action
        /// </summary>
        /// <returns></returns>
        public override string GetLibelle()
        {
            return Traduction.rs_PassageReportNonCroised;
        }
    }
}
