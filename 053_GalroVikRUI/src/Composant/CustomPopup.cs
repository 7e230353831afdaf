/*
 * Wraps a templated WPF Popup in a ContentControl, and IsOpen is the one switch that every handler
 * flips. OnApplyTemplate wires everything once the template exists: the target button's Click, the
 * PART_popup events, the close button and, when StaysOpen is set, the target's visibility and the
 * host window's move, resize and deactivation. It then raises PopupLoaded. Once the popup is
 * shown, PopupOpened measures screen positions to record in FinalPlacement the side it really
 * landed on. CustomPopupCallBackMethod offers four candidate positions ordered by Placement.
 */
namespace GalroVik.RUI.Composant
{
    using System;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using GalroVik.RUI.Helper;
    using System.Linq.Expressions;
    using MyCore.FW.Helper;

    /// <summary>
    /// Greater flexibility over the standard WPF Popup / PopupSilverlight Popup
    /// </summary>
    [TemplatePart(Name = "PART_popup", Type = typeof(System.Windows.Controls.Primitives.Popup))]
    [TemplatePart(Name = "PART_btnClose", Type = typeof(System.Windows.Controls.Button))]
    public sealed class CustomPopup : ContentControl
    {
        /// <summary>
        /// Lock-free add and remove: each accessor reads the delegate, builds the combined or
        /// reduced one and stores it with CompareExchange only if no other thread replaced it
        /// meanwhile. Otherwise it retries from the value it found. The event is raised once, at
        /// the end of OnApplyTemplate, with the inner popup as sender.
        /// </summary>
        public event EventHandler PopupLoaded
        {
            add
            {
                EventHandler oldHandler;
                EventHandler newHandler;
                var startValue = this.popupLoaded;
                do
                {
                    oldHandler = startValue;
                    newHandler = (EventHandler)Delegate.Combine(oldHandler, value);
                    startValue = Interlocked.CompareExchange(ref this.popupLoaded, newHandler, oldHandler);
                }
                while ((object)startValue != (object)oldHandler);
            }
            remove
            {
                EventHandler oldHandler;
                EventHandler newHandler;
                var startValue = this.popupLoaded;
                do
                {
                    oldHandler = startValue;
                    // Removing a handler that was never added leaves the delegate as it was, so
                    // the exchange succeeds on the first pass.
                    newHandler = (EventHandler)Delegate.Remove(oldHandler, value);
                    startValue = Interlocked.CompareExchange(ref this.popupLoaded, newHandler, oldHandler);
                }
                while ((object)startValue != (object)oldHandler);
            }
        }

        #region Title Property

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register(nameof(Title), typeof(string), typeof(CustomPopup),
               new PropertyMetadata(null)
            );

        #endregion

        #region PlacementTarget Property

        /// <summary>
        /// If this is a Button and OpenOnTargetClick is true, its Click is hooked. With StaysOpen
        /// it must be non-null, since its IsVisibleChanged is subscribed.
        /// </summary>
        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        public static readonly DependencyProperty PlacementTargetProperty =
            DependencyProperty.RegisterAttached(nameof(PlacementTarget), typeof(UIElement), typeof(CustomPopup),
               new PropertyMetadata(null)
            );

        #endregion

        #region Placement Property

        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        public static readonly DependencyProperty PlacementProperty =
            DependencyProperty.Register(nameof(Placement), typeof(PlacementMode), typeof(CustomPopup),
               new PropertyMetadata(PlacementMode.Bottom)
            );

        #endregion

        #region FinalPlacement Property

        /// <summary>
        /// Side the popup actually ended up on, set by PopupOpened from measured positions. It can
        /// differ from Placement when WPF falls back to another candidate.
        /// </summary>
        public PlacementMode FinalPlacement
        {
            get { return (PlacementMode)GetValue(FinalPlacementProperty); }
            set { SetValue(FinalPlacementProperty, value); }
        }

        public static readonly DependencyProperty FinalPlacementProperty =
            DependencyProperty.Register(nameof(FinalPlacement), typeof(PlacementMode), typeof(CustomPopup),
               new PropertyMetadata(PlacementMode.Absolute)
            );

        #endregion

        #region IsOpen Property

        private EventHandler popupLoaded;

        /// <summary>
        /// Invoked with this control as sender each time IsOpen changes to true.
        /// </summary>
        internal EventHandler popupOuvert;

        /// <summary>
        /// Cached PART_popup. When the template lacks it, the opened and closed handlers are never
        /// attached.
        /// </summary>
        private Popup popup;

        /// <summary>
        /// WPF calls this only on real value changes, so setting true while already open does not
        /// invoke popupOuvert again, and closing invokes nothing.
        /// </summary>
        private static void OnIsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var cp = d as CustomPopup;
            if (cp != null)
            {
                if ((bool)e.NewValue)
                {
                    cp.popupOuvert?.Invoke(d, EventArgs.Empty);
                }
            }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public static readonly DependencyProperty IsOpenProperty =
           DependencyProperty.Register(nameof(IsOpen), typeof(bool), typeof(CustomPopup),
                  new PropertyMetadata(false, OnIsOpenChanged)
    );

        #endregion

        #region StaysOpen Property

        /// <summary>
        /// Also read when the popup opens and closes, to switch hit testing on the hosting window.
        /// </summary>
        public bool StaysOpen
        {
            get { return (bool)GetValue(StaysOpenProperty); }
            set { SetValue(StaysOpenProperty, value); }
        }

        public static readonly DependencyProperty StaysOpenProperty =
            DependencyProperty.Register(nameof(StaysOpen), typeof(bool), typeof(CustomPopup),
               new PropertyMetadata(false)
            );

        #endregion

        #region OpenOnTargetClick Property

        public bool OpenOnTargetClick
        {
            get { return (bool)GetValue(OpenOnTargetClickProperty); }
            set { SetValue(OpenOnTargetClickProperty, value); }
        }

        public static readonly DependencyProperty OpenOnTargetClickProperty =
            DependencyProperty.Register(nameof(OpenOnTargetClick), typeof(bool), typeof(CustomPopup),
               new PropertyMetadata(true)
            );

        #endregion

        #region IsShowFleche Property

        public bool IsShowFleche
        {
            get { return (bool)GetValue(IsShowFlecheProperty); }
            set { SetValue(IsShowFlecheProperty, value); }
        }

        public static readonly DependencyProperty IsShowFlecheProperty =
            DependencyProperty.Register(nameof(IsShowFleche), typeof(bool), typeof(CustomPopup),
               new PropertyMetadata(true)
            );

        #endregion

        #region IsShowPopupTitre Property

        public bool IsShowPopupTitre
        {
            get { return (bool)GetValue(IsShowPopupTitreProperty); }
            set { SetValue(IsShowPopupTitreProperty, value); }
        }

        public static readonly DependencyProperty IsShowPopupTitreProperty =
            DependencyProperty.Register(nameof(IsShowPopupTitre), typeof(bool), typeof(CustomPopup),
               new PropertyMetadata(false)
            );

        #endregion

        #region IsShowButtonClose Property

        public bool IsShowButtonClose
        {
            get { return (bool)GetValue(IsShowButtonCloseProperty); }
            set { SetValue(IsShowButtonCloseProperty, value); }
        }

        public static readonly DependencyProperty IsShowButtonCloseProperty =
            DependencyProperty.Register(nameof(IsShowButtonClose), typeof(bool), typeof(CustomPopup),
               new PropertyMetadata(false)
            );

        #endregion

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (this.OpenOnTargetClick)
            {
                if (this.PlacementTarget is Button btnTarget)
                {
                    btnTarget.Click += this.OnButtonClick;
                }
            }

            // Set before the PART_popup lookup, so FinalPlacement starts from Placement even when
            // the template has no popup part.
            this.FinalPlacement = this.Placement;

            this.popup = base.Template.FindName("PART_popup", this) as Popup;
            if (this.popup == null)
            {
                // Without the popup part, nothing below runs: there is no close button wiring, no
                // StaysOpen hook and no PopupLoaded.
                return;
            }

            // WPF consults this callback only when the popup's Placement is Custom, and this class
            // leaves that to the template.
            this.popup.CustomPopupPlacementCallback = this.CustomPopupCallBackMethod;

            this.popup.Opened += this.PopupOpened;
            this.popup.Closed += this.PopupClosed;

            // Evenement du bouton Fermer
            if (base.Template.FindName("PART_btnClose", this) is Button btnClose)
            {
                btnClose.Click += this.BtnClose_Click;
            }

            if (this.StaysOpen)
            {
                PlacementTarget.IsVisibleChanged += this.Element_IsVisibleChanged;

                Window root = Window.GetWindow(this.PlacementTarget);
                if (root != null)
                {
                    // Déplacement de la fenêtre
                    root.LocationChanged += this.Root_LocationChanged;
                    // redimensionnement de la fenêtre
                    root.SizeChanged += this.Root_LocationChanged;

                    // La fenêtre est mise en background
                    root.Deactivated += this.OnButtonClick;
                }
            }

            // The event args are null, so PopupLoaded handlers must not dereference e.
            this.OnPopupLoaded(null);
        }

        /// <summary>
        /// Restores hit testing that PopupOpened turned off while a StaysOpen popup was shown.
        /// </summary>
        private void PopupClosed(object sender, EventArgs e)
        {
            if (this.StaysOpen)
            {
                Window root = Window.GetWindow(this.popup);
                if (root != null)
                {
                    root.IsHitTestVisible = true;
                }
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.IsOpen = false;
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            this.FermerPopup();
        }

        /// <summary>
        /// The guard skips the write when the popup is already closed, so no property change is
        /// raised.
        /// </summary>
        public void FermerPopup()
        {
            if (this.IsOpen)
            {
                this.IsOpen = false;
            }
        }

        /// <summary>
        /// Handles both LocationChanged and SizeChanged of the host window. Closing and reopening
        /// makes WPF compute the position again against the moved target, and the reopen invokes
        /// popupOuvert again.
        /// </summary>
        private void Root_LocationChanged(object sender, EventArgs e)
        {
            if (!this.IsOpen)
            {
                return;
            }

            // Mise à jour de popup
            this.IsOpen = false;
            this.IsOpen = true;
        }

        /// <summary>
        /// Only closes; the target becoming visible again does not reopen the popup.
        /// </summary>
        private void Element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.IsOpen && !this.PlacementTarget.IsVisible)
            {
                this.IsOpen = false;
            }
        }

        /// <summary>
        /// Queues OuvrirPopup through MyAppDispatcherHelper.BeginInvoquer at Send priority instead
        /// of setting IsOpen inline.
        /// </summary>
        private void _Popup_Deactivated(object sender, RoutedEventArgs e)
        {
            MyAppDispatcherHelper.BeginInvoquer(this.OuvrirPopup, System.Windows.Threading.DispatcherPriority.Send);
        }

        private void OnPopupLoaded(EventArgs e)
        {
            this.popupLoaded?.Invoke(this.popup, e);
        }

        /// <summary>
        /// Returns early when the popup has no FrameworkElement target or no PART_Content. A found
        /// PART_Content must be a Grid, or the cast throws.
        /// </summary>
        private void PopupOpened(object sender, EventArgs e)
        {
            var placementTarget = this.popup?.PlacementTarget as FrameworkElement;
            if (placementTarget == null)
            {
                return;
            }

            var popupContent = (Grid)(this.popup as FrameworkElement)?.FindName("PART_Content");
            if (popupContent == null)
            {
                return;
            }

            // Recalcule la place finale de la popup.
            var offsetParent = placementTarget.PointToScreen(new Point(0, 0));
            // Both are screen coordinates of top-left corners. The tests run in order (fully
            // above, fully below, left of the target's left edge), with Right as the fallback.
            // Example: a target at Y 200 that is 30 tall, with content at Y 240, gives 240 > 230,
            // so Bottom.
            var offsetChild = popupContent.PointToScreen(new Point(0, 0));

            // si le popup est au dessus de la cible
            if (offsetChild.Y + popupContent.ActualHeight < offsetParent.Y)
            {
                this.FinalPlacement = PlacementMode.Top;
            }
            else if (offsetChild.Y > offsetParent.Y + placementTarget.ActualHeight)
            {
                this.FinalPlacement = PlacementMode.Bottom;
            }
            else if (offsetChild.X < offsetParent.X)
            {
                this.FinalPlacement = PlacementMode.Left;
            }
            else
            {
                this.FinalPlacement = PlacementMode.Right;
            }

            // While a StaysOpen popup is open, the hosting window takes no mouse hit tests;
            // PopupClosed turns them back on.
            if (this.StaysOpen)
            {
                Window root = Window.GetWindow(this.popup);
                if (root != null)
                {
                    root.IsHitTestVisible = false;
                }
            }
        }

        /// <summary>
        /// Offsets are relative to the target's top-left corner, and WPF takes the first candidate
        /// that fits on screen. For a target of 100x30 and a popup of 60x80: horizontalOffsetTop =
        /// (100-60)/2-5 = 15 and verticalOffsetTop = (30-80)/2-5 = -30. That gives left (-60,-30),
        /// right (100,-30), above (15,-90) and below (15,30).
        /// </summary>
        private CustomPopupPlacement[] CustomPopupCallBackMethod(
            Size popupSize, Size targetSize, Point offset)
        {
            // Top
            double horizontalOffsetTop = (targetSize.Width - popupSize.Width) / 2 - 5;
            double verticalOffsetTop = (targetSize.Height - popupSize.Height) / 2 - 5;

            // Positionning at left top : verticalOffset is not used
            var placement1 = new CustomPopupPlacement(
               new Point(-popupSize.Width, verticalOffsetTop),
                  PopupPrimaryAxis.None);

            // Positionning at right top : verticalOffset is not used
            var placement2 = new CustomPopupPlacement(
               new Point(targetSize.Width, verticalOffsetTop), PopupPrimaryAxis.None);

            // Positionning at top left bottom corner
            var placement3 = new CustomPopupPlacement(
               new Point(horizontalOffsetTop, -popupSize.Height - 10),
                  PopupPrimaryAxis.None);

            // Positionning at bottom left corner
            var placement4 = new CustomPopupPlacement(
                  new Point(horizontalOffsetTop, targetSize.Height),
                  PopupPrimaryAxis.None);

            // For Placement values other than the four handled, all entries stay default structs
            // at point (0,0).
            var result = new CustomPopupPlacement[4];

            // Each case lists the preferred side first, then its opposite, then the two remaining
            // sides.
            switch (this.Placement)
            {
                case PlacementMode.Left:
                    result[0] = placement1;
                    result[1] = placement2;
                    result[2] = placement3;
                    result[3] = placement4;
                    break;

                case PlacementMode.Right:
                    result[0] = placement2;
                    result[1] = placement1;
                    result[2] = placement3;
                    result[3] = placement4;
                    break;

                case PlacementMode.Top:
                    result[0] = placement3;
                    result[1] = placement4;
                    result[2] = placement1;
                    result[3] = placement2;
                    break;

                case PlacementMode.Bottom:
                    result[0] = placement4;
                    result[1] = placement3;
                    result[2] = placement1;
                    result[3] = placement2;
                    break;
            }

            return result;
        }

        private void OuvrirPopup()
        {
            this.IsOpen = true;
        }
    }
}
