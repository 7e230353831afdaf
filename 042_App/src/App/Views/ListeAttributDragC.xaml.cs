/*
 * Connects a list view to drag and drop of requests that come from a ConstructionModeleVM data
 * context. It also clears the request selection when a click lands outside every list item. Each
 * change to a matching DataContext wraps the view model in a new ConteneurRequetesDraggable. The
 * first change creates the drag and drop managers, and later changes swap the new container into
 * the existing managers.
 */
using MyData.RUI.VueModele;
using MyKernel.RUI;
using MyKernel.RUI.Vue.DragAndDropManager;
using GalroVik.RUI.Vue.Helpers;
using GalroVik.RUI.VueModele;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MyKernel.RUI.VueModele;
using MyData.RUI.Vue.Composants;
using System.Runtime.CompilerServices;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ListeAttributDragC.xaml
    /// </summary>

    internal sealed partial class DragDropListPanel : UserControl
    {
        private DragManager<RequeteVM> dragManager;
        private DropManager dropManager;

        #region Constructeur
        public DragDropListPanel()
        {
            InitializeComponent();

            this.DataContextChanged += OnDataContextChanged;
        }
        #endregion

        #region événements
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // When the new DataContext is null or of another type, nothing is touched, so the
            // managers stay attached to the previous container.
            if ((object)GetViewModel() is not null)
            {
                ConteneurRequetesDraggable conteneurRequetes = new ConteneurRequetesDraggable(GetViewModel());
                // The managers are created once for each control. After that, only the container
                // they work on is replaced.
                if ((object)dragManager is null)
                {
                    this.dragManager = FabriqueDragManager.Create(this.ListView, conteneurRequetes, EnumComposant.ListView);
                    this.dropManager = new DropItemsControlManager<ListViewItem>(this.ListView, conteneurRequetes);
                }
                else
                {
                    this.dragManager.Draggable = conteneurRequetes;
                    this.dropManager.SetDroppable(conteneurRequetes);
                }
            }
        }

        private void OnPanelMouseDown(object sender, MouseButtonEventArgs args)
        {
            // FindAncestor finds no ListViewItem when the click started on empty panel space.
            // Clicks on an item keep the current selection.
            if (ControlHelper.FindAncestor<ListViewItem>(args.OriginalSource as DependencyObject) is null && (object)GetViewModel() is not null)
            {
                GetViewModel().SelecteurRequetes.Deselectionner(true);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns null when the DataContext is missing or of another type; the mouse handler checks
        /// the result before calling members on it.
        /// </summary>
        private ConstructionModeleVM GetViewModel()
        {
            return this.DataContext as ConstructionModeleVM;
        }
        #endregion
    }
}
