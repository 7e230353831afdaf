/*
 * Implements a list box item that is placed on a canvas inside a DraggableListBox and shows a
 * table as a tree view of fields inside a resizable border. Eight template thumbs resize that
 * border. The top and left thumbs also move the item so that the opposite edge stays fixed.
 * Canvas.Left and Canvas.Top are mirrored into CLeft and CTop, whose callbacks raise the custom
 * changed event. Largeur and Hauteur are kept in step with LargeurAvecNan and HauteurAvecNan,
 * which report NaN in auto-size mode. Computed flags such as CanResizeVertical are announced
 * through INotifyPropertyChanged from the callbacks of the properties they depend on.
 * OnApplyTemplate must run before the thumbs, text search and drag/drop managers work, and a new
 * TableVM data context without a left position is placed in a free slot found by the parent list
 * box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using MyCore.FW.Helper;
using MyCore.FW.Service.Bags;
using MyCore.FW.Service.Cmd;
using MyCore.FW.Service.EventAggregator;
using MyCore.FW.ZeroFormatters;
using MyData.RUI.Commun;
using MyData.RUI.VueModele;
using GalroVik.RUI;
using GalroVik.RUI.Composant;
using GalroVik.RUI.Composant.Attachee;
using GalroVik.RUI.Composant.Interface;
using GalroVik.RUI.ServicesMoteurRUI;
using GalroVik.RUI.Service;
using GalroVik.RUI.StandardVue;
using GalroVik.RUI.StandardVue.ControlVue;
using GalroVik.RUI.Vue.Controle;
using GalroVik.RUI.Vue.DataTable;
using GalroVik.RUI.Vue.Resources;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.RUI.Commun;
using MyKernel.RUI.Vue.DragAndDropManager;
using MyTranslation.FW;

namespace App.Views
{
    [TemplatePart(Name = "PART_Border", Type = typeof(Border))]
    [TemplatePart(Name = "PART_Treeview", Type = typeof(MultipleSelectionTreeView))]
    [TemplatePart(Name = "PART_ThumbHG", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_ThumbH", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_ThumbHD", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_ThumbG", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_ThumbD", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_ThumbBG", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_ThumbB", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_ThumbBD", Type = typeof(Thumb))]
    [TemplatePart(Name = "PART_MenuSandwich", Type = typeof(MenuSandwich))]
    internal sealed partial class DraggableResizableItem : MultipleSelectionListBoxItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Container given to the constructor. It supplies FindFreeSlot for first placement and
        /// DroppablePreview for the drop manager, and its TemplatedParent decides whether drag/drop
        /// is set up.
        /// </summary>
        private readonly DraggableListBox parentListBox;

        /// <summary>
        /// Created lazily, either in OnApplyTemplate or in the DragJointureManager callback. Once
        /// it exists, later calls only swap its Draggable instead of building a new one.
        /// </summary>
        private DragManager<ChampBaseTableBaseVM> dragManager;
        /// <summary>
        /// Created lazily, either in OnApplyTemplate as a DropManagerPreview or in the
        /// DropJointureManager callback as a DropItemsControlManager. Whichever path runs first
        /// fixes the concrete type, and later calls only call SetDroppable.
        /// </summary>
        private DropManager dropManager;

        private static readonly string CLeftName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.CLeft);
        /// <summary>
        /// Defaults to 0. Both CLeft and CTop share OnPositionChanged, so any move along either
        /// axis raises the changed event.
        /// </summary>
        public static readonly DependencyProperty CLeftProperty = DependencyProperty.Register(CLeftName, typeof(double), typeof(DraggableResizableItem), new UIPropertyMetadata(0d, OnPositionChanged));
        private static readonly string CTopName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.CTop);
        public static readonly DependencyProperty CTopProperty = DependencyProperty.Register(CTopName, typeof(double), typeof(DraggableResizableItem), new UIPropertyMetadata(0d, OnPositionChanged));

        /// <summary>
        /// Overrides the default style key so that the style keyed by this type, with its PART_
        /// template, is applied instead of the base item's style.
        /// </summary>
        static DraggableResizableItem()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DraggableResizableItem), new FrameworkPropertyMetadata(typeof(DraggableResizableItem)));
        }

        public DraggableResizableItem(DraggableListBox Container) : base(Container)
        {
            parentListBox = Container;

            // A TableVM data context with no Gauche gets its first position from the parent list
            // box here.
            DataContextChanged += OnDataContextChanged;
            // Marks every bring-into-view request as handled, so the enclosing scroll host does
            // not scroll when this item is focused or selected.
            RequestBringIntoView += OnRequestBringIntoView;

            // These bindings target custom properties registered without two-way metadata, so they
            // are one-way: the canvas position drives CLeft and CTop, which then raise the changed
            // event.
            SetBinding(CLeftProperty, new Binding { Path = new PropertyPath(Canvas.LeftProperty), Source = this });
            SetBinding(CTopProperty, new Binding { Path = new PropertyPath(Canvas.TopProperty), Source = this });

            // Double-click flips IsAutoSize. The command's can-execute check refuses this while
            // IsVerrouilled is true.
            InputBindings.Add(new MouseBinding(new DelegateCommand(ToggleAutoSize, CanToggleAutoSize), new MouseGesture(MouseAction.LeftDoubleClick)));
        }

        public double CLeft
        {
            get => (double)GetValue(CLeftProperty);
            set => SetValue(CLeftProperty, value);
        }

        public double CTop
        {
            get => (double)GetValue(CTopProperty);
            set => SetValue(CTopProperty, value);
        }

        /// <summary>
        /// Runs for both CLeft and CTop. A move that changes both coordinates therefore raises the
        /// changed event twice.
        /// </summary>
        private static void OnPositionChanged(DependencyObject e, DependencyPropertyChangedEventArgs n) => (e as DraggableResizableItem)?.RaiseChanged();

        /// <summary>
        /// Multicast list behind AddChangedHandler and RemoveChangedHandler. It stays null while no
        /// handler is attached, which RaiseChanged tolerates through the null-conditional call.
        /// </summary>
        private EventHandler changedHandlers;
        private void RaiseChanged() => changedHandlers?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// Adds a handler without a lock. It reads the list, builds a combined copy and publishes
        /// it with CompareExchange. If another thread replaced the list in between, CompareExchange
        /// returns that newer list and the loop retries on it, so no concurrent addition is lost.
        /// </summary>
        public void AddChangedHandler(EventHandler e)
        {
            EventHandler n = changedHandlers;
            EventHandler y;
            do
            {
                y = n;
                var combined = (EventHandler)Delegate.Combine(y, e);
                n = Interlocked.CompareExchange(ref changedHandlers, combined, y);
            }
            while (n != y);
        }

        /// <summary>
        /// Same compare-and-swap loop as AddChangedHandler, using Delegate.Remove. Removing a
        /// handler that was never added leaves the list unchanged, and removing the last one sets
        /// the field back to null.
        /// </summary>
        public void RemoveChangedHandler(EventHandler e)
        {
            EventHandler n = changedHandlers;
            EventHandler y;
            do
            {
                y = n;
                var remaining = (EventHandler)Delegate.Remove(y, e);
                n = Interlocked.CompareExchange(ref changedHandlers, remaining, y);
            }
            while (n != y);
        }

        private void OnRequestBringIntoView(object e, RequestBringIntoViewEventArgs n) => n.Handled = true;

        /// <summary>
        /// Element that every thumb handler resizes. It is only assigned in OnApplyTemplate.
        /// </summary>
        private Border border;
        private MultipleSelectionTreeView treeView;

        internal MultipleSelectionTreeView GetTreeView() => treeView;
        private void SetTreeView(MultipleSelectionTreeView e) => treeView = e;

        /// <summary>
        /// Typed text reaching the item is re-raised on the tree view's text search. The arguments
        /// are re-created with the tree view as Source, and forwarding happens only once a tree
        /// view part exists with text search enabled.
        /// </summary>
        protected override void OnTextInput(TextCompositionEventArgs e)
        {
            base.OnTextInput(e);
            if (GetTreeView() != null && GetTreeView().IsTextSearchEnabled)
            {
                MultipleSelectionTreeView container = GetTreeView();
                var args = new TextCompositionEventArgs(e.Device, e.TextComposition) { RoutedEvent = e.RoutedEvent, Source = GetTreeView() };
                container.PublicOnTextInput(args);
            }
        }

        /// <summary>
        /// Looks up the template parts, binds each thumb's visibility to the resize flags and
        /// routes each thumb's drag events. When the list box is hosted in a TableSelectorControl,
        /// it also creates or refreshes the drag and drop managers. It can run again with a new
        /// template, and then rebinds the newly found parts.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            border = Template.FindName("PART_Border", this) as Border;
            SetTreeView(Template.FindName("PART_Treeview", this) as MultipleSelectionTreeView);
            if (GetTreeView() != null)
            {
                // Cancelling clean-up keeps virtualized tree view containers from being discarded
                // when scrolled out, so FindItemContainer can still reach them through
                // ItemContainerGenerator.
                VirtualizingStackPanel.AddCleanUpVirtualizedItemHandler(GetTreeView(), OnCleanUpVirtualizedItem);
                // No Source is given, so this resolves against the DataContext's property named by
                // TableVM.ElementIntoViewPropertyName.
                SetBinding(ElementIntoViewProperty, new Binding(TableVM.ElementIntoViewPropertyName) { Mode = BindingMode.OneWay });
                // Typing jumps to the field whose name property starts with the typed text,
                // ignoring case.
                TextSearch.SetTextPath(GetTreeView(), ChampBaseTableBaseVM.nomName);
                GetTreeView().IsTextSearchEnabled = true;
                GetTreeView().IsTextSearchCaseSensitive = false;
            }

            // The direct casts make every thumb part required. A missing part gives null here, and
            // the SetBinding calls below then throw.
            Thumb PART_ThumbHG = (Thumb)Template.FindName("PART_ThumbHG", this);
            Thumb PART_ThumbH = (Thumb)Template.FindName("PART_ThumbH", this);
            Thumb PART_ThumbHD = (Thumb)Template.FindName("PART_ThumbHD", this);
            Thumb PART_ThumbG = (Thumb)Template.FindName("PART_ThumbG", this);
            Thumb PART_ThumbD = (Thumb)Template.FindName("PART_ThumbD", this);
            Thumb PART_ThumbBG = (Thumb)Template.FindName("PART_ThumbBG", this);
            Thumb PART_ThumbB = (Thumb)Template.FindName("PART_ThumbB", this);
            Thumb PART_ThumbBD = (Thumb)Template.FindName("PART_ThumbBD", this);
            // Edge thumbs follow a single flag: the top and bottom thumbs follow
            // CanResizeVertical, and the left and right thumbs follow CanResizeHorizontal. These
            // flags are plain getters, so the bindings only refresh when RaisePropertyChanged
            // announces the flag's name.
            PART_ThumbH.SetBinding(VisibilityProperty, new Binding(CanResizeVerticalName)
            {
                Mode = BindingMode.OneWay,
                Source = this,
                Converter = Converters.ConverterBoolToVisibility
            });
            PART_ThumbG.SetBinding(VisibilityProperty, new Binding(CanResizeHorizontalName)
            {
                Mode = BindingMode.OneWay,
                Source = this,
                Converter = Converters.ConverterBoolToVisibility
            });
            PART_ThumbB.SetBinding(VisibilityProperty, new Binding(CanResizeVerticalName)
            {
                Mode = BindingMode.OneWay,
                Source = this,
                Converter = Converters.ConverterBoolToVisibility
            });
            PART_ThumbD.SetBinding(VisibilityProperty, new Binding(CanResizeHorizontalName)
            {
                Mode = BindingMode.OneWay,
                Source = this,
                Converter = Converters.ConverterBoolToVisibility
            });
            // Binding Multi
            var multiBind = new MultiBinding
            {
                Mode = BindingMode.OneWay,
                Converter = Converters.ConverterBoolToVisibility,
            };
            // Corner thumbs pass both flags to the converter. The same MultiBinding instance is
            // applied to all four corners, since one binding description can serve several
            // targets.
            multiBind.Bindings.Add(new Binding(CanResizeHorizontalName) { Source = this });
            multiBind.Bindings.Add(new Binding(CanResizeVerticalName) { Source = this });
            PART_ThumbHG.SetBinding(VisibilityProperty, multiBind);
            PART_ThumbHD.SetBinding(VisibilityProperty, multiBind);
            PART_ThumbBD.SetBinding(VisibilityProperty, multiBind);
            PART_ThumbBG.SetBinding(VisibilityProperty, multiBind);
            // Events
            PART_ThumbH.DragStarted += OnThumbDragStarted;
            // Every thumb sets IsEnCoursDeplacement on drag start and clears it on drag
            // completion, whichever edge or corner is dragged.
            PART_ThumbHD.DragStarted += OnThumbDragStarted;
            PART_ThumbD.DragStarted += OnThumbDragStarted;
            PART_ThumbBD.DragStarted += OnThumbDragStarted;
            PART_ThumbB.DragStarted += OnThumbDragStarted;
            PART_ThumbBG.DragStarted += OnThumbDragStarted;
            PART_ThumbHG.DragStarted += OnThumbDragStarted;
            PART_ThumbG.DragStarted += OnThumbDragStarted;
            PART_ThumbH.DragCompleted += OnThumbDragCompleted;
            PART_ThumbHD.DragCompleted += OnThumbDragCompleted;
            PART_ThumbD.DragCompleted += OnThumbDragCompleted;
            PART_ThumbBD.DragCompleted += OnThumbDragCompleted;
            PART_ThumbB.DragCompleted += OnThumbDragCompleted;
            PART_ThumbBG.DragCompleted += OnThumbDragCompleted;
            PART_ThumbHG.DragCompleted += OnThumbDragCompleted;
            PART_ThumbG.DragCompleted += OnThumbDragCompleted;
            // Suffix mapping as wired here: H is top, B is bottom, G is left and D is right. Two
            // letters mean a corner, which applies both resizes.
            PART_ThumbH.DragDelta += OnThumbTopDragDelta;
            PART_ThumbHD.DragDelta += OnThumbTopRightDragDelta;
            PART_ThumbD.DragDelta += OnThumbRightDragDelta;
            PART_ThumbBD.DragDelta += OnThumbBottomRightDragDelta;
            PART_ThumbB.DragDelta += OnThumbBottomDragDelta;
            PART_ThumbBG.DragDelta += OnThumbBottomLeftDragDelta;
            PART_ThumbHG.DragDelta += OnThumbTopLeftDragDelta;
            PART_ThumbG.DragDelta += OnThumbLeftDragDelta;

            // Drag/drop setup only happens when the owning list box is templated by a
            // TableSelectorControl. Outside one, no manager is created here.
            if (parentListBox.TemplatedParent is TableSelectorControl)
            {
                // L'item est contenu dans une jointure
                if (DropJointureManager != null)
                {
                    // Reuses an existing manager by pointing it at the parent's current preview
                    // target instead of replacing it.
                    if (dropManager == null)
                    {
                        // Drop manager doit surligner les décorateurs qu'on survole avec la mousse pdt le DnD
                        dropManager = new DropManagerPreview<ListViewItem>(GetTreeView(), parentListBox.DroppablePreview);
                    }
                    else
                    {
                        dropManager.SetDroppable(parentListBox.DroppablePreview);
                    }
                }
                // On peut faire autre chose que déplacer la table dans SA jointure. Necessite un container mais en théorie il y en a un grâce au DataContext
                if (DataContext is IConteneurDraggable)
                {
                    // Needs the tree view found above. FabriqueDragManager receives the data
                    // context as the generic draggable container.
                    if (dragManager == null)
                    {
                        dragManager = FabriqueDragManager.Create(GetTreeView(), DataContext as IConteneurDraggable<ChampBaseTableBaseVM>, EnumComposant.MultipleSelectionTreeView);
                    }
                    else
                    {
                        dragManager.Draggable = DataContext as IConteneurDraggable<ChampBaseTableBaseVM>;
                    }
                }
            }
        }

        /// <summary>
        /// When a press lands on the menu or a thumb of an unselected item, OnMouseDown is called
        /// directly so the item gets selected first. A Thumb handles its own mouse-down, so the
        /// bubbling event would not otherwise reach the item. Already-selected items skip this
        /// step.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            if (e.Source is MenuSandwich || e.Source is Thumb)
            {
                if (!IsSelected)
                {
                    OnMouseDown(e);
                }
            }
        }

        /// <summary>
        /// Handler registered on the tree view in OnApplyTemplate. Setting Cancel keeps each
        /// realized container alive instead of letting virtualization discard it.
        /// </summary>
        private static void OnCleanUpVirtualizedItem(object e, CleanUpVirtualizedItemEventArgs n) => n.Cancel = true;

        /// <summary>
        /// Gives a newly attached TableVM an initial position. Other data context types, and null,
        /// are ignored.
        /// </summary>
        private void OnDataContextChanged(object e, DependencyPropertyChangedEventArgs n)
        {
            TableVM tvm = n.NewValue as TableVM;
            if (tvm != null)
            {
                // A null Haut counts as 0 before the optional reserve below.
                int h = tvm.Haut.GetValueOrDefault();
                // Reserves 150 more in the height passed to FindFreeSlot when HasHaut() is true. A
                // Haut of 200 searches for a slot of 350.
                if (tvm.HasHaut())
                {
                    h = h + 150;
                }
                // Only a table with no Gauche value is placed. One that already has a left
                // position keeps it, whatever its top position is.
                if (tvm.Gauche == null)
                {
                    var r = parentListBox.FindFreeSlot(tvm.Hauteur, h, tvm.HasHaut());
                    // The int casts truncate toward zero. For example, a slot at (12.7, 40.2) is
                    // placed at (12, 40).
                    tvm.Placer(((int)r.X), ((int)r.Y));
                }
            }
        }

        private void OnThumbDragStarted(object e, DragStartedEventArgs n) => IsEnCoursDeplacement = true;

        private void OnThumbDragCompleted(object e, DragCompletedEventArgs n) => IsEnCoursDeplacement = false;

        /// <summary>
        /// The new height is the old height minus the vertical change, but never below the thumb's
        /// desired height. The item's canvas top then moves by the growth, so the bottom edge stays
        /// put. For example, height 200 at top 100 dragged by -30 gives height 230 at top 70. If
        /// height 20 is dragged by +15 with a thumb desired height of 10, it is clamped to 10 and
        /// the top moves down by 10.
        /// </summary>
        private void ResizeTop(FrameworkElement e, Thumb n, DragDeltaEventArgs y)
        {
            var d = e.Height;
            var h = Math.Max(e.Height - y.VerticalChange, n.DesiredSize.Height);
            e.Height = h;
            var t = Canvas.GetTop(this);
            Canvas.SetTop(this, t - (h - d));
        }

        /// <summary>
        /// Horizontal counterpart of ResizeTop. It keeps the right edge fixed by shifting the
        /// canvas left position by however much the width changed.
        /// </summary>
        private void ResizeLeft(FrameworkElement e, Thumb n, DragDeltaEventArgs y)
        {
            var d = e.Width;
            var w = Math.Max(e.Width - y.HorizontalChange, n.DesiredSize.Width);
            e.Width = w;
            var t = Canvas.GetLeft(this);
            Canvas.SetLeft(this, t - (w - d));
        }

        /// <summary>
        /// Only the height changes, clamped to the thumb's desired height. The canvas position
        /// stays the same, so the top edge stays fixed.
        /// </summary>
        private void ResizeBottom(FrameworkElement e, Thumb n, DragDeltaEventArgs y) => e.Height = Math.Max(y.VerticalChange + e.Height, n.DesiredSize.Height);

        /// <summary>
        /// Width plus the horizontal change, never below the thumb's desired width. The left edge
        /// stays fixed.
        /// </summary>
        private void ResizeRight(FrameworkElement e, Thumb n, DragDeltaEventArgs y) => e.Width = Math.Max(e.Width + y.HorizontalChange, n.DesiredSize.Width);

        private void OnThumbTopDragDelta(object e, DragDeltaEventArgs n)
        {
            var y = e as Thumb;
            // A border still in auto size has a NaN Width or Height, and Math.Max returns NaN when
            // given NaN. Fixing an explicit size first is what lets the subtraction and clamping
            // in the resize methods work.
            EnsureExplicitSize(border);
            ResizeTop(border, y, n);
        }

        private void OnThumbLeftDragDelta(object e, DragDeltaEventArgs n)
        {
            var y = e as Thumb;
            EnsureExplicitSize(border);
            ResizeLeft(border, y, n);
        }
        private void OnThumbBottomDragDelta(object e, DragDeltaEventArgs n)
        {
            var y = e as Thumb;
            EnsureExplicitSize(border);
            ResizeBottom(border, y, n);
        }
        private void OnThumbRightDragDelta(object e, DragDeltaEventArgs n)
        {
            var y = e as Thumb;
            EnsureExplicitSize(border);
            ResizeRight(border, y, n);
        }
        private void OnThumbBottomRightDragDelta(object e, DragDeltaEventArgs n)
        {
            var y = e as Thumb;
            EnsureExplicitSize(border);
            // Corner handlers apply both single-edge resizes with the same drag delta. Each resize
            // reads the dimension it changes, so the order of the two calls does not affect the
            // result.
            ResizeBottom(border, y, n);
            ResizeRight(border, y, n);
        }
        private void OnThumbBottomLeftDragDelta(object e, DragDeltaEventArgs n)
        {
            var y = e as Thumb;
            EnsureExplicitSize(border);
            ResizeBottom(border, y, n);
            ResizeLeft(border, y, n);
        }
        private void OnThumbTopRightDragDelta(object e, DragDeltaEventArgs n)
        {
            var y = e as Thumb;
            EnsureExplicitSize(border);
            ResizeTop(border, y, n);
            ResizeRight(border, y, n);
        }
        private void OnThumbTopLeftDragDelta(object e, DragDeltaEventArgs n)
        {
            var y = e as Thumb;
            EnsureExplicitSize(border);
            ResizeTop(border, y, n);
            ResizeLeft(border, y, n);
        }

        /// <summary>
        /// Replaces an automatic (NaN) Width or Height with the size from the last measure pass.
        /// Equals is used because NaN equals itself through Equals, while == with NaN is always
        /// false.
        /// </summary>
        private static void EnsureExplicitSize(FrameworkElement e)
        {
            if (e.Width.Equals(double.NaN))
            {
                e.Width = e.DesiredSize.Width;
            }
            if (e.Height.Equals(double.NaN))
            {
                e.Height = e.DesiredSize.Height;
            }
        }

        /// <summary>
        /// Returns the tree view container for a field, or the nearest ancestor's container when an
        /// ancestor is collapsed. It recurses to the root, then walks down through each expanded
        /// level, falling back to the parent container when the child has no container yet. For
        /// example, if field C sits under B under A and B is collapsed, B's container is returned.
        /// It returns null when there is no tree view or the root item has no container.
        /// </summary>
        internal TreeViewItem FindItemContainer(IChampArbre e)
        {
            if (e.Parent != null)
            {
                TreeViewItem t = FindItemContainer(e.Parent);
                return t == null ? (TreeViewItem)null : t.IsExpanded ? t.ItemContainerGenerator.ContainerFromItem(e) as TreeViewItem ?? t : t;
            }
            else
            {
                if (GetTreeView() != null)
                {
                    return GetTreeView().ItemContainerGenerator.ContainerFromItem(e) as TreeViewItem;
                }
                return null;
            }
        }

        /// <summary>
        /// Same lock-free compare-and-swap subscription loop as AddChangedHandler, applied to the
        /// INotifyPropertyChanged event.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler n = propertyChanged;
                PropertyChangedEventHandler y;
                do
                {
                    y = n;
                    var combined = (PropertyChangedEventHandler)Delegate.Combine(y, value);
                    n = Interlocked.CompareExchange(ref propertyChanged, combined, y);
                }
                while (n != y);
            }
            remove
            {
                PropertyChangedEventHandler n = propertyChanged;
                PropertyChangedEventHandler y;
                do
                {
                    y = n;
                    var remaining = (PropertyChangedEventHandler)Delegate.Remove(y, value);
                    n = Interlocked.CompareExchange(ref propertyChanged, remaining, y);
                }
                while (n != y);
            }
        }

        private PropertyChangedEventHandler propertyChanged;
        /// <summary>
        /// Calls to this method are dropped unless DEBUG is defined. It only looks up the named
        /// property through TypeDescriptor.
        /// </summary>
        [Conditional("DEBUG")]
        [DebuggerStepThrough]
        private void VerifyPropertyName(string e)
        {
            _ = TypeDescriptor.GetProperties(this)[e];
        }

        /// <summary>
        /// Raised by hand for the computed properties (the AvecNan sizes, the CanResize flags, the
        /// labels and the pictograms). None of these is a dependency property, so bindings on them
        /// refresh only through this event.
        /// </summary>
        private void RaisePropertyChanged(string e) => propertyChanged?.Invoke(this, new PropertyChangedEventArgs(e));

        private static readonly string TitreName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(a => a.Titre);
        /// <summary>
        /// The title defaults to "Table" until something sets or binds it.
        /// </summary>
        public static readonly DependencyProperty TitreProperty = DependencyProperty.Register(TitreName, typeof(string), typeof(DraggableResizableItem), new UIPropertyMetadata("Table"));

        public string Titre
        {
            get => (string)GetValue(TitreProperty);
            set => SetValue(TitreProperty, value);
        }

        private static readonly string ChampsName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(a => a.Champs);
        public static readonly DependencyProperty ChampsProperty = DependencyProperty.Register(ChampsName, typeof(IList), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public IList Champs
        {
            get => (IList)GetValue(ChampsProperty);
            set => SetValue(ChampsProperty, value);
        }

        private static readonly string SelecteurName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(a => a.Selecteur);
        public static readonly DependencyProperty SelecteurProperty = DependencyProperty.Register(SelecteurName, typeof(ISelecteur), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ISelecteur Selecteur
        {
            get => (ISelecteur)GetValue(SelecteurProperty);
            set => SetValue(SelecteurProperty, value);
        }

        private static readonly string LargeurName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(a => a.Largeur);
        /// <summary>
        /// Defaults to 10. Every change is copied into LargeurAvecNan, whose setter decides whether
        /// the stored width follows.
        /// </summary>
        public static readonly DependencyProperty LargeurProperty = DependencyProperty.Register(LargeurName, typeof(double), typeof(DraggableResizableItem), new UIPropertyMetadata(10d, OnLargeurChanged));

        public double Largeur
        {
            get => (double)GetValue(LargeurProperty);
            set => SetValue(LargeurProperty, value);
        }

        /// <summary>
        /// Writes through the LargeurAvecNan setter. That setter may assign the same value back to
        /// Largeur, which triggers no further change callback, so the two cannot loop.
        /// </summary>
        private static void OnLargeurChanged(DependencyObject e, DependencyPropertyChangedEventArgs n) => ((DraggableResizableItem)e).LargeurAvecNan = ((DraggableResizableItem)e).Largeur;

        private static readonly string HauteurName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(a => a.Hauteur);
        /// <summary>
        /// Defaults to 10. Changes are copied into HauteurAvecNan the same way Largeur feeds
        /// LargeurAvecNan.
        /// </summary>
        public static readonly DependencyProperty HauteurProperty = DependencyProperty.Register(HauteurName, typeof(double), typeof(DraggableResizableItem), new UIPropertyMetadata(10d, OnHauteurChanged));

        public double Hauteur
        {
            get => (double)GetValue(HauteurProperty);
            set => SetValue(HauteurProperty, value);
        }

        private static void OnHauteurChanged(DependencyObject e, DependencyPropertyChangedEventArgs n) => ((DraggableResizableItem)e).HauteurAvecNan = ((DraggableResizableItem)e).Hauteur;

        public static readonly string IsDeplacableName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(a => a.IsDeplacable);
        /// <summary>
        /// Defaults to true. The change callback re-announces every computed property that reads
        /// it.
        /// </summary>
        public static readonly DependencyProperty IsDeplacableProperty = DependencyProperty.Register(IsDeplacableName, typeof(bool), typeof(DraggableResizableItem), new UIPropertyMetadata(true, OnIsDeplacableChanged));

        public bool IsDeplacable
        {
            get => (bool)GetValue(IsDeplacableProperty);
            set => SetValue(IsDeplacableProperty, value);
        }

        /// <summary>
        /// Without these notifications, thumb visibility and the lock label and pictogram would
        /// keep showing the old state, because they read IsDeplacable through plain getters.
        /// </summary>
        private static void OnIsDeplacableChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
        {
            DraggableResizableItem treeViewItem = (DraggableResizableItem)e;
            treeViewItem.RaisePropertyChanged(DraggableResizableItem.CanResizeVerticalName);
            treeViewItem.RaisePropertyChanged(DraggableResizableItem.CanResizeHorizontalName);
            treeViewItem.RaisePropertyChanged(DraggableResizableItem.IsDeplacablePictoName);
            treeViewItem.RaisePropertyChanged(DraggableResizableItem.IsDeplacableLibelleName);
        }

        public static readonly string IsDeplacableLibelleName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(a => a.IsDeplacableLibelle);

        public string IsDeplacableLibelle
        {
            get
            {
                // The label names the action available: lock while the item is movable, unlock
                // otherwise.
                return IsDeplacable ? Traduction.rs_VerrouillerLaPosition : Traduction.rs_DeverrouillerLaPosition;
            }
        }

        public static readonly string IsDeplacablePictoName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(x => x.IsDeplacablePicto);

        public ControlTemplate IsDeplacablePicto
        {
            get
            {
                // Picked from the same flag as the label. The `as` cast yields null if the
                // dictionary entry is not a ControlTemplate.
                return IsDeplacable ? ResourceImagesVectorielles.DictionaryVectoriels[ImagesPath.DeverrouillerLaPosition] as ControlTemplate : ResourceImagesVectorielles.DictionaryVectoriels[ImagesPath.VerrouillerLaPosition] as ControlTemplate;
            }
        }

        /// <summary>
        /// Read by CanToggleAutoSize: while true, the double-click gesture cannot change
        /// IsAutoSize.
        /// </summary>
        public bool IsVerrouilled
        {
            get => (bool)GetValue(IsVerrouilledProperty);
            set => SetValue(IsVerrouilledProperty, value);
        }

        private static readonly string IsVerrouilledName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.IsVerrouilled);
        public static readonly DependencyProperty IsVerrouilledProperty = DependencyProperty.Register(IsVerrouilledName, typeof(bool), typeof(DraggableResizableItem), new UIPropertyMetadata(false));

        public bool IsOuvert
        {
            get => (bool)GetValue(IsOuvertProperty);
            set => SetValue(IsOuvertProperty, value);
        }

        public static readonly string IsOuvertName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(x => x.IsOuvert);
        /// <summary>
        /// Defaults to true. While false, HauteurAvecNan reports NaN and vertical resizing is off.
        /// </summary>
        public static readonly DependencyProperty IsOuvertProperty = DependencyProperty.Register(IsOuvertName, typeof(bool), typeof(DraggableResizableItem), new UIPropertyMetadata(true, OnIsOuvertChanged));

        private static void OnIsOuvertChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
        {
            DraggableResizableItem boite = (DraggableResizableItem)e;
            boite.RaisePropertyChanged(DraggableResizableItem.HauteurAvecNanName);
            boite.RaisePropertyChanged(DraggableResizableItem.CanResizeVerticalName);
        }

        public bool IsAutoSize
        {
            get => (bool)GetValue(IsAutoSizeProperty);
            set => SetValue(IsAutoSizeProperty, value);
        }

        public static readonly string IsAutoSizeName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(x => x.IsAutoSize);
        /// <summary>
        /// Defaults to true, so a new item starts in auto size. Its LargeurAvecNan and
        /// HauteurAvecNan report NaN until this is switched off.
        /// </summary>
        public static readonly DependencyProperty IsAutoSizeProperty = DependencyProperty.Register(IsAutoSizeName, typeof(bool), typeof(DraggableResizableItem), new UIPropertyMetadata(true, OnIsAutoSizeChanged));

        /// <summary>
        /// Auto size feeds both AvecNan sizes, both resize flags and the label and pictogram, so
        /// all six are announced together.
        /// </summary>
        private static void OnIsAutoSizeChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
        {
            DraggableResizableItem boite = (DraggableResizableItem)e;
            boite.RaisePropertyChanged(DraggableResizableItem.LargeurAvecNanName);
            boite.RaisePropertyChanged(DraggableResizableItem.HauteurAvecNanName);
            boite.RaisePropertyChanged(DraggableResizableItem.CanResizeHorizontalName);
            boite.RaisePropertyChanged(DraggableResizableItem.CanResizeVerticalName);
            boite.RaisePropertyChanged(DraggableResizableItem.IsAutoSizeLibelleName);
            boite.RaisePropertyChanged(DraggableResizableItem.IsAutoSizePictoName);
        }

        public static readonly string IsAutoSizeLibelleName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(x => x.IsAutoSizeLibelle);

        public string IsAutoSizeLibelle
        {
            get
            {
                // The label names the action offered: return to the initial size while
                // auto-sizing, adapt the size otherwise.
                return IsAutoSize ? Traduction.rs_TailleInitiale : Traduction.rs_AdapterLaTaille;
            }
        }

        public static readonly string IsAutoSizePictoName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(x => x.IsAutoSizePicto);

        public ControlTemplate IsAutoSizePicto
        {
            get
            {
                return IsAutoSize ? ResourceImagesVectorielles.DictionaryVectoriels[ImagesPath.TailleInitiale] as ControlTemplate : ResourceImagesVectorielles.DictionaryVectoriels[ImagesPath.AdapterLaTaille] as ControlTemplate;
            }
        }

        public bool IsEnCoursDeplacement
        {
            get => (bool)GetValue(IsEnCoursDeplacementProperty);
            set => SetValue(IsEnCoursDeplacementProperty, value);
        }

        public static readonly string IsEnCoursDeplacementName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(usc => usc.IsEnCoursDeplacement);
        /// <summary>
        /// Set and cleared only by the thumb drag handlers in the code shown.
        /// </summary>
        public static readonly DependencyProperty IsEnCoursDeplacementProperty = DependencyProperty.Register(IsEnCoursDeplacementName, typeof(bool), typeof(DraggableResizableItem), new UIPropertyMetadata(false));

        public bool IsTableHerited
        {
            get => (bool)GetValue(IsTableHeritedProperty);
            set => SetValue(IsTableHeritedProperty, value);
        }

        private static readonly string IsTableHeritedName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.IsTableHerited);

        public static readonly DependencyProperty IsTableHeritedProperty = DependencyProperty.Register(IsTableHeritedName, typeof(bool), typeof(DraggableResizableItem), new UIPropertyMetadata(false));

        public string LibelleTaille
        {
            get => (string)GetValue(LibelleTailleProperty);
            set => SetValue(LibelleTailleProperty, value);
        }

        private static readonly string LibelleTailleName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.LibelleTaille);

        public static readonly DependencyProperty LibelleTailleProperty = DependencyProperty.Register(LibelleTailleName, typeof(string), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ICommand AncrerLibererTableCommand
        {
            get => (ICommand)GetValue(AncrerLibererTableCommandProperty);
            set => SetValue(AncrerLibererTableCommandProperty, value);
        }

        private static readonly string AncrerLibererTableCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.AncrerLibererTableCommand);
        public static readonly DependencyProperty AncrerLibererTableCommandProperty = DependencyProperty.Register(AncrerLibererTableCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public string AncrerLibererTableLibelle
        {
            get => (string)GetValue(AncrerLibererTableLibelleProperty);
            set => SetValue(AncrerLibererTableLibelleProperty, value);
        }

        private static readonly string AncrerLibererTableLibelleName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.AncrerLibererTableLibelle);
        public static readonly DependencyProperty AncrerLibererTableLibelleProperty = DependencyProperty.Register(AncrerLibererTableLibelleName, typeof(string), typeof(DraggableResizableItem), new PropertyMetadata());

        public ICommand AliasserCommand
        {
            get => (ICommand)GetValue(AliasserCommandProperty);
            set => SetValue(AliasserCommandProperty, value);
        }

        private static readonly string AliasserCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.AliasserCommand);
        /// <summary>
        /// The change callback turns a newly assigned command into an F2 shortcut on the item.
        /// </summary>
        public static readonly DependencyProperty AliasserCommandProperty = DependencyProperty.Register(AliasserCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata(null, OnAliasserCommandChanged));

        private static void OnAliasserCommandChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
        {
            var c = e as DraggableResizableItem;
            if (c?.AliasserCommand != null)
            {
                // The key binding holds the command instance current at this moment. Assigning
                // null adds nothing.
                c.InputBindings.Add(new InputBinding(c.AliasserCommand, new KeyGesture(Key.F2)));
            }
        }

        public ICommand NomTableCommand
        {
            get => (ICommand)GetValue(NomTableCommandProperty);
            set => SetValue(NomTableCommandProperty, value);
        }

        private static readonly string NomTableCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.NomTableCommand);
        public static readonly DependencyProperty NomTableCommandProperty = DependencyProperty.Register(NomTableCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ICommand VoirValeurChampCommand
        {
            get => (ICommand)GetValue(VoirValeurChampCommandProperty);
            set => SetValue(VoirValeurChampCommandProperty, value);
        }

        private static readonly string VoirValeurChampCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.VoirValeurChampCommand);
        public static readonly DependencyProperty VoirValeurChampCommandProperty = DependencyProperty.Register(VoirValeurChampCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ICommand TrierLesChampsCommand
        {
            get => (ICommand)GetValue(TrierLesChampsCommandProperty);
            set => SetValue(TrierLesChampsCommandProperty, value);
        }

        private static readonly string TrierLesChampsCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.TrierLesChampsCommand);
        public static readonly DependencyProperty TrierLesChampsCommandProperty = DependencyProperty.Register(TrierLesChampsCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ICommand ChangerSourceCommand
        {
            get => (ICommand)GetValue(ChangerSourceCommandProperty);
            set => SetValue(ChangerSourceCommandProperty, value);
        }

        private static readonly string ChangerSourceCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.ChangerSourceCommand);
        public static readonly DependencyProperty ChangerSourceCommandProperty = DependencyProperty.Register(ChangerSourceCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ICommand ActualiserChampTableCommand
        {
            get => (ICommand)GetValue(ActualiserChampTableCommandProperty);
            set => SetValue(ActualiserChampTableCommandProperty, value);
        }

        private static readonly string ActualiserChampTableCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(_ => _.ActualiserChampTableCommand);
        public static readonly DependencyProperty ActualiserChampTableCommandProperty = DependencyProperty.Register(ActualiserChampTableCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ICommand SupprimerCommand
        {
            get => (ICommand)GetValue(SupprimerCommandProperty);
            set => SetValue(SupprimerCommandProperty, value);
        }

        private static readonly string SupprimerCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(a => a.SupprimerCommand);
        public static readonly DependencyProperty SupprimerCommandProperty = DependencyProperty.Register(SupprimerCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ICommand OuvrirModeleSourceCommand
        {
            get => (ICommand)GetValue(OuvrirModeleSourceCommandProperty);
            set => SetValue(OuvrirModeleSourceCommandProperty, value);
        }

        private static readonly string OuvrirModeleSourceCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.OuvrirModeleSourceCommand);
        public static readonly DependencyProperty OuvrirModeleSourceCommandProperty = DependencyProperty.Register(OuvrirModeleSourceCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ICommand SelectionnerToutCommand
        {
            get => (ICommand)GetValue(SelectionnerToutCommandProperty);
            set => SetValue(SelectionnerToutCommandProperty, value);
        }

        private static readonly string SelectionnerToutCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(a => a.SelectionnerToutCommand);
        public static readonly DependencyProperty SelectionnerToutCommandProperty = DependencyProperty.Register(SelectionnerToutCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata(null, OnSelectionnerToutCommandChanged));

        private static void OnSelectionnerToutCommandChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
        {
            var i = e as DraggableResizableItem;
            if (i?.SelectionnerToutCommand != null)
            {
                // Ctrl+A runs the command that was assigned when this callback fired.
                i.InputBindings.Add(new KeyBinding(i.SelectionnerToutCommand, Key.A, ModifierKeys.Control));
            }
        }

        public ICommand DeselectionnerToutCommand
        {
            get => (ICommand)GetValue(DeselectionnerToutCommandProperty);
            set => SetValue(DeselectionnerToutCommandProperty, value);
        }

        private static readonly string DeselectionnerToutCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(a => a.DeselectionnerToutCommand);
        public static readonly DependencyProperty DeselectionnerToutCommandProperty = DependencyProperty.Register(DeselectionnerToutCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public ICommand VoirDonneeTableCommand
        {
            get => (ICommand)GetValue(VoirDonneeTableCommandProperty);
            set => SetValue(VoirDonneeTableCommandProperty, value);
        }

        private static readonly string VoirDonneeTableCommandName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.VoirDonneeTableCommand);
        public static readonly DependencyProperty VoirDonneeTableCommandProperty = DependencyProperty.Register(VoirDonneeTableCommandName, typeof(ICommand), typeof(DraggableResizableItem), new UIPropertyMetadata());

        public IConteneurDroppable DropJointureManager
        {
            get => (IConteneurDroppable)GetValue(DropJointureManagerProperty);
            set => SetValue(DropJointureManagerProperty, value);
        }

        private static readonly string DropJointureManagerName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(_ => _.DropJointureManager);
        /// <summary>
        /// The change callback builds or refreshes the drop manager, but only after the template
        /// has provided a tree view.
        /// </summary>
        public static readonly DependencyProperty DropJointureManagerProperty = DependencyProperty.Register(DropJointureManagerName, typeof(IConteneurDroppable), typeof(DraggableResizableItem), new UIPropertyMetadata(null, OnDropJointureManagerChanged));

        /// <summary>
        /// Unlike OnApplyTemplate, this path does not check for a TableSelectorControl parent. When
        /// it runs first, it creates a DropItemsControlManager rather than a DropManagerPreview.
        /// </summary>
        private static void OnDropJointureManagerChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
        {
            var i = e as DraggableResizableItem;
            if (i != null && i.DropJointureManager != null && i.GetTreeView() != null)
            {
                if (i.dropManager == null)
                {
                    i.dropManager = new DropItemsControlManager<ListViewItem>(i.GetTreeView(), i.parentListBox.DroppablePreview);
                }
                else
                {
                    i.dropManager.SetDroppable(i.parentListBox.DroppablePreview);
                }
            }
        }

        public IConteneurDraggable DragJointureManager
        {
            get => (IConteneurDraggable)GetValue(DragJointureManagerProperty);
            set => SetValue(DragJointureManagerProperty, value);
        }

        private static readonly string DragJointureManagerName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(y => y.DragJointureManager);
        public static readonly DependencyProperty DragJointureManagerProperty = DependencyProperty.Register(DragJointureManagerName, typeof(IConteneurDraggable), typeof(DraggableResizableItem), new UIPropertyMetadata(null, OnDragJointureManagerChanged));

        /// <summary>
        /// The new property value only acts as a trigger: the draggable passed to the manager is
        /// always the item's DataContext, and nothing happens unless that DataContext is an
        /// IConteneurDraggable and the tree view exists.
        /// </summary>
        private static void OnDragJointureManagerChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
        {
            var i = e as DraggableResizableItem;
            if (i != null && i.DataContext is IConteneurDraggable && i.GetTreeView() != null)
            {
                if (i.dragManager == null)
                {
                    i.dragManager = FabriqueDragManager.Create(i.GetTreeView(), i.DataContext as IConteneurDraggable<ChampBaseTableBaseVM>, EnumComposant.MultipleSelectionTreeView);
                }
                else
                {
                    i.dragManager.Draggable = i.DataContext as IConteneurDraggable<ChampBaseTableBaseVM>;
                }
            }
        }

        public IElementBringIntoView ElementIntoView
        {
            get => (IElementBringIntoView)GetValue(ElementIntoViewProperty);
            set => SetValue(ElementIntoViewProperty, value);
        }

        private static readonly string ElementIntoViewName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(x => x.ElementIntoView);
        /// <summary>
        /// Bound one-way in OnApplyTemplate to the data context's property named by
        /// TableVM.ElementIntoViewPropertyName.
        /// </summary>
        public static readonly DependencyProperty ElementIntoViewProperty = DependencyProperty.Register(ElementIntoViewName, typeof(IElementBringIntoView), typeof(DraggableResizableItem), new UIPropertyMetadata());

        /// <summary>
        /// Stored width. It starts at 0, and a magnitude below 0.1 counts as not yet set in the
        /// setter.
        /// </summary>
        private double largeurAvecNan = 0d;
        public double LargeurAvecNan
        {
            // Reports NaN in auto size and the stored width otherwise, so a size kept while
            // auto-sizing reappears when auto size is switched off.
            get => IsAutoSize ? double.NaN : largeurAvecNan;
            set
            {
                // This reads as (not NaN and not auto size) or (stored value near 0). For example,
                // in auto size with 0 stored, writing 300 is accepted because nothing is set yet.
                // A later 400 is refused, since auto size is on and 300 is not near 0. Either way,
                // listeners are notified.
                if (!double.IsNaN(value) && !IsAutoSize || Math.Abs(largeurAvecNan) < 0.1)
                {
                    largeurAvecNan = value;
                    // Pushes the accepted value back to Largeur. When it already equals Largeur,
                    // no change callback fires, which ends the round trip.
                    Largeur = largeurAvecNan;
                }
                RaisePropertyChanged(LargeurAvecNanName);
            }
        }
        private static readonly string LargeurAvecNanName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(_ => _.LargeurAvecNan);

        private double hauteurAvecNan = 0d;
        public double HauteurAvecNan
        {
            // Also NaN while the item is closed, in addition to auto size.
            get => IsAutoSize || !IsOuvert ? double.NaN : hauteurAvecNan;
            set
            {
                // Same rule as LargeurAvecNan, with the extra condition that the item must be open
                // for a non-initial value to be stored.
                if (!double.IsNaN(value) && IsOuvert && !IsAutoSize || Math.Abs(hauteurAvecNan) < 0.1)
                {
                    hauteurAvecNan = value;
                    Hauteur = hauteurAvecNan;
                }
                RaisePropertyChanged(HauteurAvecNanName);
            }
        }
        private static readonly string HauteurAvecNanName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(_ => _.HauteurAvecNan);

        /// <summary>
        /// Announced from the callbacks of IsAutoSize, IsOuvert and IsDeplacable, the three values
        /// it reads. Drives the top and bottom thumbs and, together with CanResizeHorizontal, the
        /// corners.
        /// </summary>
        public bool CanResizeVertical => !IsAutoSize && IsOuvert && IsDeplacable;
        public static readonly string CanResizeVerticalName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(_ => _.CanResizeVertical);

        /// <summary>
        /// Does not depend on IsOuvert, so a closed item can still be widened. Announced from the
        /// IsAutoSize and IsDeplacable callbacks.
        /// </summary>
        public bool CanResizeHorizontal => !IsAutoSize && IsDeplacable;
        public static readonly string CanResizeHorizontalName = ReflexionHelper<DraggableResizableItem>.GetNomMembreAvecAjout(_ => _.CanResizeHorizontal);

        public bool IsFocus
        {
            get => (bool)GetValue(IsFocusProperty);
            set => SetValue(IsFocusProperty, value);
        }

        private static readonly string IsFocusName = ReflexionHelper<DraggableResizableItem>.GetNomMembreSansAjout(uvat => uvat.IsFocus);
        /// <summary>
        /// Only a change to true moves keyboard focus here. To refocus, the value has to go back to
        /// false first, because setting true again raises no change.
        /// </summary>
        public static readonly DependencyProperty IsFocusProperty = DependencyProperty.Register(IsFocusName, typeof(bool), typeof(DraggableResizableItem), new UIPropertyMetadata(false, OnIsFocusChanged));

        private static void OnIsFocusChanged(DependencyObject e, DependencyPropertyChangedEventArgs n)
        {
            if ((bool)n.NewValue)
            {
                ((DraggableResizableItem)e).SetFocus();
            }
        }
        private void SetFocus() => GalroVik.RUI.Helper.FocusHelper.MyFocus(this);

        private void ToggleAutoSize() => IsAutoSize = !IsAutoSize;
        /// <summary>
        /// Locking the item blocks the double-click toggle only. IsAutoSize can still be set
        /// directly.
        /// </summary>
        private bool CanToggleAutoSize() => !IsVerrouilled;
    }
}
