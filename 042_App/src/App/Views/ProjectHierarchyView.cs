/*
 * A WPF control that hosts a project hierarchy tree with drag and drop. When the data context
 * becomes a ProjetDataDC, it uses that object as the drag source and its KDataVM as the drop
 * target.
 */
using System.Windows;
using System.Windows.Controls;
using MyData.RUI.VueModele;
using MyKernel.RUI.Vue.DragAndDropManager;

namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour ProjectHierarchyView.xaml
    /// </summary>
    internal sealed partial class ProjectHierarchyView : UserControl
    {
        /// <summary>
        /// Both managers are created together on the first valid data context.
        /// </summary>
        private DragManager<HierarchieVM> _dragManager;
        private DropManagerPreview<ListViewItem> _dropManager;

        public ProjectHierarchyView()
        {
            InitializeComponent();
            DataContextChanged += ProjectHierarchyView_DataContextChanged;
        }

        private ProjetDataDC ProjectHierarchyView_UCVM()
        {
            return DataContext as ProjetDataDC;
        }

        /// <summary>
        /// A data context of another type is ignored, and the managers keep their previous targets.
        /// </summary>
        private void ProjectHierarchyView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ProjectHierarchyView_UCVM() != null)
            {
                // Checking only _dragManager is enough because both fields are set in the same
                // block. The return skips the rebinding below.
                if (_dragManager == null)
                {
                    _dragManager = FabriqueDragManager.Create<HierarchieVM>(TreeView, ProjectHierarchyView_UCVM(), EnumComposant.TreeView);
                    _dropManager = new DropManagerPreview<ListViewItem>(TreeView, ProjectHierarchyView_UCVM().KDataVM);
                    return;
                }
                // Later contexts rebind the existing managers instead of creating new ones on
                // TreeView.
                _dragManager.Draggable = ProjectHierarchyView_UCVM();
                _dropManager.SetDroppable(ProjectHierarchyView_UCVM().KDataVM);
            }
        }
    }
}
