/*
 * Undoable action that selects a published model in the report view model and remembers the
 * previous model so Undo can select it again. Do selects the new model and closes the model combo
 * box when a model ended up selected. For KPI sub-reports it also calls the model validity check.
 * After both Do and Undo, the WHERE and HAVING filter compatibility rules are checked before the
 * base post step runs.
 */
using MyBuilder.RUI.Interface;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

using MyKernel.RUI.VueModele;


namespace MyBuilder.RUI.UndoRedo
{
    /// <summary>
    /// Classe d'action de sélection d'un nouveau modèle dans le report.
    /// </summary>
    /// <remarks>
    /// Seul le modèle est désélectionné lors de la selection d'un nouveau modèle, le complement de modèle est désélectionné lors de la sélection du nouveau complément de modèle
    /// </remarks>
    public class SelectionnerModele : UndoRedoBase
    {
        // Modèle à Selectionné
        private readonly ModelePubliedVM _ModelePubliedASelectionner;

        // Report
        private readonly ReportVM _ReportVM;

        // Selection Sauvegardée
        private readonly ModelePubliedVM? _SelectedModelePublied;

        public SelectionnerModele(ModelePubliedVM modelePublied, ReportVM report)
        {
            this._ModelePubliedASelectionner = modelePublied;
            this._ReportVM = report;
            // Saved at construction, so Undo returns to the model that was selected when the
            // action was built, which may be null.
            this._SelectedModelePublied = _ReportVM.SelectedModelePubliedVM;
        }

        protected override void InternalDo()
        {
            this._ReportVM.SelectModelePublied(this._ModelePubliedASelectionner);

            // The combo box stays open if SelectModelePublied did not leave a model selected.
            if (this._ReportVM.SelectedModelePubliedVM != null)
            {
                this._ReportVM.IsComboModelesOpen = false;
            }

            if (this._ReportVM.IsSousReportKPI)
            {
                this._ReportVM.IsSelectionModeleValide(this._ModelePubliedASelectionner);
            }
        }

        protected override void InternalUnDo()
        {
            // Only the model is restored; the complement selection is not touched here.
            this._ReportVM.SelectModelePublied(this._SelectedModelePublied);
        }

        protected override void InternalPostDo()
        {
            this._ReportVM.FiltreWhereBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();
            this._ReportVM.FiltreHavingBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();
            
            base.InternalPostDo();
        }
        
        protected override void InternalPostUnDo()
        {
            this._ReportVM.FiltreWhereBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();
            this._ReportVM.FiltreHavingBuilder.FiltreGroupe.RegleCompatiblitesFiltres.Verifier();
            
            base.InternalPostUnDo();
        }

        protected override bool InternalIsUtile()
        {
            return true;
        }

        public override string GetLibelle()
        {
            return string.Format(Traduction.rs_SelectionDuModele, this._ModelePubliedASelectionner.Nom);
        }
    }
}
