/*
 * Provides a WPF window base class with a custom chrome frame, its own minimize, maximize and
 * close template buttons, dependency properties for a loading state and a title colour, and
 * explicit IMyWindow accessors for position and size. The constructor checks that the subclass
 * overrides NomUniquePourSizeForm, installs a WindowChrome and subscribes to state, render and
 * application events. OnApplyTemplate wires the PART_ buttons, and OnClosing removes every
 * subscription unless the close was cancelled. The file also declares ComboBoxAttached attached
 * properties, a ColorsHelper that blends two colours, and ControlHelper routines that walk the
 * visual tree up or down to find ancestors, children, scroll viewers and DataGrid cells.
 */
using GalroVik.RUI.Helper;
using GalroVik.RUI.VueModele.Interface;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyTranslation.FW;
using GalroVik.FW.Classe;
using GalroVik.FW.Win;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Interop;

namespace GalroVik.RUI.Vue.Fenetres
{

    /// <summary>
    /// Pour gérer le maximized d'une popup ne cachant pas la barre des taches
    /// en attendant une meilleure solution
    /// </summary>
    public class MyWindow : Window, IMyWindow
    {
        #region Declarations

        /// <summary>
        /// Starting value of _HauteurTitre, which is passed with the border thickness to
        /// WindowHelper.AdapterCadreRedimensionnement.
        /// </summary>
        const int DEFAULT_TITLE_BAR_HEIGHT = 29;

        /// <summary>
        /// Border thickness and title height handed to WindowHelper.AdapterCadreRedimensionnement.
        /// They are protected so subclasses can change them, but the constructor has already used
        /// the defaults. A new value therefore only takes effect at the next adaptation: a state
        /// change, the first render or an explicit AdapterCadreRedimensionnement call.
        /// </summary>
        protected double _EpaisseurBordure = 5;
        protected double _HauteurTitre = DEFAULT_TITLE_BAR_HEIGHT;

        /// <summary>
        /// Template buttons are kept after OnApplyTemplate so that DesabonnerBoutons can detach the
        /// handlers from the same instances. Each field stays null when the template has no
        /// matching PART_ element.
        /// </summary>
        private System.Windows.Controls.Button _minimizeButton = null;
        private System.Windows.Controls.Button _maximizeButton = null;
        private System.Windows.Controls.Button _closeButton = null;
        /// <summary>
        /// Built once in the constructor, attached to this window, and exposed through
        /// MyWindowChrome.
        /// </summary>
        private readonly System.Windows.Shell.WindowChrome _MyWindowChrome;

        #endregion

        #region Constructeur

        /// <summary>
        /// Registers every dependency property of the class. For each one, an expression tree
        /// equivalent to it =&gt; it.Property is built from the getter found by its string name and
        /// passed to ReflexionHelper.GetNomMembreSansAjout, whose result becomes the registered
        /// name. The name field must be assigned before the Register call that uses it. Because the
        /// getter is looked up by a literal such as get_IsChargementEnCours, renaming a CLR
        /// property means updating that string too.
        /// </summary>
        static MyWindow()
        {
            // IsChargementEnCoursProperty
            ParameterExpression eMwIsChargementEnCoursProperty = Expression.Parameter(typeof(MyWindow), "it");
            IsChargementEnCoursPropertyName = MyCore.FW.Helper.ReflexionHelper<MyWindow>.GetNomMembreSansAjout<bool>(
                Expression.Lambda<Func<MyWindow, bool>>(Expression.Property(eMwIsChargementEnCoursProperty, typeof(MyWindow).GetMethod("get_IsChargementEnCours", new Type[] { })), eMwIsChargementEnCoursProperty));
            // Defaults to false, so a window is not in the loading state until a caller sets it.
            IsChargementEnCoursProperty = DependencyProperty.Register(IsChargementEnCoursPropertyName, typeof(bool), typeof(MyWindow), new UIPropertyMetadata(false));

            // LibelleChargementEnCoursProperty
            ParameterExpression eMwLibelleChargementEnCoursProperty = Expression.Parameter(typeof(MyWindow), "it");
            LibelleChargementEnCoursPropertyName = MyCore.FW.Helper.ReflexionHelper<MyWindow>.GetNomMembreSansAjout<string>(
                Expression.Lambda<Func<MyWindow, string>>(Expression.Property(eMwLibelleChargementEnCoursProperty, typeof(MyWindow).GetMethod("get_LibelleChargementEnCours", new Type[] { })), eMwLibelleChargementEnCoursProperty));
            // The default label comes from the translation resources, so text is shown without the
            // caller having to set it.
            LibelleChargementEnCoursProperty = DependencyProperty.Register(LibelleChargementEnCoursPropertyName, typeof(string), typeof(MyWindow), new UIPropertyMetadata(Traduction.rs_ChargementEnCours));

            // IsAfficherChargementBoutonAnnulerProperty
            ParameterExpression eMwIsAfficherChargementBoutonAnnulerProperty = Expression.Parameter(typeof(MyWindow), "it");
            IsAfficherChargementBoutonAnnulerPropertyName = MyCore.FW.Helper.ReflexionHelper<MyWindow>.GetNomMembreSansAjout<bool>(
                Expression.Lambda<Func<MyWindow, bool>>(Expression.Property(eMwIsAfficherChargementBoutonAnnulerProperty, typeof(MyWindow).GetMethod("get_IsAfficherChargementBoutonAnnuler", new Type[] { })), eMwIsAfficherChargementBoutonAnnulerProperty));
            IsAfficherChargementBoutonAnnulerProperty = DependencyProperty.Register(IsAfficherChargementBoutonAnnulerPropertyName, typeof(bool), typeof(MyWindow), new UIPropertyMetadata(false));

            // ChargementBoutonAnnulerCommandProperty
            ParameterExpression eMwChargementBoutonAnnulerCommandProperty = Expression.Parameter(typeof(MyWindow), "it");
            ChargementBoutonAnnulerCommandPropertyName = MyCore.FW.Helper.ReflexionHelper<MyWindow>.GetNomMembreSansAjout<ICommand>(
                Expression.Lambda<Func<MyWindow, ICommand>>(Expression.Property(eMwChargementBoutonAnnulerCommandProperty, typeof(MyWindow).GetMethod("get_ChargementBoutonAnnulerCommand", new Type[] { })), eMwChargementBoutonAnnulerCommandProperty));
            // Null by default. The value is only stored here, and nothing in this class invokes
            // it.
            ChargementBoutonAnnulerCommandProperty = DependencyProperty.Register(ChargementBoutonAnnulerCommandPropertyName, typeof(ICommand), typeof(MyWindow), new UIPropertyMetadata(null));

            // ChargementBoutonAnnulerCommandParameterProperty
            ParameterExpression eMwChargementBoutonAnnulerCommandParameterProperty = Expression.Parameter(typeof(MyWindow), "it");
            ChargementBoutonAnnulerCommandParameterPropertyName = MyCore.FW.Helper.ReflexionHelper<MyWindow>.GetNomMembreSansAjout<object>(
                Expression.Lambda<Func<MyWindow, object>>(Expression.Property(eMwChargementBoutonAnnulerCommandParameterProperty, typeof(MyWindow).GetMethod("get_ChargementBoutonAnnulerCommandParameter", new Type[] { })), eMwChargementBoutonAnnulerCommandParameterProperty));
            ChargementBoutonAnnulerCommandParameterProperty = DependencyProperty.Register(ChargementBoutonAnnulerCommandParameterPropertyName, typeof(object), typeof(MyWindow), new PropertyMetadata(null));

            // TitleColorProperty
            ParameterExpression eMwTitleColorProperty = Expression.Parameter(typeof(MyWindow), "it");
            TitleColorPropertyName = MyCore.FW.Helper.ReflexionHelper<MyWindow>.GetNomMembreSansAjout<Brush>(
                Expression.Lambda<Func<MyWindow, Brush>>(Expression.Property(eMwTitleColorProperty, typeof(MyWindow).GetMethod("get_TitleColor", new Type[] { })), eMwTitleColorProperty));
            // The title brush defaults to the shared Gris32Foreground resource from Couleurs.
            TitleColorProperty = DependencyProperty.Register(TitleColorPropertyName, typeof(Brush), typeof(MyWindow), new UIPropertyMetadata(RUI.Vue.Resources.Couleurs.Gris32Foreground));

            // Makes WPF look up the default style keyed by typeof(MyWindow), where a template with
            // PART_Minimize, PART_Maximize and PART_Close would be found. Without it, a subclass
            // would use the plain Window style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MyWindow), new FrameworkPropertyMetadata(typeof(MyWindow)));
        }

        public MyWindow()
            : base()
        {
            try
            {
                // Reading the property forces the check: the base getter throws InterneException,
                // so a subclass that does not override NomUniquePourSizeForm cannot be
                // constructed. The override runs before the subclass constructor body, so it must
                // not depend on fields that constructor sets.
                _ = NomUniquePourSizeForm; //validation du NomUniquePourSizeForm
            }
            catch (Exception ex)
            {
                // The error is shown to the user and then rethrown, so construction still fails
                // and the caller receives the original exception.
                GalroVik.FW.Classe.Prompt.ShowException(ex, true, null);
                throw; // app en erreur on arrete tout
            }
            #region Gestion adaptation Cadre Redimensionnement
            // https://docs.microsoft.com/en-us/windows/desktop/LearnWin32/mouse-movement
            UseLayoutRounding = true; 

            // Titre
            _MyWindowChrome = new System.Windows.Shell.WindowChrome()
            {
                CornerRadius = new CornerRadius(0),
                GlassFrameThickness = new Thickness(0, 0, 0, 1), // pour afficher bord haut fin mais avec le CaptionHeight = 30 ça bouge très légèrement
                NonClientFrameEdges = System.Windows.Shell.NonClientFrameEdges.None,
                UseAeroCaptionButtons = false
            };
            // First adaptation of the resize frame, using the default values 5 and 29. Later calls
            // come from StateChanged, ContentRendered or an explicit
            // AdapterCadreRedimensionnement.
            WindowHelper.AdapterCadreRedimensionnement(this, _EpaisseurBordure, _HauteurTitre); // En mode étroit
            WindowStyle = WindowStyle.SingleBorderWindow;
            // Attaches the chrome built above. Because UseAeroCaptionButtons is false, the
            // minimize, maximize and close buttons come only from the template parts wired in
            // OnApplyTemplate.
            System.Windows.Shell.WindowChrome.SetWindowChrome(this, MyWindowChrome);
            Closing += OnClosing;
            StateChanged += MyWindow_StateChanged;
            // ContentRendered shares the state handler, so the frame is also recomputed once the
            // content is first drawn.
            ContentRendered += MyWindow_StateChanged;
            // Application.Current.Activated is an application-wide event, so this subscription
            // keeps the window referenced by the application until OnClosing removes it.
            Application.Current.Activated += MyWindow_Activated;
            #endregion
        }

        #endregion

        #region Gestion adaptation Cadre Redimensionnement

        /// <summary>
        /// Returns the same instance the constructor attached, so changes made through it affect
        /// this window's chrome.
        /// </summary>
        public System.Windows.Shell.WindowChrome MyWindowChrome { get { return _MyWindowChrome; } }

        #endregion

        #region Header

        /// <summary>
        /// Nom de la fenêtre pour afficher cette fenêtre à sa dernière position/taille à la prochaine utilisation
        /// </summary>
        public virtual string NomUniquePourSizeForm
        { get { throw new InterneException(GetType().Name + " doit avoir la surcharge de la propriété NomUniquePourSizeForm"); } }

        /// <summary>
        /// Shared handler for StateChanged and ContentRendered; both only trigger a new frame
        /// adaptation.
        /// </summary>
        void MyWindow_StateChanged(object sender, EventArgs e)
        {
            AdapterCadreRedimensionnement();
        }

        /// <summary>
        /// A lancer à chaque Resize Height/Width pour adapter le cadre de redimensionnement autour d'une fenêtre
        /// Autrement sur l'activation de l'application
        /// c'est pour gérer les problèmes spécifique avec Alt + F4
        /// </summary>
        public void AdapterCadreRedimensionnement()
        {
            // Uses the current values of the two protected fields, so a subclass that changed them
            // sees the change here.
            WindowHelper.AdapterCadreRedimensionnement(this, _EpaisseurBordure, _HauteurTitre);
        }

        protected virtual void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // If an earlier Closing handler has already cancelled, the window stays open, so its
            // subscriptions must stay in place too.
            if (e.Cancel)
                return;

            // Removes every handler added in the constructor and in OnApplyTemplate, including the
            // application-level Activated one.
            StateChanged -= MyWindow_StateChanged;
            ContentRendered -= MyWindow_StateChanged;
            Closing -= OnClosing;
            Application.Current.Activated -= MyWindow_Activated;

            DesabonnerBoutons();
            // The DataContext is passed as IVueModeleBaseDC. A DataContext of any other type
            // arrives as null.
            WindowManager.CleanDico(DataContext as IVueModeleBaseDC);
        }

        #endregion

        #region Gestion maximized on top

        void MyWindow_Button_Minimize_Click(object sender, RoutedEventArgs e)
        {
            // ShowInTaskbar is forced to true only while the state changes, and the caller's
            // setting is then put back.
            bool showInTaskbar = ShowInTaskbar;
            ShowInTaskbar = true;
            WindowState = WindowState.Minimized;
            ShowInTaskbar = showInTaskbar;
        }

        void MyWindow_Activated(object sender, EventArgs e)
        {
            // When the application is reactivated, a minimized secondary window is brought back.
            // The main window is left as the user put it.
            if (WindowState == WindowState.Minimized // La fenêtre en cours est minimisée
                && Application.Current.MainWindow != this) // et n'est pas la MainWindow
            {
                // Reuses the toggle, so from Minimized the result is Normal, not Maximized. Null
                // sender and args are acceptable because the handler reads neither.
                MyWindow_Button_Maximize_Click(null, null);
            }
        }

        #endregion

        #region Boutons gestion fenêtre

        void MyWindow_Button_Maximize_Click(object sender, RoutedEventArgs e)
        {
            // Toggle: Normal gives Maximized; Maximized or Minimized gives Normal.
            WindowState = WindowState == WindowState.Normal
                ? WindowState.Maximized
                : WindowState.Normal;
        }

        /// <summary>
        /// Virtual so a subclass can run its own logic before closing or instead of closing. Close
        /// still raises Closing, so OnClosing runs.
        /// </summary>
        protected virtual void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        public override void OnApplyTemplate()
        {
            // Each part is optional. A template without it leaves the field null and the matching
            // handler unattached.
            _minimizeButton = GetTemplateChild("PART_Minimize") as System.Windows.Controls.Button;
            if (_minimizeButton != null)
            {
                _minimizeButton.Click += MyWindow_Button_Minimize_Click;
            }

            _maximizeButton = GetTemplateChild("PART_Maximize") as System.Windows.Controls.Button;
            if (_maximizeButton != null)
            {
                _maximizeButton.Click += MyWindow_Button_Maximize_Click;
            }

            _closeButton = GetTemplateChild("PART_Close") as System.Windows.Controls.Button;
            if (_closeButton != null)
            {
                _closeButton.Click += CloseClick;
            }

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Mirror of OnApplyTemplate, called from OnClosing. Removing a handler that was never
        /// added has no effect.
        /// </summary>
        void DesabonnerBoutons()
        {
            if (_minimizeButton != null)
            {
                _minimizeButton.Click -= MyWindow_Button_Minimize_Click;
            }

            if (_maximizeButton != null)
            {
                _maximizeButton.Click -= MyWindow_Button_Maximize_Click;
            }

            if (_closeButton != null)
            {
                _closeButton.Click -= CloseClick;
            }
        }

        #endregion

        #region Property de loading

        private static readonly string IsChargementEnCoursPropertyName;
        /// <summary>
        ///Pour savoir si la fenêtre est en cours de chargement
        /// </summary>
        public static readonly DependencyProperty IsChargementEnCoursProperty;
        /// <summary>
        /// The CLR wrappers only call GetValue and SetValue. Bindings and styles write the
        /// dependency property directly, so logic placed in these setters would be skipped.
        /// </summary>
        public bool IsChargementEnCours
        {
            get { return (bool)GetValue(IsChargementEnCoursProperty); }
            set { SetValue(IsChargementEnCoursProperty, value); }
        }

        private static readonly string LibelleChargementEnCoursPropertyName;
        /// <summary>
        /// Libellé à afficher si fenêtre en cours de chargement
        /// </summary>
        public static readonly DependencyProperty LibelleChargementEnCoursProperty;
        public string LibelleChargementEnCours
        {
            get { return (string)GetValue(LibelleChargementEnCoursProperty); }
            set { SetValue(LibelleChargementEnCoursProperty, value); }
        }

        private static readonly string IsAfficherChargementBoutonAnnulerPropertyName;
        /// <summary>
        /// Pour afficher le bouton annuler pour le chargement
        /// </summary>
        public static readonly DependencyProperty IsAfficherChargementBoutonAnnulerProperty;
        public bool IsAfficherChargementBoutonAnnuler
        {
            get { return (bool)GetValue(IsAfficherChargementBoutonAnnulerProperty); }
            set { SetValue(IsAfficherChargementBoutonAnnulerProperty, value); }
        }

        private static readonly string ChargementBoutonAnnulerCommandPropertyName;
        /// <summary>
        /// Commande pour le boutton annuler pour le chargement
        /// </summary>
        public static readonly DependencyProperty ChargementBoutonAnnulerCommandProperty;
        public ICommand ChargementBoutonAnnulerCommand
        {
            get { return (ICommand)GetValue(ChargementBoutonAnnulerCommandProperty); }
            set { SetValue(ChargementBoutonAnnulerCommandProperty, (ICommand)value); }
        }

        private static readonly string ChargementBoutonAnnulerCommandParameterPropertyName;
        /// <summary>
        /// Paramètre de la commande pour le boutton annuler pour le chargement
        /// </summary>
        public static readonly DependencyProperty ChargementBoutonAnnulerCommandParameterProperty;
        public object ChargementBoutonAnnulerCommandParameter
        {
            get { return GetValue(ChargementBoutonAnnulerCommandParameterProperty); }
            set { SetValue(ChargementBoutonAnnulerCommandParameterProperty, value); }
        }

        #endregion

        #region Property couleur titre

        private static readonly string TitleColorPropertyName;
        /// <summary>
        /// Couleur du titre de la fenêtre
        /// </summary>
        public static readonly DependencyProperty TitleColorProperty;
        public Brush TitleColor
        {
            get { return (Brush)GetValue(TitleColorProperty); }
            set { SetValue(TitleColorProperty, value); }
        }

        #endregion

        #region Windows.Forms

        /// <summary>
        /// Shaped like an event handler so it can be attached to a window event. A sender that is
        /// not a Window is ignored.
        /// </summary>
        public static void SetCurrentWindowsForeground(object sender, EventArgs e)
        {
            Window win = sender as Window;
            if (win == null)
                return;

            // WindowInteropHelper.Handle is IntPtr.Zero until the native window has been created,
            // so the call is useful from events raised once the window is shown.
            var hwnd = new WindowInteropHelper(win).Handle;
            MethodesNatives.SetForegroundWindow(hwnd);
        }

        #endregion

        #region Implémentation IMyWindow

        /// <summary>
        /// Explicit implementation: these members are reached only through an IMyWindow reference
        /// and forward directly to the Window properties with no extra logic.
        /// </summary>
        WindowStartupLocation IMyWindow.WindowStartupLocation
        {
            get { return WindowStartupLocation; }
            set { WindowStartupLocation = value; }
        }

        /// <summary>
        /// ResizeMode is read-only through the interface.
        /// </summary>
        ResizeMode IMyWindow.ResizeMode { get { return ResizeMode; } }

        WindowState IMyWindow.WindowState 
        { 
            get { return WindowState; }
            set { WindowState = value; }
        }

        double IMyWindow.Left
        {
            get { return Left; }
            set { Left = value; }
        }

        double IMyWindow.Top
        {
            get { return Top; }
            set { Top = value; }
        }

        double IMyWindow.Height
        {
            get { return Height; }
            set { Height = value; }
        }

        double IMyWindow.Width
        {
            get { return Width; }
            set { Width = value; }
        }

        #endregion
    }
}

namespace GalroVik.RUI.Vue.ProprietesAttacheds
{
    #region Attached

    /// <summary>
    /// Attached properties for combo boxes. Each is registered under a literal name that must match
    /// its Get/Set method pair for XAML to resolve it. None has a change callback, so nothing here
    /// reacts to a new value.
    /// </summary>
    public static class ComboBoxAttached
    {
        /// <summary>
        /// Pour savoir si la combobox toggle button est visible uniquement au survol
        /// </summary>
        public static readonly DependencyProperty IsComboBoxToggleVisibleSurMouseOverSeulementProperty =
            DependencyProperty.RegisterAttached("IsComboBoxToggleVisibleSurMouseOverSeulement", typeof(bool), typeof(ComboBoxAttached), new PropertyMetadata(false));

        public static void SetIsComboBoxToggleVisibleSurMouseOverSeulement(DependencyObject element, bool value)
        {
            element.SetValue(IsComboBoxToggleVisibleSurMouseOverSeulementProperty, value);
        }

        public static bool GetIsComboBoxToggleVisibleSurMouseOverSeulement(DependencyObject element)
        {
            return (bool)element.GetValue(IsComboBoxToggleVisibleSurMouseOverSeulementProperty);
        }


        /// <summary>
        /// IsChargementEnCours
        /// </summary>
        public static readonly DependencyProperty IsChargementEnCoursProperty =
            DependencyProperty.RegisterAttached("IsChargementEnCours", typeof(bool), typeof(ComboBoxAttached), new PropertyMetadata(false));

        public static void SetIsChargementEnCours(DependencyObject element, bool value)
        {
            element.SetValue(IsChargementEnCoursProperty, value);
        }

        public static bool GetIsChargementEnCours(DependencyObject element)
        {
            return (bool)element.GetValue(IsChargementEnCoursProperty);
        }


        /// <summary>
        /// LibelleChargementEnCours
        /// </summary>
        public static readonly DependencyProperty LibelleChargementEnCoursProperty =
            DependencyProperty.RegisterAttached("LibelleChargementEnCours", typeof(string), typeof(ComboBoxAttached), new PropertyMetadata(null));

        /// <summary>
        /// The default is null here, unlike MyWindow.LibelleChargementEnCours, which defaults to
        /// translated text.
        /// </summary>
        public static void SetLibelleChargementEnCours(DependencyObject element, string value)
        {
            element.SetValue(LibelleChargementEnCoursProperty, value);
        }

        public static string GetLibelleChargementEnCours(DependencyObject element)
        {
            return (string)element.GetValue(LibelleChargementEnCoursProperty);
        }
    }

    #endregion
}

namespace GalroVik.RUI.Vue.Helpers
{
    #region Helpers

    /// <summary>
    /// Générateur de couleur
    /// </summary>
    public static class ColorsHelper
    {
        /// <summary>
        /// Generate a color between two colors
        /// </summary>
        static float Lerp(float colour, float to, float amount)
        {
            // Linear interpolation: at amount 0 the result is colour, and at 1 it is to. For
            // example, colour 100, to 200 and amount 0.25 give 100 + 100 * 0.25 = 125.
            float difference = to - colour;
            float value = colour + difference * amount;
            return value;
        }

        /// <summary>
        /// Generate a color between two colors
        /// </summary>
        public static Color Lerp(this Color colour, Color to, float amount)
        {
            // Alpha is kept from the source colour; only R, G and B are blended.
            float sr = colour.R;
            float sg = colour.G;
            float sb = colour.B;
            float er = to.R;
            float eg = to.G;
            float eb = to.B;

            // The byte cast truncates rather than rounds: 0 to 255 at 0.5 gives 127.5, stored as
            // 127. With amount between 0 and 1, each channel stays between its two inputs and so
            // inside 0..255.
            byte r = (byte)Lerp(sr, er, amount);
            byte g = (byte)Lerp(sg, eg, amount);
            byte b = (byte)Lerp(sb, eb, amount);
            return Color.FromArgb(colour.A, r, g, b);
        }
    }

    /// <summary>
    /// Helper
    /// </summary>
    public static class ControlHelper
    {

        /// <summary>
        /// Search for an element of a certain type in the visual tree.
        /// https://stackoverflow.com/questions/636383/how-can-i-find-wpf-controls-by-name-or-type
        /// </summary>
        /// <typeparam name="T">The type of element to find.</typeparam>
        /// <param name="current">The parent to search its children</param>
        /// <returns></returns>
        public static T FindAncestor<T>(DependencyObject current) where T : DependencyObject
        {
            // Inclusive walk: current itself is tested first. The loop stops at the first node
            // that is neither Visual nor Visual3D, because VisualTreeHelper.GetParent throws for
            // such objects. Reaching one of those returns null, as does passing the root.
            while (current != null && (current is Visual || current is System.Windows.Media.Media3D.Visual3D)
                )
            {
                // check for match before moving on
                T ancestor = current as T;
                if (ancestor != null)
                {
                    return ancestor;
                }

                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }

        /// <summary>
        /// Recherche du scrollViewer dans un DataGrid
        /// </summary>
        internal static System.Windows.Controls.ScrollViewer FindScrollViewer(DependencyObject o)
        {
            // Depth-first pre-order search: o itself, then each child followed by its whole
            // subtree before the next sibling. Returns the first ScrollViewer found, or null.
            if (o is System.Windows.Controls.ScrollViewer) { return o as System.Windows.Controls.ScrollViewer; }

            // Childern du DataGrid
            int childCount = VisualTreeHelper.GetChildrenCount(o);
            for (int i = 0; i < childCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(o, i);

                System.Windows.Controls.ScrollViewer result = child as System.Windows.Controls.ScrollViewer;
                if (result != null)
                {
                    return result;
                }

                System.Windows.Controls.ScrollViewer result3 = FindScrollViewer(child);
                if (result3 != null)
                {
                    return result3;
                }
            }

            return null;
        }

        /// <summary>
        /// Permet de récupérer la cellule d'un DataGrid valodation en initialiser avant affichage y compris dans le cas de virtualisation
        /// https://stackoverflow.com/questions/1268552/how-do-i-get-a-cell-of-a-datagrid
        /// </summary>
        public static System.Windows.Controls.DataGridCell GetCell(System.Windows.Controls.DataGrid dataGrid,
                                           System.Windows.Controls.DataGridRow rowContainer, int column)
        {
            if (rowContainer != null)
            {
                // The cells presenter lives in the row's template, so it is missing when that
                // template has not been applied yet, for example for a virtualized row.
                System.Windows.Controls.Primitives.DataGridCellsPresenter presenter = ControlHelper.FindVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(rowContainer);

                // try to get the cell but it may possibly be virtualized
                if (presenter == null)
                {
                    // now try to bring into view and retreive the cell
                    rowContainer.ApplyTemplate();
                    // ApplyTemplate builds the row's visual tree so this second search can
                    // succeed. If it still fails, the method returns null.
                    presenter = ControlHelper.FindVisualChild<System.Windows.Controls.Primitives.DataGridCellsPresenter>(rowContainer);
                }
                if (presenter != null)
                {
                    // The container index equals the column index. A null container means the cell
                    // has not been generated.
                    System.Windows.Controls.DataGridCell cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as System.Windows.Controls.DataGridCell;
                    if (cell == null)
                    {
                        // Scrolling the row and column into view lets the grid generate the cell
                        // before the second lookup. column must be a valid index into
                        // dataGrid.Columns, or this indexer throws.
                        dataGrid.ScrollIntoView(rowContainer, dataGrid.Columns[column]);
                        cell = presenter.ItemContainerGenerator.ContainerFromIndex(column) as System.Windows.Controls.DataGridCell;
                    }
                    return cell;
                }
            }
            return null;
        }

        /// <summary>
        /// Récupérer un controle à partir d'un nom ou du type uniquement
        /// </summary>
        public static T FindChild<T>(DependencyObject parent, string childName)
           where T : DependencyObject
        {
            // Confirm parent and childName are valid. 
            if (parent == null) return null;

            // Depth-first search. A child that is not of type T is searched recursively. A child
            // of type T ends the search when childName is null or empty, or when its Name matches.
            // A T child with a different name is passed over together with its subtree.
            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                // If the child is not of the request child type child
                T childType = child as T;
                if (childType == null)
                {
                    // recursively drill down the tree
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break so we do not overwrite the found child. 
                    if (foundChild != null)
                        break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    // Only FrameworkElement carries Name, so a T that is not a FrameworkElement
                    // never matches a non-empty name.
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        /// <summary>
        /// Search for an element of a certain type in the visual tree.
        /// https://stackoverflow.com/questions/1225890/wpf-finding-child-controls
        /// https://stackoverflow.com/questions/636383/how-can-i-find-wpf-controls-by-name-or-type
        /// </summary>
        /// <typeparam name="T">The type of element to find.</typeparam>
        /// <param name="parent">The parent to search its children</param>
        /// <returns></returns>
        public static System.Collections.Generic.IEnumerable<T> FindChildren<T>(DependencyObject parent)
            where T : DependencyObject
        {
            // Lazy iterator: the tree is walked as the caller enumerates, in pre-order, yielding
            // every descendant of type T but never parent itself. A match's own descendants are
            // searched too. A null parent yields nothing.
            if (parent != null)
            {
                int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    T childType = child as T;
                    if (childType != null)
                    {
                        yield return (T)childType;
                    }

                    foreach (var other in FindChildren<T>(child))
                    {
                        yield return other;
                    }
                }
            }
        }

        /// <summary>
        /// Find a parent of a certain type in the visual tree.
        /// https://stackoverflow.com/questions/13572448/finding-parent-with-specific-type-for-an-element-in-wpf
        /// </summary>
        /// <typeparam name="T">The type of element to find.</typeparam>
        /// <param name="child">The child to search its parent</param>
        public static T FindVisualParent<T>(DependencyObject child) where T : DependencyObject
        {
            // get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            // we've reached the end of the tree
            if (parentObject == null) return null;

            // check if the parent matches the type we're looking for
            T parent = parentObject as T;
            // The search starts at the parent, so child itself is never returned. child must be a
            // Visual or Visual3D, because VisualTreeHelper.GetParent is called on it directly.
            if (parent != null)
                return parent;
            else
                return FindVisualParent<T>(parentObject);
        }

        /// <summary>
        /// Search for an element of a certain type in the visual tree.
        /// </summary>
        /// <typeparam name="T">The first parent of type T</typeparam>
        /// <param name="visual"></param>
        /// <returns></returns>
        public static T FindVisualChild<T>(Visual visual) where T : Visual
        {
            // Pre-order depth-first search that returns the first matching descendant, exploring
            // each child's subtree before the next sibling, or null when none matches. The visual
            // itself is not tested.
            int count = VisualTreeHelper.GetChildrenCount(visual);
            for (int i = 0; i < count; i++)
            {
                Visual child = (Visual)VisualTreeHelper.GetChild(visual, i);
                if (child is T)
                {
                    return (T)child;
                }
                else
                {
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
    }

    #endregion
}
