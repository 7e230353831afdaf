#pragma warning restore CA1416 // Valider la compatibilité de la plateforme

namespace GalroVik.RUI.Composant
{
    using MyCore.FW.Helper;
    using GalroVik.RUI.Composant.MyColorPicker;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;
    using Translate = MyTranslation.FW.MyTranslate;

    /// <summary>
    /// These attributes only declare the parts to designers and style authors. They do not enforce
    /// anything. The only part actually looked up at run time is the one named by
    /// PART_ButtonFermer.
    /// </summary>
    [TemplatePart(Name = "PART_ColorPicker", Type = typeof(ColorPicker))]
    [TemplatePart(Name = "PART_ToggleButton", Type = typeof(ToggleButton))]
    [TemplatePart(Name = "PART_ButtonFermer", Type = typeof(Button))]
    public sealed class ListBoxAvecColorPicker : ListBox
    {
        #region Parties template

        /// <summary>
        /// Template part names are not literals but are read from the translation table by numeric
        /// key. The names used in Themes/Generic.xaml must match whatever these keys return.
        /// </summary>
        private static readonly string PART_ToggleButton = Translate.GetMyTexte(-1849424299);

        private Button? PART_Bouton_Fermer;


        /// <summary>
        /// Name of the close button part, also used as the message of the exception thrown when the template lookup fails.
        /// </summary>
        private static readonly string PART_ButtonFermer = Translate.GetMyTexte(-1849423939);

        #endregion Parties template

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="CouleurColorPicker"/>.
        /// </summary>
        public static readonly DependencyProperty CouleurColorPickerProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.CouleurColorPicker),
            typeof(Color?),
            typeof(ListBoxAvecColorPicker),
            new FrameworkPropertyMetadata(OnCouleurColorPickerChanged, null) { BindsTwoWayByDefault = true }
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="IsAvecChoixAutomatique"/>.
        /// </summary>
        public static readonly DependencyProperty IsAvecChoixAutomatiqueProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.IsAvecChoixAutomatique),
            typeof(bool),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(false)
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="IsCouleurAutomatique"/>.
        /// </summary>
        public static readonly DependencyProperty IsCouleurAutomatiqueProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.IsCouleurAutomatique),
            typeof(bool),
            typeof(ListBoxAvecColorPicker),
            new FrameworkPropertyMetadata(OnIsCouleurAutomatiqueChanged) { BindsTwoWayByDefault = true }
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="ToggleButtonStyle"/>.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonStyleProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.ToggleButtonStyle),
            typeof(Style),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(null)
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="ToggleButtonBackground"/>.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonBackgroundProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.ToggleButtonBackground),
            typeof(Brush),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(Brushes.Transparent)
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="ToggleButtonBorderBrush"/>.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonBorderBrushProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.ToggleButtonBorderBrush),
            typeof(Brush),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(GalroVik.RUI.Vue.Resources.Couleurs.GrisBA)
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="ToggleButtonHeight"/>.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonHeightProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.ToggleButtonHeight),
            typeof(double),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(double.NaN)
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="PopupPlacement"/>.
        /// </summary>
        public static readonly DependencyProperty PopupPlacementProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.PopupPlacement),
            typeof(PlacementMode),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(PlacementMode.Bottom)
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="PopupVerticalOffset"/>.
        /// </summary>
        public static readonly DependencyProperty PopupVerticalOffsetProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.PopupVerticalOffset),
            typeof(double),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(5.0)
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="ToggleButtonContent"/>.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonContentProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.ToggleButtonContent),
            typeof(object),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(null)
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="ToggleButtonPadding"/>.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonPaddingProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.ToggleButtonPadding),
            typeof(Thickness),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(new Thickness())
            );

        /// <summary>
        /// Référence la propriété de dépendance <seealso cref="ToggleButtonIsChecked"/>.
        /// </summary>
        public static readonly DependencyProperty ToggleButtonIsCheckedProperty = DependencyProperty.Register(
            ReflexionHelper<ListBoxAvecColorPicker>.GetNomMembreSansAjout(c => c.ToggleButtonIsChecked),
            typeof(bool),
            typeof(ListBoxAvecColorPicker),
            new UIPropertyMetadata(false)
            );

        /// <summary>
        /// Without this override the control would take the plain ListBox style, and the lookup in
        /// OnApplyTemplate would fail.
        /// </summary>
        static ListBoxAvecColorPicker()
        {
            // Cette ligne permet d'exprimer que ce contrôle doit recevoir un style par défaut associé à ce type.
            // Dans le fichier Themes/Generic.xaml existe un style dont la clé est le type actuel.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListBoxAvecColorPicker), new FrameworkPropertyMetadata(typeof(ListBoxAvecColorPicker)));
        }

        public ListBoxAvecColorPicker()
        {

        }

        /// <summary>
        /// The template elements are looked up again each time a template is applied. The handler
        /// is attached to the element found in the current template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The template must contain an element with the name returned for PART_ButtonFermer,
            // and that element must be a Button. Otherwise an InterneException is thrown whose
            // message is the name held in PART_ButtonFermer. If the lookup returns null, the
            // pattern fails too, so a missing element throws just like one of the wrong type.
            if (Template.FindName(PART_ButtonFermer, this) is not Button b)
            {
                throw new MyCore.FW.Classe.InterneException(PART_ButtonFermer);
            }

            // Kept in a field after a successful lookup. It stays null until a template has been
            // applied.
            PART_Bouton_Fermer = b;

            PART_Bouton_Fermer.Click += OnBouton_Fermer_Click;
        }



        /// <summary>
        /// Obtient ou définit la couleur sélectionnée.
        /// </summary>
        public Color? CouleurColorPicker
        {
            // The value may be null when no colour has been chosen yet. The property is registered
            // with a null default and no coercion.
            get { return (Color?)GetValue(CouleurColorPickerProperty); }
            set { SetValue(CouleurColorPickerProperty, value); }
        }

        private static void OnCouleurColorPickerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Cette méthode est appelée par WPF quand la propriété de dépendance respective est modifiée.
            // L'appel n'est pas exprimé par le code; la signature de la méthode doit donc respecter un motif particulier
            // Un DependencyObject est le 1er paramètre et le type est le plus générique possible. Il représente l'objet sur lequel la propriété a été modifiée.
            // La classe DependencyPropertyChangedEventArgs est le 2e paramètre. C'est une structure; elle offre donc deux versions des valeurs ancienne/nouvelle.
            // La méthode doit également être statique. Une méthode d'instance accèdera à l'état l'objet si nécessaire.

            ListBoxAvecColorPicker colorPicker = (ListBoxAvecColorPicker)d;

            // A colour chosen explicitly ends automatic mode, so the flag and the colour cannot
            // both claim to be in control. This also runs when the automatic handler itself writes
            // white. That handler relies on that and turns the flag back on afterwards.
            if (colorPicker.IsCouleurAutomatique)
            {
                colorPicker.IsCouleurAutomatique = false;
            }
        }

        /// <summary>
        /// Obtient ou définit une valeur indiquant si on peut choisir une couleur automatique.
        /// </summary>
        public bool IsAvecChoixAutomatique
        {
            // Defaults to false. Nothing in this class reads the value. It is exposed only for the
            // template.
            get { return (bool)GetValue(IsAvecChoixAutomatiqueProperty); }
            set { SetValue(IsAvecChoixAutomatiqueProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit une valeur indiquant si la couleur est automatique.
        /// </summary>
        public bool IsCouleurAutomatique
        {
            get { return (bool)GetValue(IsCouleurAutomatiqueProperty); }
            set { SetValue(IsCouleurAutomatiqueProperty, value); }
        }

        /// <summary>
        /// Automatic mode forces the colour to white. Turning the flag off changes nothing and
        /// leaves the current colour as it is.
        /// </summary>
        private static void OnIsCouleurAutomatiqueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Cette méthode est appelée par WPF quand la propriété de dépendance respective est modifiée.
            // L'appel n'est pas exprimé par le code; la signature de la méthode doit donc respecter un motif particulier
            // Un DependencyObject est le 1er paramètre et le type est le plus générique possible. Il représente l'objet sur lequel la propriété a été modifiée.
            // La classe DependencyPropertyChangedEventArgs est le 2e paramètre. C'est une structure; elle offre donc deux versions des valeurs ancienne/nouvelle.
            // La méthode doit également être statique. Une méthode d'instance accèdera à l'état l'objet si nécessaire.

            ListBoxAvecColorPicker colorPicker = (ListBoxAvecColorPicker)d;

            if (colorPicker.IsCouleurAutomatique)
            {
                // The comparison is on Color?, so a null colour counts as different from white and
                // is replaced by white. Skipping the write when it is already white avoids setting
                // the colour off again and the re-entry into OnCouleurColorPickerChanged that
                // would come with it.
                if (colorPicker.CouleurColorPicker != Colors.White)
                {
                    colorPicker.CouleurColorPicker = Colors.White;
                }

                // This second check is not redundant. Writing white just above triggers
                // OnCouleurColorPickerChanged, which sets IsCouleurAutomatique back to false. This
                // branch restores it to true. For example, with the flag false and the colour red,
                // setting the flag to true gives these steps. The colour becomes white, which
                // clears the flag. The flag is set to true again, which re-enters this method. The
                // colour is already white and the flag is true, so nothing more is written. The
                // final state is white with the flag true. Swapping the order of the two writes
                // would leave the flag false.
                if (!colorPicker.IsCouleurAutomatique)
                {
                    colorPicker.IsCouleurAutomatique = true;
                }
            }
        }

        /// <summary>
        /// Obtient ou définit le style de la tentative de sélection de la couleur.
        /// </summary>
        public Style ToggleButtonStyle
        {
            get { return (Style)GetValue(ToggleButtonStyleProperty); }
            set { SetValue(ToggleButtonStyleProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit l'arrière-plan de la tentative de sélection de la couleur.
        /// </summary>
        /// <value>
        /// L'arrière-plan de la tentative de sélection de la couleur.
        /// </value>
        public Brush ToggleButtonBackground
        {
            get { return (Brush)GetValue(ToggleButtonBackgroundProperty); }
            set { SetValue(ToggleButtonBackgroundProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit la couleur de bordure du contrôle.
        /// </summary>
        /// <value>
        /// La couleur de bordure du contrôle.
        /// </value>
        public Brush ToggleButtonBorderBrush
        {
            get { return (Brush)GetValue(ToggleButtonBorderBrushProperty); }
            set { SetValue(ToggleButtonBorderBrushProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit la hauteur de la tentative de sélection de la couleur.
        /// </summary>
        /// <value>
        /// La hauteur de la tentative de sélection de la couleur.
        /// </value>
        public double ToggleButtonHeight
        {
            // Defaults to NaN, which WPF treats as automatic height when it is bound to a Height.
            get { return (double)GetValue(ToggleButtonHeightProperty); }
            set { SetValue(ToggleButtonHeightProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit la position du popup.
        /// </summary>
        /// <value>
        /// La position du popup.
        /// </value>
        public PlacementMode PopupPlacement
        {
            get { return (PlacementMode)GetValue(PopupPlacementProperty); }
            set { SetValue(PopupPlacementProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit le décalage vertical de la popup.
        /// </summary>
        /// <value>
        /// Le décalage vertical du popup.
        /// </value>
        public double PopupVerticalOffset
        {
            // Defaults to 5.0, a vertical gap between the toggle button and the popup in the
            // default Bottom placement.
            get { return (double)GetValue(PopupVerticalOffsetProperty); }
            set { SetValue(PopupVerticalOffsetProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit le contenu de la tentative de sélection de la couleur.
        /// </summary>
        /// <value>
        /// Le contenu de la tentative de sélection de la couleur.
        /// </value>
        public object ToggleButtonContent
        {
            // Null by default, so the toggle button shows no content unless a value is supplied.
            get { return GetValue(ToggleButtonContentProperty); }
            set { SetValue(ToggleButtonContentProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit le padding de la tentative de sélection de la couleur.
        /// </summary>
        /// <value>
        /// Le padding de la tentative de sélection de la couleur.
        /// </value>
        public Thickness ToggleButtonPadding
        {
            // Defaults to a zero Thickness on all four sides.
            get { return (Thickness)GetValue(ToggleButtonPaddingProperty); }
            set { SetValue(ToggleButtonPaddingProperty, value); }
        }

        /// <summary>
        /// Obtient ou définit la valeur indiquant si la tentative de sélection de la couleur est affiché ou pas.
        /// </summary>
        /// <value>
        /// Si <c>true</c> on affiche la tentative de sélection de la couleur; sinon <c>false</c>.
        /// </value>
        public bool ToggleButtonIsChecked
        {
            // Defaults to false, so the popup starts closed. It is not registered as two-way by
            // default, so a template binding from a ToggleButton must request TwoWay for the close
            // button to stay in sync.
            get { return (bool)GetValue(ToggleButtonIsCheckedProperty); }
            set { SetValue(ToggleButtonIsCheckedProperty, value); }
        }

        #region Evènements

        private void OnBouton_Fermer_Click(object sender, RoutedEventArgs e)
        {
            // Clears the two-way checked state, and the template is expected to bind its toggle
            // and popup to it. Unchecking it closes the popup without touching the selected
            // colour.
            ToggleButtonIsChecked = false;
        }

        #endregion Evènements
    }
}
