/*
 * A WPF user control whose code-behind only builds its XAML-defined content and exposes four
 * styling dependency properties: three Brush values and a button Style. Each property pairs a CLR
 * wrapper with a static registration. The registered name comes from ReflexionHelper applied to a
 * lambda that selects the wrapper, so renaming the wrapper also renames the registered property.
 * Defaults come from Couleurs (GrisEB, GrisBA) or are null, and a host overrides them by setting
 * the properties on the control.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.Vue.Resources;
using System.Windows;
using System.Windows.Media;  // Pour Brush

namespace MyKernel.RUI.Vue.UserControls
{
    /// <summary>
    /// Logique d'interaction pour UserControlAPropos.xaml
    /// </summary>
    public sealed partial class UserControlAPropos : System.Windows.Controls.UserControl //Pas de DataContext pour isoler le composant du ViewModel MVVM
    {
        public UserControlAPropos()
        {
            InitializeComponent();
        }

        #region Dependency properties

        /// <summary>
        /// The getter and setter only forward to GetValue and SetValue. WPF bindings and XAML
        /// setters reach the value store directly and skip this wrapper, so any extra logic placed
        /// here would not run for them.
        /// </summary>
        public Brush InfosComplementairesBrush
        {
            get
            {
                return (Brush)GetValue(InfosComplementairesBrushProperty);
            }
            set
            {
                SetValue(InfosComplementairesBrushProperty, value);
            }
        }
        /// <summary>
        /// Static initializers run in textual order, so this name field must stay above the
        /// Register call that reads it. If it were moved below, it would still be null at that
        /// point and Register would throw.
        /// </summary>
        private static readonly string InfosComplementairesBrushName = ReflexionHelper<UserControlAPropos>.GetNomMembreSansAjout<Brush>(pro => pro.InfosComplementairesBrush);
        /// <summary>
        /// The GrisEB default is a single instance shared by every control that leaves this
        /// property unset.
        /// </summary>
        public static readonly DependencyProperty InfosComplementairesBrushProperty = DependencyProperty.Register(InfosComplementairesBrushName, typeof(Brush), typeof(UserControlAPropos), new UIPropertyMetadata(Couleurs.GrisEB));

        public Brush ComboLangueBackground
        {
            get
            {
                return (Brush)GetValue(ComboLangueBackgroundProperty);
            }
            set
            {
                SetValue(ComboLangueBackgroundProperty, value);
            }
        }
        private static readonly string ComboLangueBackgroundName = ReflexionHelper<UserControlAPropos>.GetNomMembreSansAjout<Brush>(pro => pro.ComboLangueBackground);
        public static readonly DependencyProperty ComboLangueBackgroundProperty = DependencyProperty.Register(ComboLangueBackgroundName, typeof(Brush), typeof(UserControlAPropos), new UIPropertyMetadata(Couleurs.GrisEB));

        public Brush ComboLangueDropColor
        {
            get
            {
                return (Brush)GetValue(ComboLangueDropColorProperty);
            }
            set
            {
                SetValue(ComboLangueDropColorProperty, value);
            }
        }
        private static readonly string ComboLangueDropColorName = ReflexionHelper<UserControlAPropos>.GetNomMembreSansAjout<Brush>(pro => pro.ComboLangueDropColor);
        public static readonly DependencyProperty ComboLangueDropColorProperty = DependencyProperty.Register(ComboLangueDropColorName, typeof(Brush), typeof(UserControlAPropos), new UIPropertyMetadata(Couleurs.GrisBA));

        public Style BoutonCopierStyle
        {
            get
            {
                return (Style)GetValue(BoutonCopierStyleProperty);
            }
            set
            {
                SetValue(BoutonCopierStyleProperty, value);
            }
        }
        private static readonly string BoutonCopierStyleName = ReflexionHelper<UserControlAPropos>.GetNomMembreSansAjout<Style>(pro => pro.BoutonCopierStyle);
        /// <summary>
        /// With a null default, no style is supplied until a host sets one.
        /// </summary>
        public static readonly DependencyProperty BoutonCopierStyleProperty = DependencyProperty.Register(BoutonCopierStyleName, typeof(Style), typeof(UserControlAPropos), new UIPropertyMetadata(null));

        #endregion

    }
}
