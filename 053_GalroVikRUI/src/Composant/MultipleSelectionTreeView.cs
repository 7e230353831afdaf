#region

using System;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using MyCore.FW.Helper;
using GalroVik.FW.Diagnostics;
using GalroVik.RUI.Vue.Helpers;
using GalroVik.RUI.VueModele.Interface;
using ISelectableGeneric = GalroVik.RUI.VueModele.Interface.ISelectable;
using System.Windows.Media.Animation;
using GalroVik.RUI.Composant.Interface;

#endregion

namespace GalroVik.RUI.Composant
{
    /// <summary>
    /// Définit un TreeView avec sélection multiple
    /// </summary>
    [TemplatePart(Name = "_tv_scrollviewer_", Type = typeof(ScrollViewer))]
    [TemplatePart(Name = "ItemsHost", Type = typeof(ItemsPresenter))]
    [StyleTypedProperty(Property = "ItemContainerStyle", StyleTargetType = typeof(MultipleSelectionTreeViewItem))]
    public partial class MultipleSelectionTreeView : ItemsControl
    {
        /// <summary>
        /// Scrollviewer Principal du TreeView
        /// </summary>
        private ScrollViewer _scrollViewer;

        /// <summary>
        /// ItemsPresenter principal du TreeView
        /// </summary>
        private ItemsPresenter _itemsPresenter;

        /// <summary>
        /// Memorise le dernier item selectionne en extendedmode pour agir en consequence lorsqu'on shift dessus
        /// </summary>
        private MultipleSelectionTreeViewItem _lastSelectedItem;

        /// <summary>
        /// Each dependency property is registered under the name the helper derives from the
        /// property expression. Renaming a property keeps the registered name in step.
        /// </summary>
        private static readonly string _nomSelectionMode = ReflexionHelper<MultipleSelectionTreeView>.GetNomMembreAvecAjout(x => x.SelectionMode);

        /// <summary>
        /// Définit la propriété SelectionMode
        /// </summary>
        public static readonly DependencyProperty SelectionModeProperty = DependencyProperty.Register(_nomSelectionMode, typeof(EnumSelectionModalities), typeof(MultipleSelectionTreeView), new UIPropertyMetadata(EnumSelectionModalities.Single));

        /// <summary>
        /// Verifie si le click a deselectionne des items pour 
        /// </summary>
		private bool _isDeselectionDansMouseDown;

        /// <summary>
        /// L'item qui a ete clique en premier
        /// </summary>
        private MultipleSelectionTreeViewItem _itemPressed;

        private static readonly string _nomExternalScrollViewer = ReflexionHelper<MultipleSelectionTreeView>.GetNomMembreAvecAjout(x => x.ExternalScrollViewer);

        /// <summary>
        /// Définit la propriété ExternalScrollViewer
        /// </summary>
        public static readonly DependencyProperty ExternalScrollViewerProperty = DependencyProperty.Register(_nomExternalScrollViewer, typeof(ScrollViewer), typeof(MultipleSelectionTreeView), new PropertyMetadata(null));

        /// <summary>
        /// Selecteur, IsMasquerSelection and IsAfficherToggleButton use the variant without the
        /// suffix, unlike SelectionMode and ExternalScrollViewer.
        /// </summary>
        private static readonly string _nomSelecteur = ReflexionHelper<MultipleSelectionTreeView>.GetNomMembreSansAjout(x => x.Selecteur);
        public static readonly DependencyProperty SelecteurProperty = DependencyProperty.Register(_nomSelecteur, typeof(ISelecteur), typeof(MultipleSelectionTreeView), new UIPropertyMetadata(null));
        private static readonly string _nomIsMasquerSelection = ReflexionHelper<MultipleSelectionTreeView>.GetNomMembreSansAjout(x => x.IsMasquerSelection);
        public static readonly DependencyProperty IsMasquerSelectionProperty = DependencyProperty.Register(_nomIsMasquerSelection, typeof(bool), typeof(MultipleSelectionTreeView), new UIPropertyMetadata(false));
        private static readonly string _nomIsAfficherToggleButton = ReflexionHelper<MultipleSelectionTreeView>.GetNomMembreSansAjout(x => x.IsAfficherToggleButton);
        public static readonly DependencyProperty IsAfficherToggleButtonProperty = DependencyProperty.Register(_nomIsAfficherToggleButton, typeof(bool), typeof(MultipleSelectionTreeView), new PropertyMetadata(true));
        private static readonly string _nomBringElementIntoView = ReflexionHelper<MultipleSelectionTreeView>.GetNomMembreSansAjout(x => x.BringElementIntoView);
        /// <summary>
        /// Changes to this property trigger BringIntoViewChanged, which scrolls the element into
        /// view.
        /// </summary>
        public static readonly DependencyProperty BringElementIntoViewProperty = DependencyProperty.Register(_nomBringElementIntoView, typeof(IElementBringIntoView), typeof(MultipleSelectionTreeView), new FrameworkPropertyMetadata(null, BringIntoViewChanged));

        /// <summary>
        /// Initialise une nouvelle instance de type <see cref="MultipleSelectionTreeView"/>
        /// </summary>
        static MultipleSelectionTreeView()
        {
            // The default style is looked up by this control's own type, so the theme must define
            // a style keyed on it.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MultipleSelectionTreeView), new FrameworkPropertyMetadata(typeof(MultipleSelectionTreeView)));
        }

        /// <summary>
        /// Obtient ou définit le SelectionMode du TreeView
        /// </summary>
        public EnumSelectionModalities SelectionMode
        {
            get => (EnumSelectionModalities)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        /// <summary>
        /// Obtient ou définit si un click normal a deselectionne des elements
        /// </summary>
        public bool IsDeselectionDansMouseDown
        {
            // This is a plain field, not a dependency property, so changes raise no notification.
            get => _isDeselectionDansMouseDown;
            set => _isDeselectionDansMouseDown = value;
        }

        /// <summary>
        /// Obtient ou définit l'item qui a ete clique en premier
        /// </summary>
        public MultipleSelectionTreeViewItem ItemPressed
        {
            // This is a plain field, so changes raise no notification.
            get => _itemPressed;
            set => _itemPressed = value;
        }

        public ScrollViewer ScrollViewerUtile
        {
            // An external ScrollViewer, when set, takes precedence over the one from the template.
            get => ExternalScrollViewer ?? _scrollViewer;
        }

        /// <summary>
        /// Obtient ou définit le propriété ExternalScrollViewer
        /// </summary>
        public ScrollViewer ExternalScrollViewer
        {
            get => (ScrollViewer)GetValue(ExternalScrollViewerProperty);
            set => SetValue(ExternalScrollViewerProperty, value);
        }

        /// <summary>
        /// Spécifie si selectionpublic est effectué par le  multipleselectiontreeview ou par la page
        /// </summary>
        public ISelecteur Selecteur
        {
            get => (ISelecteur)GetValue(SelecteurProperty);
            set => SetValue(SelecteurProperty, value);
        }

        /// <summary>
        /// Masque ou non la selection
        /// </summary>
        public bool IsMasquerSelection
        {
            get => (bool)GetValue(IsMasquerSelectionProperty);
            set => SetValue(IsMasquerSelectionProperty, value);
        }

        /// <summary>
        /// Affiche ou non le toggle boutton
        /// </summary>
        public bool IsAfficherToggleButton
        {
            get => (bool)GetValue(IsAfficherToggleButtonProperty);
            set => SetValue(IsAfficherToggleButtonProperty, value);
        }

        /// <summary>
        /// Action lorsqu'un élément du template a finit d'être créé
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Either part is null when the template does not define it. BringIntoView then returns
            // null for top-level elements.
            _scrollViewer = Template.FindName("_tv_scrollviewer_", this) as ScrollViewer;
            _itemsPresenter = Template.FindName("ItemsHost", this) as ItemsPresenter;
        }

        /// <summary>
        /// Retourne une nouvelle instance de type <see cref="MultipleSelectionTreeViewItem"/>
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new MultipleSelectionTreeViewItem();
        }

        /// <summary>
        /// Retourne si l'élément est déjà un <see cref="MultipleSelectionTreeViewItem"/>
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is MultipleSelectionTreeViewItem;
        }

        /// <summary>
        /// Enregistre un élément du TreeView dans la Liste
        /// </summary>
        /// <param name="item">Nouvel élément</param>
        internal void Add(MultipleSelectionTreeViewItem item)
        {
            // A null entry is ignored.
            if (item == null)
            {
                return;
            }

            // A registered entry is routed by its current state, so entries that arrive already
            // selected are reported as selected.
            if (item.IsSelected)
            {
                OnSelectedItemsChanged(item);
            }
            else
            {
                OnItemsUnSelectedChanged(item);
            }
        }

        /// <summary>
        /// Action effectuée lorsqu'on clique sur un élément du TreeView
        /// </summary>
        /// <param name="item">Élément sur le quel on a cliqué</param>
        /// <param name="isCtrlPressed">Est-ce que la touche 'Ctrl' est enfoncée</param>
        /// <param name="isShiftPressed"> Est-ce que la touche 'Shift' est enfoncée</param>
        internal void SelectionPublic(MultipleSelectionTreeViewItem item, bool isCtrlPressed, bool isShiftPressed)
        {
            MultipleSelectionTreeViewItem tmp = item;

            // A null entry is ignored before the selection mode is considered.
            if (tmp == null)
            {
                return;
            }

            switch (SelectionMode)
            {
                // In None mode, the anchor is also left unchanged.
                case EnumSelectionModalities.None:
                    // On n'effectue aucune action, puisqu'il n'y a pas de sélections possible
                    return;
                case EnumSelectionModalities.Multiple:
                    OnMultipleSelect(tmp);
                    break;
                case EnumSelectionModalities.Single:
                    OnSingleSelect(tmp, isCtrlPressed, isShiftPressed);
                    break;
                case EnumSelectionModalities.Extended:
                    {
                        // Controle control shift
                        if (Keyboard.IsKeyDown(Key.LeftShift) ||
                            Keyboard.IsKeyDown(Key.RightShift))
                        {
                            OnExtendedSelect(item);
                        }
                        else if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                                Keyboard.IsKeyDown(Key.RightCtrl))
                        {
                            OnMultipleSelect(tmp);
                        }
                        else
                        {
                            // Shift et Control ne sont pas enfoncé, on effectue un simple click
                            OnSingleSelect(tmp, isCtrlPressed, isShiftPressed);
                        }
                    }
                    break;
            }

            // The anchor for the next Shift click is kept only if the clicked entry ended up
            // selected. After a click that deselects, a Shift click builds no range.
            _lastSelectedItem = item.IsSelected ? item : null;
        }

        /// <summary>
        /// Action effectuée lorsqu'un clique a été effectué sur l'élément du TreeView
        /// </summary>
        /// <param name="e">Arguments de l'événement</param>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // A press on a scrollbar must not clear the selection.
            ScrollBar scrollBar = ControlHelper.FindAncestor<ScrollBar>(e.OriginalSource as DependencyObject);
            if (scrollBar != null)
            {
                return;
            }

            // A press inside an entry is left to that entry. Only a press in empty space reaches
            // UnselectAll.
            MultipleSelectionTreeViewItem item = ControlHelper.FindAncestor<MultipleSelectionTreeViewItem>(e.OriginalSource as DependencyObject);
            if (item != null)
            {
                return;
            }

            UnselectAll(null);
        }

        /// <summary>
        /// Action effectuée lorsqu'on utilise la recherche automatique du TreeView
        /// </summary>
        /// <param name="e">Arguments de l'événement</param>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);

            // After the base call, e.Handled means type-ahead search consumed the text and moved
            // focus to a match.
            if (IsTextSearchEnabled && e.Handled)
            {
                // Cas de la recherche automatique, on sélectionne l'élément résultant de la recherche
                if (Keyboard.FocusedElement is MultipleSelectionTreeViewItem focusedItem && !focusedItem.IsSelected)
                {
                    // The match is selected before SelectionPublic runs. That way OnSingleSelect
                    // sees it as selected, keeps it, and clears everything else.
                    focusedItem.IsSelected = true;
                    SelectionPublic(focusedItem, false, false);
                }
            }
        }

        /// <summary>
        /// Exposes the protected text-input handling, so the type-ahead selection can be triggered
        /// from outside the control.
        /// </summary>
        public void PublicOnTextInput(TextCompositionEventArgs e)
        {
            OnTextInput(e);
        }

        /// <summary>
        /// Déselectionne tous les items de la liste
        /// </summary>
        /// <param name="ignoredItem">L'élément à ignorer</param>
        public void UnselectAll(MultipleSelectionTreeViewItem ignoredItem)
        {
            // When a Selecteur is set, deselection is handed entirely to it, using the ignored
            // entry's DataContext. The tree containers are not touched. A null ignored entry
            // passes null.
            if (Selecteur == null)
            {
                // On déselectionne les TreeView sous-jacents
                if (Items.Count > 0)
                {
                    foreach (object o in Items)
                    {
                        // An entry may be its own container or a generated one. Entries whose
                        // container is not realized give null and are skipped, so their state is
                        // not cleared here.
                        MultipleSelectionTreeViewItem item = o as MultipleSelectionTreeViewItem ?? ItemContainerGenerator.ContainerFromItem(o) as MultipleSelectionTreeViewItem;
                        item?.UnselectAllChildren(ignoredItem);
                    }
                }
            }
            else
            {
                Selecteur.Deselectionner(ignoredItem?.DataContext as ISelectableGeneric);
            }
        }

        /// <summary>
        /// Action effectué lorsqu'un item est sélectionné
        /// </summary>
        /// <param name="newItemSelected">Le nouvel item sélectionné</param>
        internal void OnSelectedItemsChanged(MultipleSelectionTreeViewItem newItemSelected)
        {
        }

        /// <summary>
        /// Action effectué lorsqu'un item est désélectionné
        /// </summary>
        /// <param name="newItemSelected">Le nouvel item désélectionné</param>
        internal void OnItemsUnSelectedChanged(MultipleSelectionTreeViewItem newItemSelected)
        {
        }

        /// <summary>
        /// Liste le ou les items sélectionnés
        /// </summary>
        private void OnMultipleSelect(MultipleSelectionTreeViewItem item)
        {
            if (item.IsSelected)
            {
                OnSelectedItemsChanged(item);
            }
            else
            {
                OnItemsUnSelectedChanged(item);
            }
        }

        /// <summary>
        /// Action effectué lorsqu'un sélectionne du TreeView est sélectionné simplement
        /// </summary>
        /// <param name="item">Item du TreeView sélectionne</param>
        /// <param name="isCtrlPressed">Est-ce que la touche 'Ctrl' est enfoncée</param>
        /// <param name="isShiftPressed"> Est-ce que la touche 'Shift' est enfoncée</param>
        private void OnSingleSelect(MultipleSelectionTreeViewItem item, bool isCtrlPressed, bool isShiftPressed)
        {
            // The state is read before UnselectAll, because UnselectAll may clear the clicked
            // entry too. Reading it first lets the entry be restored, so a plain click on a
            // selected entry leaves it as the only selection.
            bool isSelected = item.IsSelected;

            // With Ctrl and Shift both held, a single-mode click changes nothing else.
            if (isShiftPressed && isCtrlPressed)
            {
                return;
            }

            // Every other entry is cleared. The clicked entry is passed as the one to ignore.
            UnselectAll(item);

            if (isSelected && !item.IsSelected)
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Action effectué lorsqu'un sélectionne du TreeView est sélectionné en mode étendu
        /// </summary>
        /// <param name="item">Item du TreeView sélectionne</param>
        private void OnExtendedSelect(MultipleSelectionTreeViewItem item)
        {
            // A Shift range is only built between siblings under the same parent. A Shift click in
            // another branch, or with no anchor, adds nothing beyond the clicked entry's own
            // state.
            if (_lastSelectedItem != null && _lastSelectedItem.ParentItemsControl == item.ParentItemsControl)
            {
                int lastSelectedIndex = _lastSelectedItem.ParentItemsControl.ItemContainerGenerator.IndexFromContainer(_lastSelectedItem);
                int newSelectedIndex = _lastSelectedItem.ParentItemsControl.ItemContainerGenerator.IndexFromContainer(item);

                // Only the entries strictly between the anchor and the clicked entry are selected
                // here. For example, an anchor at index 2 and a click at index 6 select indexes 3,
                // 4 and 5. Indexes 2 and 6 are left to their own click handling. Entries whose
                // containers are not generated give null and are skipped.
                for (int i = Math.Min(lastSelectedIndex, newSelectedIndex) + 1; i < Math.Max(lastSelectedIndex, newSelectedIndex); i++)
                {
                    MultipleSelectionTreeViewItem newItem = _lastSelectedItem.ParentItemsControl.ItemContainerGenerator.ContainerFromIndex(i) as MultipleSelectionTreeViewItem;
                    if (newItem != null)
                    {
                        if (!newItem.IsSelected)
                        {
                            newItem.IsSelected = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Obtient ou définit le propriété BringIntoViewProperty
        /// </summary>
        public IElementBringIntoView BringElementIntoView
        {
            get => (IElementBringIntoView)GetValue(BringElementIntoViewProperty);
            set => SetValue(BringElementIntoViewProperty, value);
        }

        private static void BringIntoViewChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            MultipleSelectionTreeView treeView = (MultipleSelectionTreeView)sender;
            // Setting the property to null does nothing. Because the callback fires only when the
            // value changes, assigning the same element again does not scroll again.
            if(treeView.BringElementIntoView != null)
            {
                treeView.BringIntoView(treeView.BringElementIntoView,true);
            }
        }

        /// <summary>
        /// Met en display l'element par rapport aux elements plus haut dans l'arborescence
        /// </summary>
        /// <param name="element"></param>
        private ItemsControl BringIntoView(IElementBringIntoView element, bool animation)
        {
            ConsoleHelper.WriteLine("dans tt");
            ItemsControl itemscontrol;
            // The parent chain is resolved from the top down. Each parent is brought into view and
            // expanded before its children are searched, because children of a collapsed parent
            // have no containers.
            if (element.ParentBringIntoView != null)
            {
                // Parents are resolved with animation false. They return as soon as their
                // container exists, and only the requested element is always scrolled.
                itemscontrol = BringIntoView(element.ParentBringIntoView, false);

                element.ParentBringIntoView.IsExpanded = true;
            }
            else
            {
                itemscontrol = this;
            }

            // Once any ancestor cannot be realized, the whole chain gives null.
            if (itemscontrol == null)
            {
                return null;
            }

            // Si l'item existe deja on le renvoi
            ItemsControl result = itemscontrol.ItemContainerGenerator.ContainerFromItem(element) as ItemsControl;
            // With animation true, the scroll step below runs even when the container already
            // exists.
            if (result != null && !animation)
            {
                return result;
            }
            ItemsPresenter itemPresenterEnCours;
            if (itemscontrol == this)
            {
                itemPresenterEnCours = _itemsPresenter;
            }
            else
            {
                MultipleSelectionTreeViewItem lastItem = itemscontrol as MultipleSelectionTreeViewItem;
                if (lastItem != null)
                {
                    itemPresenterEnCours = lastItem.GetItemsHost();
                }
                else
                {
                    itemPresenterEnCours = ControlHelper.FindVisualChild<ItemsPresenter>(itemscontrol);
                }
            }

            if (itemPresenterEnCours == null)
            {
                return null;
            }

            // A presenter with no visual children has not been laid out yet. One forced layout
            // pass is tried before giving up.
            if (VisualTreeHelper.GetChildrenCount(itemPresenterEnCours) == 0)
            {
                // On force le dessin afin de ne pas être à NULL dans la suite du code
                itemscontrol.UpdateLayout();
                if (VisualTreeHelper.GetChildrenCount(itemPresenterEnCours) == 0)
                {
                    return null;
                }
            }

            // Methode bizarre et peu optimisée mais nécessaire pour forcer la generation physique des elements de la liste qui n'ont pas encore ete rendu
            VirtualizingStackPanel virtualizingStackPanel = VisualTreeHelper.GetChild(itemPresenterEnCours, 0) as VirtualizingStackPanel;
            if (virtualizingStackPanel != null)
            {
                // An element that is not among this control's items gives -1 and is not scrolled
                // to.
                int index = itemscontrol.Items.IndexOf(element);
                if (index > -1)
                {
                    virtualizingStackPanel.BringIndexIntoViewPublic(index);
                }
            }

            // On reteste apres le update de l'item container generator
            return itemscontrol.ItemContainerGenerator.ContainerFromItem(element) as ItemsControl;
        }

        public bool IsAscenseurEnFin
        {
            get
            {
                // ScrollableHeight si repetitif fait des trucs bizarre, alors il faut mieux calculer
                var scroll = ScrollViewerUtile;
                // A small tolerance is used instead of exact equality. For example, an offset of
                // 499.95 with a ScrollableHeight of 500 counts as scrolled to the end. A missing
                // scroll viewer gives false.
                return scroll!=null && Math.Abs(scroll.VerticalOffset - scroll.ScrollableHeight) < 0.1;
            }
        }

    }
}
