/*
 * Undoable action that selects a published folder in the report view model. The constructor
 * records the folder's name for the label and saves the current folder, model and model complement
 * selections. Do clears both field selectors and the complement, selects the new folder and opens
 * the model combo box. Undo reselects the saved folder and, only if a folder is then selected,
 * restores the saved model and complement. After both Do and Undo the WHERE and HAVING filter
 * compatibility rules are checked again.
 */
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;

namespace MyBuilder.RUI.UndoRedo
{
    /// <summary>
    /// Classe d'action de sélection d'un nouveau dossier dans le report.
    /// </summary>
    /// <remarks>
    /// La désélection du modéle se fais dans le ReportVM.
    /// </remarks>
    public class SelectionnerDossier : UndoRedoBase
    {
        // Report
        private readonly ReportVM _ReportVM;

        // Dossier
        private readonly DossierPubliedVM _DossierASelectionner;
        protected readonly string _NomDossier;
        
        // Sauvegarde Selection
        private readonly DossierPubliedVM _SelectedDossier;
        private readonly ModelePubliedVM _SelectedModele;
        private readonly ComplementModeleVM _SelectedComplementModele;

        public SelectionnerDossier(ReportVM reportVM, DossierPubliedVM? dossierASelectionner)
        {
            _ReportVM = reportVM;

            _DossierASelectionner = dossierASelectionner;
            // A null folder gives a null name, which string.Format renders as empty text in the
            // label.
            _NomDossier = dossierASelectionner?.Nom;
            _SelectedDossier = _ReportVM.SelectedDossierPublied;
            _SelectedModele = _ReportVM.SelectedModelePubliedVM;
            _SelectedComplementModele = _ReportVM.SelectedComplementModeleVM;
        }

        protected override void InternalDo()
        {
            _ReportVM.SelecteurChampDestination.Deselectionner(true);
            _ReportVM.SelecteurChampReport.Deselectionner(true);
            // The complement is cleared before the folder changes; Undo puts the saved one back.
            _ReportVM.SelectedComplementModeleVM = null;

            _ReportVM.SelectDossierPublied(_DossierASelectionner);

            _ReportVM.IsComboModelesOpen = true;
        }

        protected override void InternalUnDo()
        {
            _ReportVM.SelectDossierPublied(_SelectedDossier);

            // If restoring the saved folder leaves nothing selected, the model and complement are
            // not restored.
            if (_ReportVM.SelectedDossierPublied != null)
            {
                if (_SelectedModele != null)
                {
                    _ReportVM.SelectModelePublied(_SelectedModele);
                }

                if (_SelectedComplementModele != null)
                {
                    _ReportVM.SelectedComplementModeleVM = _SelectedComplementModele;
                }
            }
        }

        protected override void InternalPostDo()
        {
            // Filters are rechecked before the base post step runs.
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
            return string.Format(Traduction.rs_SelectionDuDossier, _NomDossier);
        }
    }
}
