/*
 * WPF control that carries three styling values for one cell border: thickness style, orientation
 * and brush. Each is a dependency property registered under a name that ReflexionHelper derives
 * from a lambda selecting the matching CLR property. The CLR accessors only read and write those
 * dependency properties.
 */
using MyCore.FW.Helper;
using GalroVik.RUI.Vue.Resources;
using MyTableur.FW.FW.MyEnum;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MyBuilder.RUI.Vue.Composants
{
    /// <summary>
    /// Bordure d'une cellule.
    /// </summary>
    public sealed class BorderLine : Control
    {
        /// <summary>
        /// Must stay above StyleBordureProperty, which uses it. Static field initializers run in
        /// textual order, so moving this line below would pass null to Register.
        /// </summary>
        private static readonly string StyleBordurePropPath = ReflexionHelper<BorderLine>.GetNomMembreSansAjout(x => x.StyleBordure);

        /// <summary>
        /// Style d'une bordure.
        /// </summary>
        public static readonly DependencyProperty StyleBordureProperty = DependencyProperty.Register(StyleBordurePropPath
                                                                                                    , typeof(EnumEpaisseurBordure)
                                                                                                    , typeof(BorderLine), new UIPropertyMetadata(EnumEpaisseurBordure.Mince));

        /// <summary>
        /// Retourne ou défini le Style d'une bordure.
        /// </summary>
        public EnumEpaisseurBordure StyleBordure
        {
            // The accessors only wrap GetValue and SetValue. Bindings and styles set the
            // dependency property directly and bypass them, so logic added here would not always
            // run.
            get => (EnumEpaisseurBordure)GetValue(StyleBordureProperty);
            set => SetValue(StyleBordureProperty, value);
        }

        /// <summary>
        /// Same ordering rule applies: keep this above OrientationProperty.
        /// </summary>
        private static readonly string OrientationPropPath = ReflexionHelper<BorderLine>.GetNomMembreSansAjout(x => x.Orientation);

        /// <summary>
        /// Orientation d'une bordure.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(OrientationPropPath
                                                                                                            , typeof(EnumOrientation)
                                                                                                            , typeof(BorderLine)
                                                                                                            , new UIPropertyMetadata(EnumOrientation.Horizontale));

        /// <summary>
        /// Retourne ou défini l'orientation d'une bordure.
        /// </summary>
        public EnumOrientation Orientation
        {
            get => (EnumOrientation)GetValue(OrientationProperty);
            set => SetValue(OrientationProperty, value);
        }

        /// <summary>
        /// Keep this above BorderColorProperty for the same reason. The default brush there is the
        /// shared Couleurs.Gris32Foreground instance, which every BorderLine uses until BorderColor
        /// is set.
        /// </summary>
        private static readonly string BorderColorPropPath = ReflexionHelper<BorderLine>.GetNomMembreSansAjout(x => x.BorderColor);

        /// <summary>    
        /// Couleur de la Bordure.
        /// </summary>
        public static readonly DependencyProperty BorderColorProperty = DependencyProperty.Register(BorderColorPropPath
                                                                                                   , typeof(SolidColorBrush)
                                                                                                   , typeof(BorderLine), new UIPropertyMetadata(Couleurs.Gris32Foreground)); // Foreground color comme valeur par défaut.

        /// <summary>
        /// Retourne ou défini la couleur de la Bordure.
        /// </summary>
        public SolidColorBrush BorderColor
        {
            get => (SolidColorBrush)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }
    }
}
