/*
 * Dialog that lets the user reorder the aliases of a construction model's tables, either with Up
 * and Down commands on the selected item or by dragging items within the list box. The list is
 * built once from the tables whose rules are all respected, and every item shares one selector
 * that the commands read. Moves only change this list until OkCommand wraps the final order in an
 * undo/redo action, runs it through the model's undo manager and closes the window; AnnulerCommand
 * closes without touching the model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using GalroVik.RUI.Vue;
using GalroVik.RUI.Vue.Fenetres;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Classe;
using MyData.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour OrderedValuesFormVM.xaml
    /// </summary>
    internal sealed partial class OrderedValuesFormVM : FormVM, IConteneurDraggable<ValeurTexteVM>, IConteneurDroppable<ValeurTexteVM>
    {
        private readonly ConstructionModeleVM _ConstructionModeleVm;
        /// <summary>
        /// Single selector shared by all items and exposed to the drag manager; its SelectedItem
        /// drives the Up and Down commands.
        /// </summary>
        private readonly SelecteurUnique<ValeurTexteVM> _Selecteur;
        private readonly ICollectionView _CollectionViewListeOrdonne;
        private readonly ObservableCollection<ValeurTexteVM> _ListOrdonne;
        private ICommand _CommandUp;
        private ICommand _CommandDown;
        private ICommand _CommandOk;
        private ICommand _CommandCancel;
        /// <summary>
        /// Constructeur.
        /// </summary>
        public OrderedValuesFormVM(ConstructionModeleVM constructionModeleVm)
        {
            _ConstructionModeleVm = constructionModeleVm;
            _Selecteur = new SelecteurUnique<ValeurTexteVM>(String.Empty);
            // Tables with any unrespected rule are left out; the rest keep their current order and
            // become one item each.
            _ListOrdonne = new ObservableCollection<ValeurTexteVM>(_ConstructionModeleVm.Tables.Where(e => e.Regles.All(r => r.IsRespected)).Select(e => e.ObjetBinded).Select(ConvertirValeurTexte));
            _CollectionViewListeOrdonne = CollectionViewSource.GetDefaultView(ListOrdonne);
            // DataContext is set and the list built before InitializeComponent so bindings resolve
            // against them; itemsListBox exists only afterwards, hence the drag setup comes last.
            DataContext = this;
            InitializeComponent();

            FabriqueDragManager.Create(itemsListBox, this, EnumComposant.ListBox);
            // ReSharper disable once UnusedVariable
            DropItemsControlManager<ListBoxItem> dropItemControlManager = new DropItemsControlManager<ListBoxItem>(itemsListBox, this);
        }

        /// <summary>
        /// Retourne le nom du formulaire. (Utilisé pour la sauvegarde de la taille de la fenêtre)
        /// </summary>
        public override String NomUniquePourSizeForm
        {
            // Fixed key under which the window size is saved.
            get { return "EditionOrderItemViewModele"; }
        }

        /// <summary>
        /// Liste des valeurs de type texte utilisé en Binding pour la liste ordonnée.
        /// </summary>
        public ObservableCollection<ValeurTexteVM> ListOrdonne
        {
            get { return _ListOrdonne; }
        }

        private ValeurTexteVM ConvertirValeurTexte(Table table)
        {
            // Each item carries the table alias and the shared selector.
            return new ValeurTexteVM(table.Alias, _Selecteur);
        }

        private void OnPropertyChangedColById()
        {
            if (_CollectionViewListeOrdonne != null)
            {
                // Refreshes the default view after a move so the displayed list follows the
                // collection order.
                _CollectionViewListeOrdonne.Refresh();
            }
        }

        /// <summary>
        /// Commande
        /// </summary>
        public ICommand UpCommand
        {
            get { return _CommandUp ?? (_CommandUp = new DelegateCommand(ExecuterUpCommand, CanExecuterUpCommand)); }
        }
        private Boolean CanExecuterUpCommand()
        {
            // Enabled when the selected item has an index above 0, so the first item cannot move
            // up.
            return _Selecteur.SelectedItem != null && 0 < ListOrdonne.IndexOf(_Selecteur.SelectedItem);
        }
        private void ExecuterUpCommand()
        {
            int index = ListOrdonne.IndexOf(_Selecteur.SelectedItem);
            // Swaps the selected item with the one before it.
            ListOrdonne.Move(index, index - 1);
            OnPropertyChangedColById();
        }


        /// <summary>
        /// Commande
        /// </summary>
        public ICommand DownCommand
        {
            get { return _CommandDown ?? (_CommandDown = new DelegateCommand(ExecuterDownCommand, CanExecuterDownCommand)); }
        }
        private Boolean CanExecuterDownCommand()
        {
            // Compares the selected index with the last index Count - 1, so the last item cannot
            // move down.
            return _Selecteur.SelectedItem != null && (ListOrdonne.Count - 1) > ListOrdonne.IndexOf(_Selecteur.SelectedItem);
        }
        private void ExecuterDownCommand()
        {
            int index = ListOrdonne.IndexOf(_Selecteur.SelectedItem);
            ListOrdonne.Move(index, index + 1);
            OnPropertyChangedColById();
        }

        /// <summary>
        /// Commande Ok
        /// </summary>
        public ICommand OkCommand
        {
            get
            {
                return _CommandOk ??
                       (_CommandOk =
                        new DelegateCommand(ExecuterOkCommand));
            }
        }

        private void ExecuterOkCommand()
        {
            // The new order is the list of each item's Nom in current order, applied to the bound
            // ModeleConso.
            OrdreExecutionUndoRedo action = new OrdreExecutionUndoRedo((ModeleConso)_ConstructionModeleVm.ObjetBinded, ListOrdonne.Select(valeurTexte => valeurTexte.Nom).ToList());
            _ConstructionModeleVm.GetUndoRedo().AjouterEtDo(action);
            // Closes with a true result after the action has run.
            WindowManager.CloseWindow(this, true, true);
        }

        /// <summary>
        /// Commande Cancel
        /// </summary>
        public ICommand AnnulerCommand
        {
            get
            {
                return _CommandCancel ??
                       (_CommandCancel =
                        new DelegateCommand(ExecuterAnnulerCommand));
            }
        }

        private void ExecuterAnnulerCommand()
        {
            // Closes with a false result; no action is recorded, so the model keeps its order.
            WindowManager.CloseWindow(this, false, true);
        }

        #region Implementation de IConteneurDraggable<ValeurTexteVM>
        /// <summary>
        /// Indique si le drag est possible ou pas.
        /// </summary>
        public Boolean IsAllowDrag(Object objet)
        {
            // Only a non-null ValeurTexteVM may be dragged.
            return (objet is ValeurTexteVM valeurTexteVM && IsAllowDragInternal(valeurTexteVM));
        }

        ISelecteur<ValeurTexteVM> IConteneurDraggable<ValeurTexteVM>.Selecteur
        {
            // Gives the drag manager the same selector the commands use.
            get { return _Selecteur; }
        }

        private static Boolean IsAllowDragInternal(ValeurTexteVM dv)
        {
            return dv != null;
        }

        /// <summary>
        /// Finalise le drag.
        /// </summary>
        public void FinaliserDrag()
        {
        }
        #endregion

        #region Implementation de IConteneurDroppable<ValeurTexteVM>
        /// <summary>
        /// Indique si le drop est possible ou pas.
        /// </summary>
        public DragDropEffects IsAllowDrop(Object element)
        {
            // Any ValeurTexteVM is accepted as a move; anything else is refused.
            return element is ValeurTexteVM dv ? IsAllowDrop(dv) : DragDropEffects.None;
        }

        /// <summary>
        /// Indique si le drop est possible ou pas.
        /// </summary>
        public DragDropEffects IsAllowDrop(ValeurTexteVM valeurTexteVM)
        {
            return DragDropEffects.Move;
        }

        /// <summary>
        /// Dépose l'élément à l'index indiqué.
        /// </summary>
        public void Dropper(Object element, Int32 indexOfItemToDrop, IConteneurDraggable conteneurSource)
        {
            if (element is ValeurTexteVM group)
            {
                Dropper(group, indexOfItemToDrop, conteneurSource);
            }
        }

        /// <summary>
        /// Indique si l'élément reçoit un groupe.
        /// </summary>
        public bool IsReceveurGroupe(object element)
        {
            // No item accepts a group drop.
            return false;
        }

        /// <summary>
        /// Déplace la valeur à l'index indiqué.
        /// </summary>
        public void Dropper(ValeurTexteVM valeurTexteVM, Int32 indexOfItemToDrop, IConteneurDraggable conteneurSource)
        {
            // The target index counts positions before removal; moving an item down shifts later
            // items left by one, hence the decrement. Example with 5 items: the item at 1 dropped
            // at 5, the end, moves to 4; dropped at 1, nothing happens.
            int indexCourant = ListOrdonne.IndexOf(valeurTexteVM);
            if (indexCourant < indexOfItemToDrop)
            {
                indexOfItemToDrop--;
            }
            else if (indexCourant == indexOfItemToDrop)
            {
                return;
            }

            ListOrdonne.Move(indexCourant, indexOfItemToDrop);
            OnPropertyChangedColById();
        }
        #endregion
    }
}
