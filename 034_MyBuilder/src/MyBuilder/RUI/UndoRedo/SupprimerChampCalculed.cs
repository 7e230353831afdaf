/*
 * Undoable action that removes a calculated field's view model from a model complement on Do and
 * adds the same instance back on Undo. The field's name is used in the action label.
 */
using System;
using MyBuilder.RUI.VueModele;
using MyKernel.RUI.UndoRedo;
using MyTranslation.FW;


namespace MyBuilder.RUI.UndoRedo;

    /// <summary>
    /// Action Delete d'un Champ Calculé du Report.
    /// </summary>
    public sealed class SupprimerChampCalculed : UndoRedoBase
    {
        private readonly ChampCalculedVM _ChampCalculedVM;
        private readonly ComplementModeleVM _ComplementModele;
        
        /// <summary>
        /// constructeur de l'action
        /// </summary>
        public SupprimerChampCalculed(ChampCalculedVM champCalculedVM, ComplementModeleVM complementModele)
        {
            this._ChampCalculedVM = champCalculedVM;
            this._ComplementModele = complementModele;
        }

        protected override void InternalDo()
        {
            // Removing and re-adding take the view model itself, while the creation actions pass a
            // ChampCalculed object to the complement.
            this._ComplementModele.RetirerChampCalculeVm(this._ChampCalculedVM);
        }
        protected override void InternalUnDo()
        {
            this._ComplementModele.AjouterChampCalculeVm(this._ChampCalculedVM);
        }
        
        protected override bool InternalIsUtile()
        {
            return true;
        }

        public override string GetLibelle()
        {
            return String.Format(Traduction.rs_SupprimerChamp, this._ChampCalculedVM.Nom);
        }
    }
