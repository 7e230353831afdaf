/*
 * Wraps a ProprieteListingCenter so that toggling its search-field display goes through an
 * undo/redo manager. Reads come straight from the bound object. Setting the public property builds
 * a ChangerPropriete action holding the current and new values and passes it to the manager's
 * AjouterEtDo.
 */
using DevExpress.Mvvm;
using MyCore.FW.Comparison;
using MyCore.FW.Constante;
using MyCore.FW.Helper;
using GalroVik.FW;
using MyKernel.RUI.Mac.Command;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.VueModele;
using MyTranslation.FW;
using VelmeRex.BI.Classe;

namespace MyPage.RUI.VueModele
{
    /// <summary>
    /// Vue modele d'une propriete d'objet d'interface
    /// </summary> 
    public sealed class ProprieteListingCenterVM : VueModeleBase<ProprieteListingCenter>
    {
        /// <summary>
        /// Supplied by the constructor and used by the setter of IsAfficherRechercheUndoRedo.
        /// </summary>
        private readonly UndoRedoManager _undoRedoManager;

        // On met les prop en readonly car elles seront utilisées souvent
        private static readonly string IsAfficherRechercheUndoRedoPropriete = ReflexionHelper<ProprieteListingCenterVM>.GetNomMembreAvecAjout(x => x.IsAfficherRechercheUndoRedo);

        /// <summary>
        /// Constructeur
        /// </summary>
        internal ProprieteListingCenterVM(ProprieteListingCenter objet, UndoRedoManager undoRedoManager)
            : base(objet)
        {
            _undoRedoManager = undoRedoManager;
        }

        /// <summary>
        /// Retourne ObjetBinded.IsAfficherRecherche
        /// </summary>
        private bool InternalIsAfficherRechercheUndoRedo()
        {
            return ObjetBinded.IsAfficherRecherche;
        }

        /// <summary>
        /// Configure ObjetBinded.IsAfficherRecherche
        /// </summary>
        private void InternalIsAfficherRechercheUndoRedo(bool value)
        {
           ObjetBinded.IsAfficherRecherche = value;
            // Raised here rather than in the public setter, so the view is also notified when the
            // action calls this method.
            OnPropertyChanged(IsAfficherRechercheUndoRedoPropriete);
        }

        /// <summary>
        /// Configure Undo/Redo
        /// </summary>
        public bool IsAfficherRechercheUndoRedo
        {
            get { return InternalIsAfficherRechercheUndoRedo(); }
            set
            {
                // The old value is read before anything changes, and the lambda targets the
                // private setter, so invoking the action never builds a second action.
                var action = new ChangerPropriete<ProprieteListingCenterVM, bool>(this, (x, val) => x.InternalIsAfficherRechercheUndoRedo(val), InternalIsAfficherRechercheUndoRedo(), value, Traduction.rs_AfficherChampRecherche, false);
                _undoRedoManager.AjouterEtDo(action);
            }
        }
    }
}
