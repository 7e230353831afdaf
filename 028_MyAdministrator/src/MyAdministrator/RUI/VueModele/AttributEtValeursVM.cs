/*
 * Turns one attribute key and its values into view models for display, keeping the owning
 * ProprieteAttributsVM and the undo/redo manager. Removing a value does not edit Valeurs directly.
 * Instead it builds a RemoveValeurAttributUndo holding the key's remaining values and runs it
 * through the undo manager, so the removal can be undone.
 */
using MyAdministrator.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.UndoRedo;
using MyKernel.RUI.Vue.Fenetres;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace MyAdministrator.RUI.VueModele
{
	public sealed class AttributEtValeursVM : GalroVik.RUI.VueModele.VueModeleBase
	{
		private readonly Attribut _cle;
		private readonly ObservableCollection<ValeurAttributVM> _valeurs;
        private readonly ProprieteAttributsVM _proprieteAttributs;
        private readonly bool _isModifiable;
		private readonly UndoRedoManager _undoRedoManager;

        internal AttributEtValeursVM(Attribut cle, IEnumerable<ValeurAttribut> valeurs, bool isModifiable, ProprieteAttributsVM proprieteAttributsVM, UndoRedoManager undoRedoManager)
		{
            _cle = cle;
			_isModifiable= isModifiable;
            // Each value view model gets this parent and the object bound to the owning properties
            // view model.
            _valeurs = new ObservableCollection<ValeurAttributVM>(valeurs.Select(e => new ValeurAttributVM(e, this, proprieteAttributsVM.ObjetBinded)));
			_proprieteAttributs = proprieteAttributsVM;
			_undoRedoManager= undoRedoManager;
		}

		public Attribut Cle => _cle;

		public ObservableCollection<ValeurAttributVM> Valeurs => _valeurs;

		public ProprieteAttributsVM ProprieteAttributs => _proprieteAttributs;

		public bool IsModifiable => _isModifiable;

		#region SupprimerValeurAttributCommand

		private System.Windows.Input.ICommand _supprimerValeurAttributCommand;
		public System.Windows.Input.ICommand SupprimerValeurAttributCommand
		{
			get
			{
				return _supprimerValeurAttributCommand ?? (_supprimerValeurAttributCommand = new GalroVik.RUI.VueModele.DelegateCommand<ValeurAttributVM>(SupprimerValeurAttributExecute, SupprimerValeurAttributCanExecute, false));
			}
		}

		private void SupprimerValeurAttributExecute(ValeurAttributVM e)
		{
            // The new list keeps every value of the key that is not equal to e.Valeur, so every
            // duplicate equal to it is dropped together.
            RemoveValeurAttributUndo undo = new RemoveValeurAttributUndo(ProprieteAttributs, this, ProprieteAttributs.ObjetBinded.Attributs[Cle].Where(valeur => !valeur.Equals(e.Valeur)));

            _undoRedoManager.AjouterEtDo(undo);
        }

        /// <summary>
        /// Enabled only for a non-null item whose value string is not empty, and only when this key
        /// is modifiable.
        /// </summary>
        private bool SupprimerValeurAttributCanExecute(ValeurAttributVM e)
        {
            if (e != null)
            {
                if (!string.IsNullOrEmpty(e.Valeur.Valeur))
                {
                    return IsModifiable;
                }
            }

            return false;
        }

        #endregion SupprimerValeurAttributCommand

    }
}
