/*
 * Draws a link between two tree items placed on the canvas of a CanvasListBox, as a five-point
 * path with a small three-point marker at each end and a centred label stack. Setting Champ1 or
 * Champ2 resolves the matching DraggableResizableItem through the visualiseur. It then hooks that
 * item's scroll, size, expand/collapse and selection events, and the tree view's events as well.
 * Most of these events lead to DemanderMAJLien, which merges repeated requests into a single
 * Render-priority dispatcher call to LancerMAJLien and MajLienVisibilityChanged. That method
 * recomputes the end coordinates, the sides the link leaves from, the point collections and the
 * centre. The point collections are plain CLR properties that raise PropertyChanged, unlike the
 * dependency properties above them.
 */
using MyData.RUI.Vue.Composants;
using GalroVik.FW.Diagnostics;
using MyKernel.RUI.Commun;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace App.Views
{
    [TemplatePart(Name = "PART_StackPanelCentre", Type = typeof(StackPanel))]
    [TemplatePart(Name = "PART_TransformCentreStack", Type = typeof(TranslateTransform))]
    internal sealed partial class TreeLinkItem : ListBoxItem, INotifyPropertyChanged
    {
        /// <summary>
        /// Owning CanvasListBox. It turns Champ1 and Champ2 into canvas items through FindTreeItem,
        /// gives access to the canvas and the host, and supplies the Dispatcher on which every
        /// geometry update is queued.
        /// </summary>
        private readonly CanvasListBox _visualiseur;
        /// <summary>
        /// Template parts, both null until OnApplyTemplate runs. MajLienVisibilityChanged tests
        /// _centreStack for null before moving the label.
        /// </summary>
        private StackPanel _centreStack;
        private TranslateTransform _translateTransformCentreStack;
        /// <summary>
        /// Backing delegate for the PropertyChanged event, written only through the
        /// compare-and-swap accessors below.
        /// </summary>
        private PropertyChangedEventHandler? PropertyChangedEvent;
        /// <summary>
        /// Item resolved for Champ1. It is assigned only when FindTreeItem returns non-null, so a
        /// failed lookup keeps the previous item and its handlers.
        /// </summary>
        private DraggableResizableItem? _champ1;
        /// <summary>
        /// The registration name is taken by ReflexionHelper from the Champ1 member expression
        /// rather than written as a literal, and the same pattern is used for every property below.
        /// </summary>
        private static readonly string FirstFieldName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<IChampArbre>(_ => _.Champ1);
        /// <summary>
        /// Changing this property runs OnChamp1Changed, which resolves the canvas item and wires
        /// its events.
        /// </summary>
        public static readonly DependencyProperty FirstFieldProperty = DependencyProperty.Register(FirstFieldName, typeof(IChampArbre), typeof(TreeLinkItem), new UIPropertyMetadata(null, OnChamp1Changed));
        private DraggableResizableItem? _champ2;
        private static readonly string SecondFieldName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<IChampArbre>(_ => _.Champ2);
        public static readonly DependencyProperty SecondFieldProperty = DependencyProperty.Register(SecondFieldName, typeof(IChampArbre), typeof(TreeLinkItem), new UIPropertyMetadata(null, OnChamp2Changed));
        public static readonly string LinkColorName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreAvecAjout<Brush>(_ => _.Couleur);
        /// <summary>
        /// Link brush, black unless set.
        /// </summary>
        public static readonly DependencyProperty LinkColorProperty = DependencyProperty.Register(LinkColorName, typeof(Brush), typeof(TreeLinkItem), new UIPropertyMetadata(Brushes.Black));
        public static readonly string IsVirtualLinkName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreAvecAjout<bool>(_ => _.IsLienVirtuel);
        public static readonly DependencyProperty IsVirtualLinkProperty = DependencyProperty.Register(IsVirtualLinkName, typeof(bool), typeof(TreeLinkItem), new UIPropertyMetadata(false));
        private static readonly string IsExternal1Name = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreAvecAjout<bool>(_ => _.IsExterne1);
        /// <summary>
        /// A change to IsExterne1 or IsExterne2 schedules a recompute, because the flag moves the
        /// end point and turns the end marker around.
        /// </summary>
        public static readonly DependencyProperty IsExternal1Property = DependencyProperty.Register(IsExternal1Name, typeof(bool), typeof(TreeLinkItem), new PropertyMetadata(false, OnPropriétéIsExterne1Changed));
        private static readonly string IsExternal2Name = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreAvecAjout<bool>(_ => _.IsExterne2);
        public static readonly DependencyProperty IsExternal2Property = DependencyProperty.Register(IsExternal2Name, typeof(bool), typeof(TreeLinkItem), new PropertyMetadata(false, OnPropriétéIsExterne2Changed));
        private static readonly string IsFilterVisibleName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<bool>(_ => _.IsFiltreVisible);
        /// <summary>
        /// Changing IsFiltreVisible also schedules a recompute.
        /// </summary>
        public static readonly DependencyProperty IsFilterVisibleProperty = DependencyProperty.Register(IsFilterVisibleName, typeof(bool), typeof(TreeLinkItem), new PropertyMetadata(false, OnIsFiltreVisibleChanged));
        private static readonly string FilterTextName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<string>(_ => _.TexteFiltre);
        /// <summary>
        /// The filter text, the commands, the rules and the multi-query flag have no change
        /// callback, so setting them never recomputes the link geometry.
        /// </summary>
        public static readonly DependencyProperty FilterTextProperty = DependencyProperty.Register(FilterTextName, typeof(string), typeof(TreeLinkItem), new PropertyMetadata(null));
        private static readonly string JoinPropertiesCommandName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<ICommand>(_ => _.ProprietesJointureCommand);
        public static readonly DependencyProperty JoinPropertiesCommandProperty = DependencyProperty.Register(JoinPropertiesCommandName, typeof(ICommand), typeof(TreeLinkItem), new UIPropertyMetadata(null));
        private static readonly string VerifyJoinCommandName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<ICommand>(_ => _.VerifierJointureCommand);
        public static readonly DependencyProperty VerifyJoinCommandProperty = DependencyProperty.Register(VerifyJoinCommandName, typeof(ICommand), typeof(TreeLinkItem), new PropertyMetadata(null));
        private static readonly string DeleteCommandName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<ICommand>(_ => _.SupprimerCommand);
        public static readonly DependencyProperty DeleteCommandProperty = DependencyProperty.Register(DeleteCommandName, typeof(ICommand), typeof(TreeLinkItem), new UIPropertyMetadata(null));
        private static readonly string ConvertCommandName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<ICommand>(_ => _.ConvertirCommand);
        public static readonly DependencyProperty ConvertCommandProperty = DependencyProperty.Register(ConvertCommandName, typeof(ICommand), typeof(TreeLinkItem), new UIPropertyMetadata(null));
        private static readonly string ShowMultiQueryName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<bool>(_ => _.IsAfficherMultiRequete);
        public static readonly DependencyProperty ShowMultiQueryProperty = DependencyProperty.Register(ShowMultiQueryName, typeof(bool), typeof(TreeLinkItem), new UIPropertyMetadata(false));
        private static readonly string JoinRuleName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<MyKernel.RUI.VueModele.RegleBase>(_ => _.RegleJointure);
        public static readonly DependencyProperty JoinRuleProperty = DependencyProperty.Register(JoinRuleName, typeof(MyKernel.RUI.VueModele.RegleBase), typeof(TreeLinkItem), new UIPropertyMetadata(null));
        private static readonly string DifferentTypeInfoName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreSansAjout<MyKernel.RUI.VueModele.RegleBase>(_ => _.InformationChampTypeDifferent);
        public static readonly DependencyProperty DifferentTypeInfoProperty = DependencyProperty.Register(DifferentTypeInfoName, typeof(MyKernel.RUI.VueModele.RegleBase), typeof(TreeLinkItem), new UIPropertyMetadata(null));
        /// <summary>
        /// Names passed to NotifierPropriétéChanged when Points, PointsExterne1 or PointsExterne2
        /// is replaced.
        /// </summary>
        private static readonly string PointsName = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreAvecAjout<PointCollection>(_ => _.Points);
        private static readonly string PointsExterne1Name = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreAvecAjout<PointCollection>(_ => _.PointsExterne1);
        private static readonly string PointsExterne2Name = MyCore.FW.Helper.ReflexionHelper<TreeLinkItem>.GetNomMembreAvecAjout<PointCollection>(_ => _.PointsExterne2);
        /// <summary>
        /// True from the moment an update is queued in DemanderMAJLien until LancerMAJLien starts.
        /// While it is set, further requests are dropped, so they merge into the update already
        /// queued.
        /// </summary>
        private bool _estEnCoursRendu;

        static TreeLinkItem()
        {
            // Makes WPF look up the default style keyed on TreeLinkItem, whose template has to
            // provide the two PART_ elements.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeLinkItem), new FrameworkPropertyMetadata(typeof(TreeLinkItem)));
        }

        public TreeLinkItem(CanvasListBox visualiseur)
        {
            _visualiseur = visualiseur;
            // Updates are skipped while the link is not Visible, so the geometry is recomputed
            // when the link becomes visible again.
            IsVisibleChanged += TreeLinkItem_IsVisibleChanged;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must provide both parts, because the SizeChanged subscription below
            // dereferences _centreStack straight away.
            _centreStack = (StackPanel)Template.FindName("PART_StackPanelCentre", this);
            _translateTransformCentreStack = (TranslateTransform)Template.FindName("PART_TransformCentreStack", this);
            // When the label changes size, it has to be recentred on the centre stored by the last
            // geometry pass.
            _centreStack.SizeChanged += TreeLinkItem_SizeChanged;
        }

        private void TreeLinkItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Places the label's middle on the stored centre. For example, with a centre of (200,
            // 100) and a 60 by 20 stack, the offset is (170, 90).
            _translateTransformCentreStack.X = _centreX - _centreStack.ActualWidth / 2;
            _translateTransformCentreStack.Y = _centreY - _centreStack.ActualHeight / 2;
        }

        public event PropertyChangedEventHandler? PropertyChanged
        {
            // Lock-free add. It reads the current delegate, combines the new handler with it and
            // swaps the result in only if the field still holds what was read, retrying when
            // another thread changed it in between.
            add
            {
                PropertyChangedEventHandler handler = PropertyChangedEvent;
                PropertyChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref PropertyChangedEvent, value2, assumed);
                }
                while ((object)handler != assumed);
            }
            // Same compare-and-swap loop for removal. Delegate.Remove returns the list unchanged
            // when the handler is not in it.
            remove
            {
                PropertyChangedEventHandler handler = PropertyChangedEvent;
                PropertyChangedEventHandler assumed;
                do
                {
                    assumed = handler;
                    PropertyChangedEventHandler value2 = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref PropertyChangedEvent, value2, assumed);
                }
                while ((object)handler != assumed);
            }
        }

        private void NotifierPropriétéChanged(string propertyName)
        {
            // With no subscribers the event is not raised.
            PropertyChangedEvent?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public IChampArbre Champ1
        {
            get => (IChampArbre)GetValue(FirstFieldProperty);
            set => SetValue(FirstFieldProperty, value);
        }

        /// <summary>
        /// Wires the first end. This mirrors OnChamp2Changed, and the visibility binding and first
        /// layout are set up by whichever of the two handlers finds the other end already resolved.
        /// </summary>
        private static void OnChamp1Changed(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            TreeLinkItem lien = (TreeLinkItem)sender;
            // When the field has no item on the canvas, nothing changes.
            DraggableResizableItem? champ = lien._visualiseur.FindTreeItem(lien.Champ1);
            if (champ != null)
            {
                lien._champ1 = champ;
                // Changes reported by the item are forwarded to OnChampScrollChanged, which queues
                // an update at ContextIdle.
                lien._champ1.AddChangedHandler(new EventHandler(lien.OnChampScrollChanged));
                // With no tree view yet, a forced UpdateLayout gives the item a chance to build it
                // before the hooks below. The call is bracketed by ChronometreManager.Lancer and
                // Arreter.
                if (lien._champ1.GetTreeView() == null)
                {
                    ChronometreManager.Lancer(lien, nameof(OnChamp1Changed));
                    lien._champ1.UpdateLayout();
                    ChronometreManager.Arreter(lien, nameof(OnChamp1Changed));
                }
                lien._champ1.SizeChanged += lien.OnChampSizeChanged;
                // Checked again after the forced layout; if the tree view is still missing, the
                // scroll and expand/collapse hooks are skipped.
                if (lien._champ1.GetTreeView() != null)
                {
                    // Handlers registered on the tree view receive the ScrollChanged event that
                    // bubbles up from its inner ScrollViewer, and the Expanded and Collapsed
                    // events of every TreeViewItem inside it.
                    lien._champ1.GetTreeView().AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(lien.ScrollViewerSource_ScrollChanged));
                    lien._champ1.GetTreeView().AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(lien.OnArbreExpanded));
                    lien._champ1.GetTreeView().AddHandler(TreeViewItem.CollapsedEvent, new RoutedEventHandler(lien.OnArbreExpanded));
                }
                // Selecting the item brings this link to the front of the canvas.
                lien._champ1.Selected += lien.OnChampSelected;
                // Runs only once both ends are resolved. Visibility is then bound one-way to
                // IsEnCoursDeplacement on both items through ConverterBoolToVisibilityOr with
                // CollapseInvert, and a first layout is requested.
                if (lien._champ2 != null)
                {
                    MultiBinding multiBinding = new()
                    {
                        Mode = BindingMode.OneWay,
                        Converter = GalroVik.RUI.Vue.Resources.Converters.ConverterBoolToVisibilityOr,
                        ConverterParameter = GalroVik.RUI.Vue.Converters.EnumConverterVisibility.CollapseInvert
                    };
                    multiBinding.Bindings.Add(new Binding(DraggableResizableItem.IsEnCoursDeplacementName) { Source = lien._champ1 });
                    multiBinding.Bindings.Add(new Binding(DraggableResizableItem.IsEnCoursDeplacementName) { Source = lien._champ2 });
                    lien.SetBinding(VisibilityProperty, multiBinding);
                    lien.DemanderMAJLien();
                }
            }
        }

        public IChampArbre Champ2
        {
            get => (IChampArbre)GetValue(SecondFieldProperty);
            set => SetValue(SecondFieldProperty, value);
        }

        /// <summary>
        /// Wires the second end in the same steps as OnChamp1Changed. The completion check here
        /// looks at _champ1, so the order in which the two ends are set does not matter.
        /// </summary>
        private static void OnChamp2Changed(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            TreeLinkItem lien = (TreeLinkItem)sender;
            // When the field has no item on the canvas, nothing changes.
            DraggableResizableItem? champ = lien._visualiseur.FindTreeItem(lien.Champ2);
            if (champ != null)
            {
                lien._champ2 = champ;
                lien._champ2.AddChangedHandler(new EventHandler(lien.OnChampScrollChanged));
                if (lien._champ2.GetTreeView() == null)
                {
                    ChronometreManager.Lancer(lien, nameof(OnChamp2Changed));
                    lien._champ2.UpdateLayout();
                    ChronometreManager.Arreter(lien, nameof(OnChamp2Changed));
                }
                lien._champ2.SizeChanged += lien.OnChampSizeChanged;
                if (lien._champ2.GetTreeView() != null)
                {
                    lien._champ2.GetTreeView().AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler(lien.ScrollViewerSource_ScrollChanged));
                    lien._champ2.GetTreeView().AddHandler(TreeViewItem.ExpandedEvent, new RoutedEventHandler(lien.OnArbreExpanded));
                    lien._champ2.GetTreeView().AddHandler(TreeViewItem.CollapsedEvent, new RoutedEventHandler(lien.OnArbreExpanded));
                }
                lien._champ2.Selected += lien.OnChampSelected;
                // Runs only if the first end is already resolved. It builds the same visibility
                // binding and requests the first layout.
                if (lien._champ1 != null)
                {
                    MultiBinding multiBinding = new()
                    {
                        Mode = BindingMode.OneWay,
                        Converter = GalroVik.RUI.Vue.Resources.Converters.ConverterBoolToVisibilityOr,
                        ConverterParameter = GalroVik.RUI.Vue.Converters.EnumConverterVisibility.CollapseInvert
                    };
                    multiBinding.Bindings.Add(new Binding(DraggableResizableItem.IsEnCoursDeplacementName) { Source = lien._champ1 });
                    multiBinding.Bindings.Add(new Binding(DraggableResizableItem.IsEnCoursDeplacementName) { Source = lien._champ2 });
                    lien.SetBinding(VisibilityProperty, multiBinding);
                    lien.DemanderMAJLien();
                }
            }
        }

        public Brush Couleur
        {
            get => (Brush)GetValue(LinkColorProperty);
            set => SetValue(LinkColorProperty, value);
        }

        public bool IsLienVirtuel
        {
            get => (bool)GetValue(IsVirtualLinkProperty);
            set => SetValue(IsVirtualLinkProperty, value);
        }

        public bool IsExterne1
        {
            get => (bool)GetValue(IsExternal1Property);
            set => SetValue(IsExternal1Property, value);
        }

        /// <summary>
        /// Each flag callback only schedules a recompute. The flag itself is read inside
        /// MajLienVisibilityChanged.
        /// </summary>
        private static void OnPropriétéIsExterne1Changed(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TreeLinkItem)sender).DemanderMAJLien();
        }

        public bool IsExterne2
        {
            get => (bool)GetValue(IsExternal2Property);
            set => SetValue(IsExternal2Property, value);
        }

        private static void OnPropriétéIsExterne2Changed(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TreeLinkItem)sender).DemanderMAJLien();
        }

        public bool IsFiltreVisible
        {
            get => (bool)GetValue(IsFilterVisibleProperty);
            set => SetValue(IsFilterVisibleProperty, value);
        }

        private static void OnIsFiltreVisibleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((TreeLinkItem)sender).DemanderMAJLien();
        }

        public string TexteFiltre
        {
            get => (string)GetValue(FilterTextProperty);
            set => SetValue(FilterTextProperty, value);
        }

        public ICommand ProprietesJointureCommand
        {
            get => (ICommand)GetValue(JoinPropertiesCommandProperty);
            set => SetValue(JoinPropertiesCommandProperty, value);
        }

        public ICommand VerifierJointureCommand
        {
            get => (ICommand)GetValue(VerifyJoinCommandProperty);
            set => SetValue(VerifyJoinCommandProperty, value);
        }

        public ICommand SupprimerCommand
        {
            get => (ICommand)GetValue(DeleteCommandProperty);
            set => SetValue(DeleteCommandProperty, value);
        }

        public ICommand ConvertirCommand
        {
            get => (ICommand)GetValue(ConvertCommandProperty);
            set => SetValue(ConvertCommandProperty, value);
        }

        public bool IsAfficherMultiRequete
        {
            get => (bool)GetValue(ShowMultiQueryProperty);
            set => SetValue(ShowMultiQueryProperty, value);
        }

        public MyKernel.RUI.VueModele.RegleBase RegleJointure
        {
            get => (MyKernel.RUI.VueModele.RegleBase)GetValue(JoinRuleProperty);
            set => SetValue(JoinRuleProperty, value);
        }

        public MyKernel.RUI.VueModele.RegleBase InformationChampTypeDifferent
        {
            get => (MyKernel.RUI.VueModele.RegleBase)GetValue(DifferentTypeInfoProperty);
            set => SetValue(DifferentTypeInfoProperty, value);
        }

        /// <summary>
        /// End coordinates on the canvas, read-only from outside. They start at 1 and are written
        /// only by MajLienVisibilityChanged.
        /// </summary>
        public double X1 => _x1;
        private double _x1 = 1;
        public double Y1 => _y1;
        private double _y1 = 1;

        public double X2 => _x2;
        private double _x2 = 1;
        public double Y2 => _y2;
        private double _y2 = 1;
        /// <summary>
        /// Centre of the label stack, used by MajLienVisibilityChanged and by
        /// TreeLinkItem_SizeChanged.
        /// </summary>
        private double _centreX = 1;
        private double _centreY = 1;

        /// <summary>
        /// Path of five points: first end, first stub, bend point, second stub, second end.
        /// </summary>
        private PointCollection _points = new();

        public PointCollection Points
        {
            get => _points;
            // Change notification fires only when the whole collection is replaced, so each update
            // builds new collections instead of editing these.
            set
            {
                _points = value;
                NotifierPropriétéChanged(PointsName);
            }
        }

        /// <summary>
        /// Three-point marker at the first end: the tip first, then the two base corners 4 px above
        /// and below.
        /// </summary>
        private PointCollection _pointsExterne1 = new PointCollection();
        public PointCollection PointsExterne1
        {
            get => _pointsExterne1;
            set
            {
                _pointsExterne1 = value;
                NotifierPropriétéChanged(PointsExterne1Name);
            }
        }

        /// <summary>
        /// Same three-point marker for the second end.
        /// </summary>
        private PointCollection _pointsExterne2 = new PointCollection();
        public PointCollection PointsExterne2
        {
            get => _pointsExterne2;
            set
            {
                _pointsExterne2 = value;
                NotifierPropriétéChanged(PointsExterne2Name);
            }
        }

        #region Evenement

        private void OnChampSelected(object sender, RoutedEventArgs e)
        {
            // The link is brought to the front only when it is a direct child of the visualiseur's
            // canvas.
            if (_visualiseur.GetCanvas().Children.Contains(this))
                CanvasHelper.BringToFront(_visualiseur.GetCanvas(), this);
        }

        private void OnChampScrollChanged(object? sender, EventArgs e)
        {
            // Deferred to ContextIdle so the scroll or layout can settle. DemanderMAJLien then
            // queues the actual update at Render priority.
            _visualiseur.Dispatcher.BeginInvoke(new Action(DemanderMAJLien), DispatcherPriority.ContextIdle);
        }

        private void OnArbreExpanded(object sender, RoutedEventArgs e)
        {
            // Expanding or collapsing a node moves the rows, so it is handled like a scroll.
            OnChampScrollChanged(sender, e);
        }

        private void OnChampSizeChanged(object sender, SizeChangedEventArgs args)
        {
            DemanderMAJLien();
        }

        private void ScrollViewerSource_ScrollChanged(object sender, ScrollChangedEventArgs args)
        {
            // Vertical shifts of 0.05 px or less, and purely horizontal scrolls, are ignored
            // because they do not move the row an end is attached to.
            if (Math.Abs(args.VerticalChange) > (1d / 20d))
                DemanderMAJLien();
        }

        private void TreeLinkItem_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Recomputes only when the link becomes visible and both ends are resolved.
            if ((bool)e.NewValue && _champ1 != null && _champ2 != null)
                MajLienVisibilityChanged();
        }

        /// <summary>
        /// For example, five size and scroll events within one frame queue a single LancerMAJLien.
        /// </summary>
        private void DemanderMAJLien()
        {
            if (_estEnCoursRendu)
                return;
            _estEnCoursRendu = true;
            _visualiseur.Dispatcher.InvokeAsync(LancerMAJLien, DispatcherPriority.Render);
        }

        private void MajLienVisibilityChanged()
        {
            // Nothing is computed when the link is not Visible, has no DataContext, lacks an end,
            // or an end is not connected to a PresentationSource. The last geometry is then kept.
            if (Visibility != Visibility.Visible)
                return;
            if (DataContext == null)
                return;
            if (_champ1 == null || _champ2 == null)
                return;
            if (PresentationSource.FromVisual(_champ1) == null)
                return;
            if (PresentationSource.FromVisual(_champ2) == null)
                return;

            ChronometreManager.Lancer(this, nameof(MajLienVisibilityChanged));
            LinkSide relativePosition;
            // Chooses the side each end leaves from. With source 0..100 and destination 150..250,
            // 100 < 150 gives Est then Ouest. With overlapping source 0..100 and destination
            // 20..140, the left edges differ by 20 and the right edges by 40, so both ends use
            // Ouest.
            double leftSource = Canvas.GetLeft(_champ1);
            double rightSource = leftSource + _champ1.ActualWidth;
            double leftDestination = Canvas.GetLeft(_champ2);
            double rightDestination = leftDestination + _champ2.ActualWidth;
            LinkSide relativePosition2;
            double yChampDestination;
            double chronometres;
            double yChampSource;
            double result;
            double num4;
            double num3;
            double num2;
            double num;

            if (rightSource < leftDestination)
            {
                relativePosition = LinkSide.Est;
                relativePosition2 = LinkSide.Ouest;
            }
            else
            {
                if (rightDestination < leftSource)
                {
                    relativePosition = LinkSide.Ouest;
                    relativePosition2 = LinkSide.Est;
                }
                else if (Math.Abs(leftSource - leftDestination) < Math.Abs(rightSource - rightDestination))
                {
                    relativePosition = LinkSide.Ouest;
                    relativePosition2 = LinkSide.Ouest;
                }
                else
                {
                    relativePosition = LinkSide.Est;
                    relativePosition2 = LinkSide.Est;
                }
            }

            // Y1 rule: a table that is not open gives CTop+15. An open table with no container
            // found gives CTop+30 when IsAscenseurEnFin is set, or otherwise the item's bottom. A
            // found container gives its vertical middle, clamped to [CTop+30, CTop+ActualHeight].
            ITableMapping tableMapping;
            TreeViewItem treeViewItem = _champ1.FindItemContainer(Champ1);
            chronometres = _champ1.CTop;
            tableMapping = Champ1.TableMapping;
            if (!tableMapping.IsOuvert)
            {
                _y1 = chronometres + 15;
            }
            else if (treeViewItem == null)
            {
                if (_champ1.GetTreeView().IsAscenseurEnFin)
                {
                    _y1 = chronometres + 30;
                }
                else
                {
                    _y1 = chronometres + _champ1.ActualHeight;
                }
            }
            else
            {
                // Top of the row in the coordinates of the drag canvas preview element, which are
                // compared directly with CTop.
                yChampSource = treeViewItem.TransformToAncestor(_visualiseur.GetHost().GetDragCanvas().GetPreviewElement()).Transform(new Point(0, 0)).Y / 1d;
                if (tableMapping.IsOuvert)
                {
                    result = yChampSource + treeViewItem.ActualHeight / 2d;
                    // Clamp example: with CTop 100, height 200 and a row middle at 350, Y1 becomes
                    // 300. With a row middle at 110 it becomes 130.
                    if (result > chronometres + _champ1.ActualHeight)
                    {
                        _y1 = chronometres + _champ1.ActualHeight;
                    }
                    else if (result < chronometres + 30)
                    {
                        _y1 = chronometres + 30;
                    }
                    else
                    {
                        _y1 = result;
                    }
                }
            }

            // X1 sits 1 px outside the item's right edge for Est, or 1 px left of its left edge
            // otherwise. For example, CLeft 50 and width 100 with Est give 151.
            _x1 = _champ1.CLeft + ((relativePosition == LinkSide.Est) ? (_champ1.ActualWidth + 1d) : (-1d));
            TreeViewItem treeViewItem2 = _champ2.FindItemContainer(Champ2);
            chronometres = _champ2.CTop;

            // Same rule as for Y1, applied to the second end.
            if (!Champ2.TableMapping.IsOuvert)
            {
                _y2 = chronometres + 15;
            }
            else if (treeViewItem2 == null)
            {
                if (_champ2.GetTreeView().IsAscenseurEnFin)
                {
                    _y2 = chronometres + 30;
                }
                else
                {
                    _y2 = chronometres + _champ2.ActualHeight;
                }
            }
            else
            {
                yChampDestination = treeViewItem2.TransformToAncestor(_visualiseur.GetHost().GetDragCanvas().GetPreviewElement()).Transform(new Point(0, 0)).Y / 1d;

                num = yChampDestination + treeViewItem2.ActualHeight / 2d;
                if (num > chronometres + _champ2.ActualHeight)
                {
                    _y2 = chronometres + _champ2.ActualHeight;
                }
                else if (num < chronometres + 30)
                {
                    _y2 = chronometres + 30;
                }
                else
                {
                    _y2 = num;
                }
            }

            // X2 follows the same 1 px outside rule, using the second end's side.
            _x2 = _champ2.CLeft + ((relativePosition2 == LinkSide.Est) ? (_champ2.ActualWidth + 1d) : (-1d));
            // Top and bottom corners of the two end markers, 4 px above and below each end.
            double num5 = Y1 - 4.0;
            double num6 = Y1 + 4.0;
            double num7 = Y2 - 4.0;
            double num8 = Y2 + 4.0;

            double xStart;
            double xMilieu;
            double xPetitDepartFin;
            double xGrandDepartFin;
            double xMilieuCentre;
            // num4 is the first stub, 20 px out from X1 on its side, and num2 and xPetitDepartFin
            // are 4 px out. xStart, xMilieu and xGrandDepartFin do the same for the second end.
            if (relativePosition == LinkSide.Est)
            {
                num4 = X1 + 20.0;
                num2 = X1 + 4.0;
                xPetitDepartFin = X1 + 4.0;
            }
            else
            {
                num4 = X1 - 20.0;
                num2 = X1 - 4.0;
                xPetitDepartFin = X1 - 4.0;
            }
            if (relativePosition2 == LinkSide.Est)
            {
                xStart = X2 + 20.0;
                xMilieu = X2 + 4.0;
                xGrandDepartFin = X2 + 4.0;
            }
            else
            {
                xStart = X2 - 20.0;
                xMilieu = X2 - 4.0;
                xGrandDepartFin = X2 - 4.0;
            }

            //Si pas extérieur OK, sinon on reprend le x de base en ignorant le milieu
            if (IsExterne1)
            {
                // External end: the path now starts 4 px further out, and the marker base returns
                // to the original X1, so the marker points outward. For example, with Est and
                // X1=151, the tip moves from 151 to 155 and the base from 155 to 151. num4 keeps
                // its value from the original X1.
                double temp = num2;
                num2 = X1;
                xPetitDepartFin = X1;
                _x1 = temp;
            }

            //Si pas extérieur OK, sinon on reprend le x de base en ignorant le milieu
            if (IsExterne2)
            {
                // Same swap for the second end. xStart keeps its value from the original X2.
                double temp = xMilieu;
                xMilieu = X2;
                xGrandDepartFin = X2;
                _x2 = temp;
            }

            // Bend point. On opposite sides it equals the first stub at Y1. When both ends are
            // Ouest, the stub further left wins; when both are Est, the stub further right wins.
            // For example, with both Est, num4=171 and xStart=300, the bend is (300, Y1).
            if (relativePosition != relativePosition2)
            {
                num3 = num4;
                xMilieuCentre = Y1;
            }
            else if (relativePosition == LinkSide.Ouest)
            {
                if (num4 < xStart)
                {
                    num3 = num4;
                    xMilieuCentre = Y2;
                }
                else
                {
                    num3 = xStart;
                    xMilieuCentre = Y1;
                }
            }
            else if (num4 > xStart)
            {
                num3 = num4;
                xMilieuCentre = Y2;
            }
            else
            {
                num3 = xStart;
                xMilieuCentre = Y1;
            }
            Point point = new Point(X1, Y1);
            Point point2 = new Point(num4, Y1);
            Point point3 = new Point(X2, Y2);
            Point point4 = new Point(xStart, Y2);
            Point point5 = new Point(num2, num5);
            Point point6 = new Point(xPetitDepartFin, num6);
            Point point7 = new Point(xMilieu, num7);
            Point point8 = new Point(xGrandDepartFin, num8);
            Point point9 = new Point(num3, xMilieuCentre);

            // Marker order: tip, lower corner, upper corner.
            PointCollection pointCollection = new PointCollection
            {
                point,
                point6,
                point5
            };
            PointsExterne1 = pointCollection;
            PointCollection pointCollection2 = new PointCollection
            {
                point3,
                point8,
                point7
            };
            PointsExterne2 = pointCollection2;
            // Joining end, stub, bend, stub, end gives horizontal stubs linked through the bend's
            // vertical step.
            PointCollection pointCollection3 = new PointCollection
            {
                point,
                point2,
                point9,
                point4,
                point3
            };
            Points = pointCollection3;


            // When the bend sits on the first stub and at a different height from Y1, the vertical
            // step is at num4, so the label centres there. Otherwise it takes the midpoint between
            // xStart and num3: for example, 171 and 300 give 235.5.
            if (Math.Abs(num4 - num3) < 0.01 && Math.Abs(Y1 - xMilieuCentre) > 0.01)
            {
                _centreX = num4;
            }
            else
            {
                _centreX = (xStart > num3) ? num3 + (xStart - num3) / 2 : xStart + (num3 - xStart) / 2;
            }

            // Midpoint of Y1 and Y2 whichever is larger, which is (Y1+Y2)/2.
            _centreY = (Y2 > Y1) ? Y1 + (Y2 - Y1) / 2 : Y2 + (Y1 - Y2) / 2;

            // Before the template is applied the label is not moved here. TreeLinkItem_SizeChanged
            // places it from the stored centre when the stack's size changes.
            if (_centreStack != null)
            {
                _translateTransformCentreStack.X = _centreX - _centreStack.ActualWidth / 2;
                _translateTransformCentreStack.Y = _centreY - _centreStack.ActualHeight / 2;
            }
            ChronometreManager.Arreter(this, nameof(MajLienVisibilityChanged));
        }

        /// <summary>
        /// Selecting a link clears the selection of the other kind, virtual or normal, so that joins
        /// and virtual links are never selected together, as with the selection box.
        /// </summary>
        protected override void OnSelected(RoutedEventArgs e)
        {
            base.OnSelected(e);
            // GetJointurePart and GetVirtualLinkPart may return null, and then nothing is cleared.
            if (IsLienVirtuel)
                _visualiseur.GetHost().GetJointurePart()?.SelectedItems.Clear();
            else
                _visualiseur.GetHost().GetVirtualLinkPart()?.SelectedItems.Clear();

        }

        private void LancerMAJLien()
        {
            // The flag is cleared before the recompute, so a request raised during the pass queues
            // a fresh update instead of being lost.
            _estEnCoursRendu = false;
            MajLienVisibilityChanged();
        }
        #endregion
    }
}
