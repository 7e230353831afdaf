/*
 * Shows a ToasterVM in a templated popup that places itself near the bottom-right corner of its
 * target and closes itself after a set time. When the template is applied, the control hooks the
 * close button and the popup, and each opening of the popup starts a fresh one-shot timer of
 * DureeOuverture milliseconds. The timer's expiry and a click on the close button both end in
 * FermerPopup, reached through MyAppDispatcherHelper. FermerPopup closes the toast by clearing
 * IsPopupOuverte on the ToasterVM, not by touching the popup. The other dependency properties
 * carry placement, colours and close-button visibility.
 */
using System;
using System.Linq.Expressions;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using MyCore.FW.Helper;
using GalroVik.RUI.Helper;
using GalroVik.RUI.Vue.Resources;
using MyKernel.RUI.VueModele;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// OnApplyTemplate looks these parts up by these exact names. A template that lacks either part
    /// loses only that part's behaviour, because each lookup is null-checked.
    /// </summary>
    [TemplatePart(Name = "PART_popup", Type = typeof(Popup))]
    [TemplatePart(Name = "PART_btnClose", Type = typeof(Button))]
    public sealed class Toaster: Control
    {
        /// <summary>
        /// Set in OnApplyTemplate. It stays null when the template has no PART_popup, and then
        /// neither custom placement nor the auto-close timer is wired.
        /// </summary>
        private Popup popupToast;

        /// <summary>
        /// Holds PART_btnClose; its Click closes the toast at once through FermeturePopup.
        /// </summary>
        private Button btnRelancer;

        #region Properties

        /// <summary>
        /// One-shot timer for the current opening of the popup. It is replaced on every Opened
        /// event, so only the latest countdown keeps running.
        /// </summary>
        private Timer timer;

        #region Toast

        /// <summary>
        /// The registration name comes from ReflexionHelper applied to the property lambda. Static
        /// field initializers run in textual order, so this field must stay above ToastProperty,
        /// which reads it during registration.
        /// </summary>
        private static readonly string cToast = ReflexionHelper<Toaster>.GetNomMembreAvecAjout<ToasterVM>(o => o.Toast);

        public static readonly DependencyProperty ToastProperty =
        DependencyProperty.Register(
            cToast,                                                                 // Name
            typeof(ToasterVM),                                                      // PropertyType
            typeof(Toaster));                                                       // OwnerType

        /// <summary>
        /// Its IsPopupOuverte flag is what FermerPopup clears. There is no default, so it is null
        /// until set or bound, and closing then does nothing.
        /// </summary>
        public ToasterVM Toast
        {
            get => (ToasterVM)GetValue(ToastProperty);
            set => SetValue(ToastProperty, value);
        }
        #endregion

        #region Placement
        /// <summary>
        /// Defaults to Custom, the Popup mode that positions through a CustomPopupPlacementCallback
        /// such as GererEmplacementPopup.
        /// </summary>
        private static readonly string cPlacement = ReflexionHelper<Toaster>.GetNomMembreSansAjout<PlacementMode>(o => o.Placement);
        public static readonly DependencyProperty PlacementProperty =
          DependencyProperty.Register(
              cPlacement,                                                                      // Name
              typeof(PlacementMode),                                                           // PropertyType
              typeof(Toaster),                                                                 // OwnerType
              new UIPropertyMetadata(PlacementMode.Custom));

        public PlacementMode Placement
        {
            get => (PlacementMode)GetValue(PlacementProperty);
            set => SetValue(PlacementProperty, value);
        }
        #endregion

        #region PlacementTarget
        private static readonly string cPlacementTarget = ReflexionHelper<Toaster>.GetNomMembreSansAjout<UIElement>(o => o.PlacementTarget);
        public static readonly DependencyProperty PlacementTargetProperty =
            DependencyProperty.Register(
                cPlacementTarget,                                                                  // Name
                typeof(UIElement),                                                                 // PropertyType
                typeof(Toaster),                                                                   // OwnerType
                new UIPropertyMetadata(null));

        public UIElement PlacementTarget
        {
            get => (UIElement)GetValue(PlacementTargetProperty);
            set => SetValue(PlacementTargetProperty, value);
        }
        #endregion

        #region BackGroundColor

        private static readonly string cBackGroundColor = ReflexionHelper<Toaster>.GetNomMembreSansAjout<Brush>(o => o.BackGroundColor);

        public static readonly DependencyProperty BackGroundColorProperty =
            DependencyProperty.Register(
                cBackGroundColor,                                                              // Name
                typeof(Brush),                                                                 // PropertyType
                typeof(Toaster),                                                               // OwnerType
                new UIPropertyMetadata(CouleursProduit.RibbonComponentIsMouseOver));

        public Brush BackGroundColor
        {
            get => (Brush)GetValue(BackGroundColorProperty);
            set => SetValue(BackGroundColorProperty, value);
        }
        #endregion

        #region ForegroundColor

        private static readonly string cForegroundColor = ReflexionHelper<Toaster>.GetNomMembreSansAjout<Brush>(o => o.ForegroundColor);

        public static readonly DependencyProperty ForegroundColorProperty =
            DependencyProperty.Register(
                cForegroundColor,                                                // Name
                typeof(Brush),                                                   // PropertyType
                typeof(Toaster),                                                 // OwnerType
                new UIPropertyMetadata(CouleursProduit.SolidColorBrushProduit));

        public Brush ForegroundColor
        {
            get => (Brush)GetValue(ForegroundColorProperty);
            set => SetValue(ForegroundColorProperty, value);
        }
        #endregion

        #region BorderColor

        private static readonly string cBorderColor = ReflexionHelper<Toaster>.GetNomMembreSansAjout<Brush>(o => o.BorderColor);

        public static readonly DependencyProperty BorderColorProperty =
            DependencyProperty.Register(
                cBorderColor,                                                   // Name
                typeof(Brush),                                                  // PropertyType
                typeof(Toaster),                                                // OwnerType
                new UIPropertyMetadata(CouleursProduit.SolidColorBrushProduit));

        public Brush BorderColor
        {
            get => (Brush)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
        #endregion

        #region DureeOuverture

        /// <summary>
        /// The same ordering rule applies to each name field and the registration that follows it.
        /// </summary>
        private static readonly string cDureeOuverture = ReflexionHelper<Toaster>.GetNomMembreSansAjout<double>(o => o.DureeOuverture);

        /// <summary>
        /// The value is in milliseconds and is passed to the Timer constructor. The default 5000.0
        /// keeps a toast open for five seconds, and zero or a negative value makes that constructor
        /// throw ArgumentException when the popup opens.
        /// </summary>
        public static readonly DependencyProperty DureeOuvertureProperty =
            DependencyProperty.Register(
                cDureeOuverture,                                                                // Name
                typeof(double),                                                                 // PropertyType
                typeof(Toaster),                                                                // OwnerType
                new UIPropertyMetadata(5000.0));

        public double DureeOuverture
        {
            get => (double)GetValue(DureeOuvertureProperty);
            set => SetValue(DureeOuvertureProperty, value);
        }
        #endregion

        #region ForgroundCloseColor

        private static readonly string cForgroundCloseColor = ReflexionHelper<Toaster>.GetNomMembreSansAjout<Brush>(o => o.ForgroundCloseColor);

        public static readonly DependencyProperty ForgroundCloseColorProperty =
            DependencyProperty.Register(
                cForgroundCloseColor,                                                           // Name
                typeof(Brush),                                                                  // PropertyType
                typeof(Toaster),                                                                // OwnerType
                new UIPropertyMetadata(CouleursProduit.SolidColorBrushProduit));

        public Brush ForgroundCloseColor
        {
            get => (Brush)GetValue(ForgroundCloseColorProperty);
            set => SetValue(ForgroundCloseColorProperty, value);
        }
        #endregion

        #region IsShowBtnClose

        private static readonly string cIsShowBtnClose = ReflexionHelper<Toaster>.GetNomMembreSansAjout<bool>(o => o.IsShowBtnClose);

        /// <summary>
        /// Defaults to true, so the close button is shown unless a caller turns it off.
        /// </summary>
        public static readonly DependencyProperty IsShowBtnCloseProperty =
            DependencyProperty.Register(
                cIsShowBtnClose,                                                             // Name
                typeof(bool),                                                                // PropertyType
                typeof(Toaster),                                                             // OwnerType
                new UIPropertyMetadata(true));

        public bool IsShowBtnClose
        {
            get => (bool)GetValue(IsShowBtnCloseProperty);
            set => SetValue(IsShowBtnCloseProperty, value);
        }

        #endregion
        #endregion

        /// <summary>
        /// Runs each time a template is applied. Each part is optional and is looked up by name in
        /// the current template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            btnRelancer = Template.FindName("PART_btnClose", this) as Button;
            if (btnRelancer != null)
            {
                btnRelancer.Click += FermeturePopup;
            }

            popupToast = Template.FindName("PART_popup", this) as Popup;
            if (popupToast != null)
            {
                // The popup calls this callback only when its Placement is Custom.
                popupToast.CustomPopupPlacementCallback += GererEmplacementPopup;
                // Opened, rather than IsOpen changes on the view model, starts the countdown, so
                // the timer runs only once the popup is actually shown.
                popupToast.Opened += DemarrageTimer;
            }
        }

        /// <summary>
        /// Puts the popup's top-left corner so that its bottom-right corner sits 20 units inside
        /// the target's bottom-right corner; the offset point is ignored. With an 800 by 600 target
        /// and a 300 by 100 popup, the corner is at (480, 480). PopupPrimaryAxis.None gives the
        /// popup no preferred axis to shift along if it goes off screen.
        /// </summary>
        private static CustomPopupPlacement[] GererEmplacementPopup(Size popupSize, Size targetSize, Point point)
        {
            var point2 = new Point(targetSize.Width - popupSize.Width - 20, targetSize.Height - popupSize.Height - 20);
            CustomPopupPlacement[] place = new CustomPopupPlacement[]
                {
                    new CustomPopupPlacement(point2, PopupPrimaryAxis.None)
                };
            return place;
        }

        /// <summary>
        /// Each opening restarts the countdown from the full DureeOuverture, even if a previous
        /// countdown was still running.
        /// </summary>
        private void DemarrageTimer(object sender, EventArgs e)
        {
            DeclenchementFermeturePopup();
        }

        private void FermeturePopup(object sender, RoutedEventArgs e)
        {
            // Goes through the same dispatcher path as the timer's expiry. The null arguments are
            // harmless because that overload ignores them.
            DeclenchementFermeturePopup(null, null);
        }

        /// <summary>
        /// With no SynchronizingObject set, System.Timers.Timer raises Elapsed on a thread-pool
        /// thread. The close is therefore handed to MyAppDispatcherHelper.Invoquer with
        /// DispatcherPriority.Send, instead of being done directly on that thread.
        /// </summary>
        private void DeclenchementFermeturePopup(object sender, ElapsedEventArgs e)
        {
            MyAppDispatcherHelper.Invoquer(FermerPopup, DispatcherPriority.Send);
        }

        /// <summary>
        /// Stops and drops any running timer before creating a new one, so two countdowns never
        /// both end in FermerPopup for one opening. AutoReset = false makes the new timer fire
        /// once.
        /// </summary>
        private void DeclenchementFermeturePopup()
        {
            //Si le timer existe je l'arrete pour le supprimer
            if (timer != null)
            {
                timer.Stop();
                timer = null;
            }

            //Génération du nouveau timer
            timer = new Timer(DureeOuverture)
            {
                AutoReset = false
            };

            //Si le timer fini on appelle la methode pour fermer le popup
            timer.Elapsed += DeclenchementFermeturePopup;

            //Puis on le démarre
            timer.Start();
        }

        /// <summary>
        /// Closes by clearing the view model flag only.
        /// </summary>
        private void FermerPopup()
        {
            if (Toast != null)
            {
                Toast.IsPopupOuverte = false;
            }
        }
    }

}
