using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.RUI;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Vue.Helpers;
using MyKernel.BI.BI.Classe;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ProjectTreesView.xaml
    /// </summary>
    internal sealed partial class ProjectTreesView : UserControl
    {
        private DragManager<IItemProjetVM<ItemProjetBase>> _dragManager;
        private DropManagerPreview<ListViewItem> _dropManager;
        private DragManager<IItemProjetVM<ItemProjetBase>> _dragManager2;
        private DropManagerPreview<ListViewItem> _dropManager2;

        public ProjectTreesView()
        {
            InitializeComponent();
        }

        private IProjectItemPicker? MonVueModele => (IProjectItemPicker?)this.FirstTree.DataContext;




        private void Arbre_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Trouver le TreeViewItem cliqué
            var originalSource = e.OriginalSource as DependencyObject;
            var treeViewItem = ControlHelper.FindAncestor<MultipleSelectionTreeViewItem>(originalSource);

            // A click that lands outside any tree item clears the selection in both trees and in
            // the view model.
            if (treeViewItem == null)
            {
                // Le clic n'était pas sur un élément, on peut effacer la sélection
                if (this.MonVueModele != null && this.MonVueModele.SelecteurItemProjet != null)
                {
                    if (this.MonVueModele.SelecteurItemProjet.SelectedItems.Any()) // si il y a des éléments selectionnés
                        EffaceSelection();
                }

            }
        }

        /// <summary>
        /// The visual trees are cleared first and the view model after. NettoyeSelection is skipped
        /// when there is no DataContext.
        /// </summary>
        private void EffaceSelection()
        {
            this.FirstTree.UnselectAll(null);
            this.SecondTree.UnselectAll(null);
            this.MonVueModele?.NettoyeSelection();
        }


        /// <summary>
        /// Both filter boxes share this handler, so pressing Down in either one clears the
        /// selection and then selects the first item of both trees, not only the tree under that
        /// box.
        /// </summary>
        private void Filtre_PreviewKeyDown(object? sender, KeyEventArgs e)
        {
            // Vérifiez si la flèche bas a été pressée
            if (e.Key == Key.Down)
            {
                EffaceSelection();

                MultipleSelectionTreeView[] arbres = new MultipleSelectionTreeView[] { this.FirstTree, this.SecondTree };
                foreach (var item in arbres)
                {
                    // Sélectionner le premier élément du TreeView s'il existe
                    if (item.Items.Count > 0)
                    {
                        // Obtenir le premier élément
                        var firstItem = item.ItemContainerGenerator.ContainerFromItem(item.Items[0]) as MultipleSelectionTreeViewItem;

                        // Vérifiez si l'élément est trouvé
                        if (firstItem is not null)
                        {
                            // Appliquer la sélection
                            firstItem.IsSelected = true;

                            // Donner le focus à l'élément
                            GalroVik.RUI.Helper.FocusHelper.MyFocus(firstItem);
                        }
                    }
                }
                // The key is marked handled so that Down does not also move the caret or focus the
                // next control.
                e.Handled = true;
            }
        }

        private void FancyTreeView_DataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            // Both trees take their project from FirstTree's DataContext, cast to
            // ListeSourceProjet. monProjet is null when there is no DataContext, and it is still
            // passed to the managers.
            var monProjet = ((ListeSourceProjet?)this.MonVueModele)?.ProjetDataDC;

            // Initialise le drag manager le premier coup, puis le passe à jour ensuite
            if (_dragManager is null)
            {
                _dragManager = FabriqueDragManager.Create<IItemProjetVM<ItemProjetBase>>(this.FirstTree, monProjet, EnumComposant.TreeView);          // draggable
                _dropManager = new DropManagerPreview<ListViewItem>(this.FirstTree, monProjet);               // droppable
            }
            else
            {
                _dragManager.Draggable = monProjet;
                _dropManager.SetDroppable(monProjet);
            }


        }


        private void FancyTreeView2_DataContextChanged(object? sender, DependencyPropertyChangedEventArgs e)
        {
            var monProjet = ((ListeSourceProjet?)this.MonVueModele)?.ProjetDataDC;

            // Initialise le drag manager le premier coup, puis le passe à jour ensuite
            if (_dragManager2 is null)
            {
                _dragManager2 = FabriqueDragManager.Create<IItemProjetVM<ItemProjetBase>>(this.SecondTree, monProjet, EnumComposant.TreeView);          // draggable
                _dropManager2 = new DropManagerPreview<ListViewItem>(this.SecondTree, monProjet);               // droppable
            }
            else
            {
                _dragManager2.Draggable = monProjet;
                _dropManager2.SetDroppable(monProjet);
            }
        }
    }
}
