/*
 * A window for picking project tables and building personal tables, driven by a
 * ProjetTablesViewModel. The view model passed in becomes the DataContext on first activation if
 * none is set. The first DataContext change creates three drag managers, and later changes point
 * them at the new view model. Filter and name box handlers clear selections, the Down key moves
 * focus into the table list, and Enter runs the action button's command. The caret of the
 * new-table name box is kept in step with the view model. Closing detaches the handler and
 * reactivates the owner.
 */
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Fenetres;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Vue.DragAndDropManager;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour SelectionTables.xaml
    /// </summary>
    internal sealed partial class TablePersoWindow : MyWindow
    {
        /// <summary>
        /// Kept so closing this window can reactivate its owner.
        /// </summary>
        private readonly Window     mOwner;
        /// <summary>
        /// Held until OnActivated, because the DataContext is assigned there and not in the
        /// constructor.
        /// </summary>
        private readonly ProjetTablesViewModel _selectionTablesVM;
        /// <summary>
        /// The three drag managers are null until the first DataContextChanged and are created
        /// together, so a null check on this one covers all three.
        /// </summary>
        private DragManager<NomTablesAvecInfosVM> mCurrentDragSourceTablesList;
        private DragManager<IItemProjetVM<ItemProjetBase>> mCurrentDragSourceProjetTree;
        private DragManager<NomTablesAvecInfosVM> mCurrentDragSourceTablesTreePersonnel;
        internal TablePersoWindow(Window owner, ProjetTablesViewModel selectionTablesVM)
        {
            mOwner              = owner;
            _selectionTablesVM  = selectionTablesVM;
            InitializeComponent();
            this.DataContextChanged += SelectionTables_DataContextChanged;
        }
        #region Override methods
        /// <summary>
        /// The full type name serves as the unique name, so every instance of this window shares
        /// it.
        /// </summary>
        public override String NomUniquePourSizeForm => GetType().FullName;
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // The view model is assigned only when the DataContext is null, so a DataContext
            // already set elsewhere is kept.
            if (this.DataContext == null)
            {
                this.DataContext = _selectionTablesVM;
            }
        }
        protected override void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(sender, e);
            this.DataContextChanged -= SelectionTables_DataContextChanged;
            // The owner is activated only if it is not already active.
            if (!mOwner.IsActive)
            {
                mOwner.Activate();
            }
        }
        #endregion Override methods
        #region Methodes privés

        private ProjetTablesViewModel GetSelectionTablesVM()
        {
            return this.DataContext as ProjetTablesViewModel;
        }
        private void SelectionTables_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (mCurrentDragSourceTablesList == null)
            {
                // The two list boxes use the view model itself as their draggable source.
                mCurrentDragSourceTablesList = FabriqueDragManager.Create<NomTablesAvecInfosVM>(this.ListBoxSourceProjetTabs, this.GetSelectionTablesVM(), EnumComposant.ListBox);
                // The project tree uses the view model's draggable item container instead of the
                // view model.
                mCurrentDragSourceProjetTree = FabriqueDragManager.Create<IItemProjetVM<ItemProjetBase>>(this.projectTree.fnt, this.GetSelectionTablesVM().GetConteneurItemProjetDraggable(), EnumComposant.MultipleSelectionTreeView);
                mCurrentDragSourceTablesTreePersonnel = FabriqueDragManager.Create<NomTablesAvecInfosVM>(this.ListBoxTablesPerso, this.GetSelectionTablesVM(), EnumComposant.ListBox);
            }
            else
            {
                // Later changes keep the existing managers and only swap their Draggable targets
                // to the new view model.
                mCurrentDragSourceTablesList.Draggable = this.GetSelectionTablesVM();
                mCurrentDragSourceProjetTree.Draggable = this.GetSelectionTablesVM().GetConteneurItemProjetDraggable();
                mCurrentDragSourceTablesTreePersonnel.Draggable = this.GetSelectionTablesVM();
            }
        }

        private void TxtBoxFiligraneNewTablePersoName_OnGotFocus(object sender, RoutedEventArgs e)
        {
            RaffraichirListe();
        }
        private void TxtBoxFiligraneNewTablePersoName_OnSelectionChanged(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox mTextBoxNomTablePerso)
            {
                // Each selection change copies the caret index and selection length to the view
                // model, so it knows where the user is typing.
                GetSelectionTablesVM().NewTablePersoCaretIndex      = mTextBoxNomTablePerso.CaretIndex;
                GetSelectionTablesVM().NewTablePersoSelectionLength = mTextBoxNomTablePerso.SelectionLength;
            }
        }
        /// <summary>
        /// Evenement lors de la saisie du nom d'une nouvelle table personnalisée
        /// </summary>
        private void TxtBoxFiligraneNewTablePersoName_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            // While the view model reports a name calculation in progress, the caret is moved back
            // to the index it stored, so a text change made during that work leaves the caret
            // where the view model expects.
            if (sender is TextBox mTextBoxNomTablePerso && GetSelectionTablesVM().IsCalculNewTablePersoEnCours)
            {
                mTextBoxNomTablePerso.CaretIndex = GetSelectionTablesVM().NewTablePersoCaretIndex;
            }
        }
        #endregion Methodes privés
        #region Methodes evenement
        private void TxtBoxFiligrane_OnTextChanged(object sender, TextChangedEventArgs e)
        {
            RaffraichirListe();
            // After the selections are cleared, the list scrolls back to its first item, but only
            // when the list has items.
            if (ListBoxSourceProjetTabs.Items.Count > 0)
            {
                ListBoxSourceProjetTabs.ScrollIntoView(ListBoxSourceProjetTabs.Items[0]);
            }
        }
        private void TxtBoxFiligrane_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only the Down key is handled here; all other keys reach the text box as usual.
            if (e.Key == Key.Down)
            {
                this.RaffraichirListe();

                //Si il y des element, on se place sur le premier et on simule un click
                if (ListBoxSourceProjetTabs.Items.Count > 0)
                {
                    // ContainerFromItem returns null when no container has been generated for the
                    // item, and then nothing is selected or focused.
                    var containerItem = ListBoxSourceProjetTabs.ItemContainerGenerator.ContainerFromItem(ListBoxSourceProjetTabs.Items[0]) as MultipleSelectionListBoxItem;
                    if (containerItem != null)
                    {
                        containerItem.IsSelected = true;
                        FocusHelper.MyFocus(containerItem);
                    }
                }
                // The key is marked handled even when the list is empty.
                e.Handled = true;
            }
        }
        private void ListBoxSource_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click runs AjouterCommand with a null parameter.
            GetSelectionTablesVM().AjouterCommand.Execute(null);
        }
        private void ListBox_OnCleanUpVirtualizedItem(object sender, CleanUpVirtualizedItemEventArgs e)
        {
            // Cancelling cleanup keeps the containers of items scrolled out of view instead of
            // letting virtualization clean them up.
            e.Cancel = true;
        }
        private void TxtBoxFiligraneNewTablePersoName_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter runs the command only when CanExecute accepts the same parameter; the key is
            // not marked handled.
            if (e.Key == Key.Enter && actionButton.Command.CanExecute(actionButton.CommandParameter))
            {
                actionButton.Command.Execute(actionButton.CommandParameter);
            }
        }
        private void TxtBoxFiligrane_OnGotFocus(object sender, RoutedEventArgs e)
        {
            RaffraichirListe();
        }
        #endregion Methodes evenement

        #region Methodes privées pour le filtre
        /// <summary>
        /// Clears the selection in both list boxes, then in the view model.
        /// </summary>
        private void RaffraichirListe()
        {
            ListBoxSourceProjetTabs.UnselectAll(null);
            ListBoxTablesPerso.UnselectAll(null);
            GetSelectionTablesVM().NettoyeSelection();
        }

        #endregion Methodes privées pour le filtre
    }
}
