using MyCore.FW.Helper;
using GalroVik.FW.Helper;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace MyKernel.RUI.UndoRedo
{
    /// <summary>
    /// Class préconstruite permettant de Défaire et rétablir des actions.
    /// </summary>
    /// <remarks>Il faut binder la liste des actions annuler sur un historique avec un bouton).</remarks>
    public class UndoRedoManager : VueModeleBase
    {
        private readonly IStatusBar _statusBar;
        private Boolean _isVisible;
        private static readonly String IsVisiblePropertyName;
        private readonly ObservableCollection<UndoRedoVM> _annulerList = new ObservableCollection<UndoRedoVM>();
        private readonly ObservableCollection<UndoRedoVM> _retablirList = new ObservableCollection<UndoRedoVM>();
        private ICommand _annulerSelectedCommand;
        private ICommand _retablirSelectedCommand;
        private ICommand _retablirCommand;
        private ICommand _annulerCommand;
        private static readonly String HasActionsAnnulerPropertyName;
        private static readonly String HasActionsRetablirPropertyName;

        public UndoRedoManager(IStatusBar status)
        {
            _statusBar = status;
            _isVisible = true;
        }

        static UndoRedoManager()
        {
            IsVisiblePropertyName = ReflexionHelper<UndoRedoManager>.GetNomMembreAvecAjout(m => m.IsVisible);
            HasActionsAnnulerPropertyName = ReflexionHelper<UndoRedoManager>.GetNomMembreAvecAjout(m => m.HasActionsAnnuler);
            HasActionsRetablirPropertyName = ReflexionHelper<UndoRedoManager>.GetNomMembreAvecAjout(m => m.HasActionsRetablir);
        }

        /// <summary>
        /// Si visible est à faux, les action ne seront pas enregistré et le manager ne fonctionnera pas.
        /// </summary>
        public Boolean IsVisible
        {
            get => _isVisible;
            set
            {
                _isVisible = value;
                this.OnPropertyChanged(IsVisiblePropertyName);
                this.OnPropertyChanged(HasActionsAnnulerPropertyName);
                this.OnPropertyChanged(HasActionsRetablirPropertyName);
            }
        }

        /// <summary>
        /// Liste des actions annulable. Le plus ancien est le dernier de la liste.
        /// </summary>
        public ObservableCollection<UndoRedoVM> AnnulerList => _annulerList;

        /// <summary>Action permettant de rétabli.</summary>
        public ObservableCollection<UndoRedoVM> RetablirList => _retablirList;

        /// <summary>
        /// Méthode permettant de faire une action puis d'ajouter cette action dans la liste des actions annulables.
        /// </summary>
        /// <param name="action">Action à ajouter.</param>
        public virtual void AjouterEtDo(UndoRedoBase action)
        {
            // Actions that are not useful are neither run nor recorded.
            if (!action.IsUtile())
            {
                // Pas possible d'annuler cette action
                return;
            }

            if (AnnulerList.Any())
            {
                UndoRedoVM precedente = AnnulerList.First();
                // Only the most recent entry can absorb the new action. The action is still run,
                // but it is not added to the list, even if it aborts.
                if (precedente.Valeur.IsFusionnable(action))
                {
                    // L'action peut être fusionné avec la précédente pour éviter d'accumuller les actions.
                    precedente.Valeur.Fusionner(action);

                    InterneDo(action);

                    // The merged entry's label is refreshed because it now covers both actions.
                    precedente.UpdateLibelle();

                    // Le fusionner suffit
                    return;
                }
            }

            InterneDo(action);
            // An aborted action has already rolled itself back, so it is not recorded.
            if (action.IsAborted)
            {
                return;
            }
            Ajouter(action);
        }

        /// <summary>
        /// Ajoute l'action et gère la liste de action annulable.
        /// </summary>
        /// <param name="action">Action à ajouter.</param>
        protected virtual void Ajouter(UndoRedoBase action)
        {
            // The oldest entry is dropped once more than 30 are held, so the list peaks at 31
            // entries after the insert below.
            if (AnnulerList.Count > 30)
            {
                AnnulerList.Remove(AnnulerList.Last());
                GarbageCollectorHelper.CollecterAsync();
            }

            AnnulerList.Insert(0, new UndoRedoVM(action));

            // A new action makes the redo history invalid.
            if (RetablirList.Any())
            {
                RetablirList.Clear();
            }
            this.OnPropertyChanged(HasActionsAnnulerPropertyName);
            this.OnPropertyChanged(HasActionsRetablirPropertyName);
        }

        private void Undo(UndoRedoVM current)
        {
            InterneUnDo(current.Valeur);
            // The entry leaves the undo list even if undo aborts, so a failed action cannot be
            // retried and is lost from both lists.
            AnnulerList.Remove(current);
            if (current.Valeur.IsAborted)
            {
                return;
            }

            RetablirList.Insert(0, current);
            this.OnPropertyChanged(HasActionsAnnulerPropertyName);
            this.OnPropertyChanged(HasActionsRetablirPropertyName);
        }

        private void Redo(UndoRedoVM current)
        {
            InterneDo(current.Valeur);
            // As with Undo, a redo that aborts drops the entry from both lists.
            RetablirList.Remove(current);
            if (current.Valeur.IsAborted)
            {
                return;
            }

            AnnulerList.Insert(0, current);
            this.OnPropertyChanged(HasActionsAnnulerPropertyName);
            this.OnPropertyChanged(HasActionsRetablirPropertyName);
        }

        /// <summary>
        /// Méthode appelé lorsque l'on ajoute une action perméttant de faire un traitement en dehors du UndoRedo.
        /// </summary>
        /// <param name="undoredo"></param>
        protected virtual void InterneDo(UndoRedoBase undoredo)
        {
            Do(undoredo);
        }

        /// <summary>
        /// Méthode appelé lorsque l'on annule une action perméttant de faire un traitement en dehors du UndoRedo.
        /// </summary>
        protected virtual void InterneUnDo(UndoRedoBase undoredo)
        {
            UnDo(undoredo);
        }

        public static void Do(UndoRedoBase undoredo)
        {
            undoredo.Do();
        }

        public static void UnDo(UndoRedoBase undoredo)
        {
            undoredo.UnDo();
        }

        /// <summary>
        /// Permet de vider la liste des actions pouvant être annulé ou rétabli.
        /// </summary>
        public void ViderUndoRedo()
        {
            AnnulerList.Clear();
            this.OnPropertyChanged(HasActionsAnnulerPropertyName);
            RetablirList.Clear();
            this.OnPropertyChanged(HasActionsRetablirPropertyName);
        }

        /// <summary>
        /// Commande permettant d'annuler toutes les actions précédentes.
        /// </summary>
        public ICommand AnnulerSelectedCommand => _annulerSelectedCommand ?? (_annulerSelectedCommand = new DelegateCommand<UndoRedoVM>(AnnulerSelected, CanAnnulerSelected, false));

        private Boolean CanAnnulerSelected(UndoRedoVM e)
        {
            return CanAnnuler();
        }

        private void AnnulerSelected(UndoRedoVM e)
        {
            // Undoes from the newest entry down to and including the chosen one. The loop assumes
            // e is in the list and stops if undo is disabled.
            while (AnnulerList[0].Valeur != e.Valeur)
            {
                Annuler();
            }
            Annuler();
        }

        /// <summary>
        /// Commande permettant de rétabli toutes les actions.
        /// </summary>
        public ICommand RetablirSelectedCommand => _retablirSelectedCommand ?? (_retablirSelectedCommand = new DelegateCommand<UndoRedoVM>(RetablirSelected, CanRetablirSelected, false));

        private Boolean CanRetablirSelected(UndoRedoVM e)
        {
            return CanRetablir();
        }

        private void RetablirSelected(UndoRedoVM e)
        {
            // Redoes from the front of the redo list down to and including the chosen one.
            while (RetablirList[0].Valeur != e.Valeur)
            {
                Retablir();
            }
            Retablir();
        }

        /// <summary>
        /// Commande permettant de rétabli la dernière action annulée.
        /// </summary>
        public ICommand RetablirCommand => _retablirCommand ?? (_retablirCommand = new DelegateCommand(ExecuteRetablir, CanRetablir));

        private void ExecuteRetablir()
        {
            Retablir();
        }

        private void Retablir()
        {
            if (CanRetablir())
            {
                if (_statusBar != null)
                {
                    // The label is read before Redo, since Redo moves the entry out of
                    // RetablirList.
                    _statusBar.StatusMessage = RetablirList[0].Valeur.GetLibelleAvecPrefixe();
                }
                Redo(RetablirList[0]);
            }
        }

        private Boolean CanRetablir()
        {
            // With IsVisible false, undo and redo are blocked even if the lists hold entries.
            return IsVisible && RetablirList.Any();
        }

        /// <summary>
        /// Commande permettant d'annuler la dernière action.
        /// </summary>
        public ICommand AnnulerCommand => _annulerCommand ?? (_annulerCommand = new DelegateCommand(ExecuteAnnuler, CanAnnuler));

        private void ExecuteAnnuler()
        {
            Annuler();
        }

        private void Annuler()
        {
            if (CanAnnuler())
            {
                if (_statusBar != null)
                {
                    _statusBar.StatusMessage = AnnulerList[0].Valeur.GetLibelleAvecPrefixe();
                }
                Undo(AnnulerList[0]);
            }
        }

        private Boolean CanAnnuler()
        {
            return IsVisible && AnnulerList.Any();
        }

        /// <summary>
        /// Indique s'il y a des actions pouvant être annulé.
        /// </summary>
        public Boolean HasActionsAnnuler => IsVisible && AnnulerList.Any();

        /// <summary>
        /// Indique s'il y a des actions pouvant être rétablit.
        /// </summary>
        public Boolean HasActionsRetablir => IsVisible && RetablirList.Any();
    }
}
