/*
 * User control hosting the diffusion tree that rewires the tree every time its DataContext
 * changes. When the context is a ProjetMessengerDC, the Delete key is bound to that project's
 * delete-diffusion command. The drag and drop managers are created on the first change and
 * afterwards only pointed at the new project.
 */
using GalroVik.RUI.Helper;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyMessenger.RUI.VueModele;
using MyMessenger.RUI.VueModele.Interface;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace App.Search
{
    /// <summary>
    /// Logique d'interaction pour PageMesDiffusionBase.xaml
    /// </summary>
    internal sealed partial class DiffusionTreeView : UserControl
    {
        public DiffusionTreeView()
        {
            InitializeComponent();
            // Subscribed after InitializeComponent, so DiffusionTree has already been assigned by
            // the generated Connect when the handler runs.
            this.DataContextChanged += CreerGestionnaireDataContextChanged();
        }

        /// <summary>
        /// Null when the DataContext is unset or is not a ProjetMessengerDC.
        /// </summary>
        private ProjetMessengerDC _currentProjet => DataContext as ProjetMessengerDC;

        #region DragManager

        private DragManager<IDiffusionBaseVM<MyMessenger.BI.BI.Classe.DiffusionBase>> dragManager;
        private DropManagerPreview<ListViewItem> dropManager;

        /// <summary>
        /// Event handler du changement dans le datacontext du control
        /// </summary>
        private DependencyPropertyChangedEventHandler CreerGestionnaireDataContextChanged()
        {
            return (sender, e) =>
            {
                if (_currentProjet != null)
                {
                    // on place ce code ici car il ne peut pas se trouver dans un style :-(
                    DiffusionTree.InputBindings.Clear();
                    // Clearing first keeps exactly one Delete binding on the tree instead of
                    // adding another on each context change.
                    DiffusionTree.InputBindings.Add(new KeyBinding(_currentProjet.SupprimerDiffusionCommand, Key.Delete, ModifierKeys.None));
                }

                if (dragManager == null)
                {
                    // This branch also runs when _currentProjet is null; the managers are then
                    // built with a null project and receive a real one on a later change.
                    dragManager = FabriqueDragManager.Create<IDiffusionBaseVM<MyMessenger.BI.BI.Classe.DiffusionBase>>(DiffusionTree, _currentProjet, EnumComposant.TreeView);
                    dropManager = new DropManagerPreview<ListViewItem>(DiffusionTree, _currentProjet);
                }
                else
                {
                    // Reuses the managers already attached to the tree and only swaps the project
                    // they act on.
                    dragManager.Draggable = _currentProjet;
                    dropManager.SetDroppable(_currentProjet);
                }
            };
        }

        #endregion
    }
}
