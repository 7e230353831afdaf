/*
 * A WPF control that shows a tree of fields, filters it by search text and lets the user drag and
 * drop in it. When the data context becomes a ConstructionModeleVM, the control creates or rebinds
 * drag and drop managers on FieldTreeView and clears the search text. Assigning a new Champs
 * collection reruns the search with the current text and calls AssignerVNullSiAMin on each item's
 * DateCreation and TailleChamp. Editing the search text reruns the search over Champs. A click
 * outside any tree item clears the selection.
 */
using MyCore.FW.Helper;
using MyData.FW;
using MyData.FW.Destination;
using MyData.RUI.VueModele;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Helpers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace App.Views
{
    /// <summary>
    /// Logique d'interaction pour FieldListView.xaml
    /// </summary>
    internal sealed partial class FieldListView : UserControl
    {
        /// <summary>
        /// The registration name is taken from the Champs property through ReflexionHelper, so it
        /// follows the property name instead of a literal string.
        /// </summary>
        private static readonly string ChampsNom = ReflexionHelper<FieldListView>.GetNomMembreSansAjout(x => x.Champs);
        public MyKernel.RUI.VueModele.ObservableCollectionAddRange<ChampBaseDestinationBaseVM> Champs
        {
            get => (MyKernel.RUI.VueModele.ObservableCollectionAddRange<ChampBaseDestinationBaseVM>)GetValue(ChampsProperty);
            set => SetValue(ChampsProperty, value);
        }
        public static readonly DependencyProperty ChampsProperty = DependencyProperty.Register(ChampsNom, typeof(MyKernel.RUI.VueModele.ObservableCollectionAddRange<ChampBaseDestinationBaseVM>), typeof(FieldListView), new UIPropertyMetadata(new PropertyChangedCallback(ChampsProperty_Assigne)));

        /// <summary>
        /// Runs on every assignment of Champs, so a replaced collection gets the current search
        /// text at once.
        /// </summary>
        private static void ChampsProperty_Assigne(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FieldListView @this)
            {
                // The explicit cast needs ChampBaseDestinationBaseVM items to be
                // IElementArborscentRecherchable; otherwise it throws InvalidCastException at
                // runtime.
                TreeViewHelper.Rechercher((System.Collections.Generic.IEnumerable<GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable>)@this.Champs, @this.TexteRecherche);
                @this.Champs?.ForEach(vm => { vm.DateCreation.AssignerVNullSiAMin(); vm.TailleChamp.AssignerVNullSiAMin(); });
            }
        }




        public FieldListView()
        {
            InitializeComponent();

            DataContextChanged += FieldListView_DataContextChanged;
        }
        /// <summary>
        /// Returns null when the data context is any other type.
        /// </summary>
        private MyData.RUI.VueModele.ConstructionModeleVM FieldListView_UCVM()
        {
            return DataContext as MyData.RUI.VueModele.ConstructionModeleVM;
        }
        /// <summary>
        /// A data context of another type is ignored, and both managers keep their previous
        /// targets.
        /// </summary>
        private void FieldListView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (FieldListView_UCVM() != null)
            {
                // The managers are created only once, on the first valid context, and are rebound
                // afterwards rather than attached to FieldTreeView a second time.
                if (_dropManager != null)
                    _dropManager.SetDroppable(FieldListView_UCVM());
                else
                    _dropManager = new MyKernel.RUI.Vue.DragAndDropManager.DropManagerPreview<ListViewItem>(FieldTreeView, FieldListView_UCVM());

                if (_dragManager != null)
                    _dragManager.Draggable = FieldListView_UCVM().MyDraggableChampManager;
                else
                    _dragManager = MyKernel.RUI.Vue.DragAndDropManager.FabriqueDragManager.Create(FieldTreeView, FieldListView_UCVM().MyDraggableChampManager, MyKernel.RUI.Vue.DragAndDropManager.EnumComposant.TreeView);
                // Each new model starts with an empty search.
                TexteRecherche = string.Empty;
            }
        }
        private MyKernel.RUI.Vue.DragAndDropManager.DropManager _dropManager;
        private MyKernel.RUI.Vue.DragAndDropManager.DragManager<MyData.RUI.VueModele.ChampBaseDestinationBaseVM> _dragManager;


        private static readonly string TexteRechercheNom = ReflexionHelper<FieldListView>.GetNomMembreSansAjout(x => x.TexteRecherche);
        public string TexteRecherche
        {
            get => (string)GetValue(TexteRechercheProperty);
            set => SetValue(TexteRechercheProperty, value);
        }
        public static readonly DependencyProperty TexteRechercheProperty = DependencyProperty.Register(TexteRechercheNom, typeof(string), typeof(FieldListView), new UIPropertyMetadata(string.Empty));
        /// <summary>
        /// Runs on each text change and filters the current Champs collection with the current
        /// TexteRecherche.
        /// </summary>
        private void TexteRecherche_Changé(object sender, TextChangedEventArgs e)
        {
            TreeViewHelper.Rechercher((System.Collections.Generic.IEnumerable<GalroVik.RUI.Composant.Interface.IElementArborscentRecherchable>)Champs, TexteRecherche);
        }


        /// <summary>
        /// The preview event runs before the tree handles the click, so a click on empty space (no
        /// MultipleSelectionTreeViewItem ancestor) clears the selection.
        /// </summary>
        private void TreeView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //Trouve l'item cliqué pour voir si la source n'est pas égale à null
            if (ControlHelper.FindAncestor<GalroVik.RUI.Composant.MultipleSelectionTreeViewItem>(e.OriginalSource as DependencyObject) == null)
                FieldTreeView.UnselectAll(null);
        }

        /// <summary>
        /// Cancelling cleanup keeps containers of items scrolled out of view from being cleaned up
        /// by virtualization.
        /// </summary>
        private void FieldTreeView_CleanUpVirtualizedItem(object sender, CleanUpVirtualizedItemEventArgs e) => e.Cancel = true;
    }
}
