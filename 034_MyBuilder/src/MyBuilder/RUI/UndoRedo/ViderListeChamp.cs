/*
 * Undoable action that empties a field list by composing one RemoveFieldUndoRedo sub-action per
 * field. Its own Do and Undo are empty. After each, it recalculates the uniqueness functions on
 * the report. The action counts as useful only when the list holds at least one field at the time
 * it is checked.
 */
using System;
using System.Linq;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;


namespace MyBuilder.RUI.UndoRedo
{
    /// <summary>
    /// Classe d'action de réinitialisation de listes de champs.
    /// </summary>
    public sealed class ViderListeChamp : UndoRedoBase
    {
        private readonly ReportVM _ReportVM;
        private readonly MyObservableChampReportCollection _ListChampReportEnCours;

        /// <summary>
        /// Contient les sous-actions nécessaires pour annuler les actions réalisées.
        /// </summary>
        public ViderListeChamp(ReportVM report, MyObservableChampReportCollection listEnCours, bool isNettoyerFiltres, bool isSupprimerTriIndicateur = true)
        {
            this._ReportVM = report;
            this._ListChampReportEnCours = listEnCours;
            
            // Sub-actions are added from the last field to the first: for fields A, B, C they are
            // created for C, then B, then A.
            foreach (var champReportVM in this._ListChampReportEnCours.Reverse())
            {
                // When isNettoyerFiltres is false, both filter builders are passed as null; the
                // callback given to each sub-action does nothing.
                this.AddSousAction(new RemoveFieldUndoRedo(report, _ListChampReportEnCours, champReportVM, 
                    isNettoyerFiltres ? report.FiltreWhereBuilder : null,
                    isNettoyerFiltres ? report.FiltreHavingBuilder : null,
                    false,
                    () => { }, 
                    isSupprimerTriIndicateur));
            }
        }

        // L'action RemoveChampReportAction.
        protected override void InternalDo()
        {
        }
        protected override void InternalPostDo()
        {
            base.InternalPostDo();

            this._ReportVM.AjouterEnleverFonctionUnicite();
        }

        // Idem RemoveChampReportAction.
        protected override void InternalUnDo()
        {
        }
        protected override void InternalPostUnDo()
        {
            base.InternalPostUnDo();

            this._ReportVM.AjouterEnleverFonctionUnicite();
        }

        public override string GetLibelle()
        {
            return MyTranslation.FW.Traduction.rs_Reinitialiser;
        }

        protected override bool InternalIsUtile()
        {
            return this._ListChampReportEnCours.Any();
        }
    }
}
