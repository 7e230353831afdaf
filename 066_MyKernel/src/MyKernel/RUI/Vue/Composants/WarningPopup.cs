/*
 * Shows a warning inside a popup that follows a placement target and reacts to the state of that
 * target's window. When the template is applied, the popup part is found by name and given an
 * Opened handler, and the window holding PlacementTarget gets handlers for moving, resizing,
 * activation, deactivation and state changes. Those window handlers drive CanPopupBeOpened: it is
 * held off while the window is inactive and pulsed off then on while it is active. Each time the
 * popup opens, its child is centred on the target by rewriting VerticalOffset or HorizontalOffset,
 * depending on Placement.
 */
namespace MyKernel.RUI.Vue.Composants
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using MyCore.FW.Helper;
    using MyCore.FW.Classe;

    [ComplexType]
    [TemplatePart(Name = nameof(PART_Popup), Type = typeof(Popup))]
    public sealed class WarningPopup : Warning
    {
        /// <summary>
        /// Popup found in the template under this field's name; it stays null when the template has
        /// no such part, and then no Opened handler is attached.
        /// </summary>
        Popup PART_Popup;

        #region PlacementProperty

        /// <summary>
        /// Defaults to Bottom, which makes the Opened handler centre the popup horizontally.
        /// </summary>
        public static readonly DependencyProperty PlacementProperty = DependencyProperty.Register(ReflexionHelper<WarningPopup>.GetNomMembreSansAjout(w => w.Placement), typeof(PlacementMode), typeof(WarningPopup), new UIPropertyMetadata(PlacementMode.Bottom));

        public PlacementMode Placement
        {
            get { return (PlacementMode)GetValue(PlacementProperty); }
            set { SetValue(PlacementProperty, value); }
        }

        #endregion

        #region PlacementTargetProperty

        public static readonly DependencyProperty PlacementTargetProperty = DependencyProperty.Register(ReflexionHelper<WarningPopup>.GetNomMembreSansAjout(w => w.PlacementTarget), typeof(UIElement), typeof(WarningPopup), new UIPropertyMetadata(null));

        public UIElement PlacementTarget
        {
            get { return (UIElement)GetValue(PlacementTargetProperty); }
            set { SetValue(PlacementTargetProperty, value); }
        }

        #endregion

        #region VerticalOffsetProperty

        public static readonly DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(ReflexionHelper<WarningPopup>.GetNomMembreSansAjout(w => w.VerticalOffset), typeof(double), typeof(WarningPopup), new UIPropertyMetadata(0.0));

        public double VerticalOffset
        {
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
        }

        #endregion

        #region HorizontalOffsetProperty

        public static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(ReflexionHelper<WarningPopup>.GetNomMembreSansAjout(w => w.HorizontalOffset), typeof(double), typeof(WarningPopup), new UIPropertyMetadata(0.0));

        public double HorizontalOffset
        {
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
        }

        #endregion

        #region CanPopupBeOpenedProperty

        /// <summary>
        /// Starts false; within this class only the parent window handler writes it.
        /// </summary>
        public static readonly DependencyProperty CanPopupBeOpenedProperty = DependencyProperty.Register(ReflexionHelper<WarningPopup>.GetNomMembreSansAjout(w => w.CanPopupBeOpened), typeof(bool), typeof(WarningPopup), new UIPropertyMetadata(false));

        public bool CanPopupBeOpened
        {
            get { return (bool)GetValue(CanPopupBeOpenedProperty); }
            set { SetValue(CanPopupBeOpenedProperty, value); }
        }

        #endregion

        public WarningPopup()
        {
            
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The part is looked up again on each template application, so a new template replaces
            // the reference.
            this.PART_Popup = this.Template.FindName(nameof(PART_Popup), this) as Popup;

            if (this.PART_Popup != null)
            {
                this.PART_Popup.Opened += PART_Popup_Opened;
            }

            // Window handlers are only attached when PlacementTarget is already set, and already
            // inside a window, at the moment the template is applied; a target set later gets no
            // window handlers.
            Window parentWindow = this.PlacementTarget != null ? Window.GetWindow(this.PlacementTarget) : null;
            if (parentWindow != null)
            {
                parentWindow.LocationChanged += ParentWindow_FocusableChanged;
                parentWindow.SizeChanged += ParentWindow_FocusableChanged;
                parentWindow.Deactivated += ParentWindow_FocusableChanged;
                parentWindow.Activated += ParentWindow_FocusableChanged;
                parentWindow.StateChanged += ParentWindow_FocusableChanged;
                // Called once by hand so CanPopupBeOpened matches the window's current activation
                // before any window event arrives; the null event arguments are never read.
                ParentWindow_FocusableChanged(parentWindow, null);
            }
        }

        private void ParentWindow_FocusableChanged(object sender, EventArgs e)
        {
            Window win = (Window)sender;
            // While the window is active, writing false then true makes the value change even when
            // it was already true, so anything bound to it sees it go off and back on after each
            // move, resize, activation or state change.
            if (win.IsActive)
            {
                this.CanPopupBeOpened = false;
                this.CanPopupBeOpened = true;
            }
            else
            {
                this.CanPopupBeOpened = false;
            }
        }

        /// <summary>
        /// Centres the popup's child against the placement target along the axis the placement
        /// leaves free; it is reached only through the Opened handler, so PART_Popup is set when it
        /// runs.
        /// </summary>
        private void MyWarningChilPopup_FocusableChanged()
        {
            FrameworkElement parentPlacement = this.PlacementTarget as FrameworkElement;
            if(parentPlacement != null)
            {
                FrameworkElement child = this.PART_Popup.Child as FrameworkElement;
                if(child != null)
                {
                    // Only Left, Right, Top and Bottom are handled; any other placement leaves
                    // both offsets as they are.
                    if(this.Placement.IsIn(PlacementMode.Left, PlacementMode.Right))
                    {
                        // Example: a target 40 high and a child 20 high give (40 - 20) / 2 = 10; a
                        // child taller than the target gives a negative offset.
                        this.VerticalOffset = (parentPlacement.ActualHeight - child.ActualHeight) / 2;
                    }
                    else if(this.Placement.IsIn(PlacementMode.Top, PlacementMode.Bottom))
                    {
                        this.HorizontalOffset = (parentPlacement.ActualWidth - child.ActualWidth) / 2;
                    }
                }
            }
        }

        private void PART_Popup_Opened(object sender, EventArgs e)
        {
            this.MyWarningChilPopup_FocusableChanged();
        }
    }
}
