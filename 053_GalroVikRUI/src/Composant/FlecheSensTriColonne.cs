/*
 * Declares a lookless control that holds two flags, IsSortAscend and IsSortDescend, both false by
 * default, for its default style to render. The flags are independent: setting one does not clear
 * the other.
 */
namespace GalroVik.RUI.Composant
{
    using System.Windows;
    using System.Windows.Controls;
    using Helper;
    using System.Linq.Expressions;
    using MyCore.FW.Helper;

    public sealed class FlecheSensTriColonne : Control
    {
        #region IsSortAscend

        /// <summary>
        /// Initialized before IsSortAscendProperty because static field initializers run in text
        /// order, and the registration needs this name.
        /// </summary>
        private static readonly string isSortAscendNom =
            ReflexionHelper<FlecheSensTriColonne>.GetNomMembreSansAjout(x => x.IsSortAscend);

        public static readonly DependencyProperty IsSortAscendProperty =
            DependencyProperty.Register(isSortAscendNom, typeof(bool), typeof(FlecheSensTriColonne),
                new UIPropertyMetadata(false));

        public bool IsSortAscend
        {
            get { return (bool)this.GetValue(FlecheSensTriColonne.IsSortAscendProperty); }
            set { this.SetValue(FlecheSensTriColonne.IsSortAscendProperty, value); }
        }

        #endregion

        #region IsSortDescend

        private static readonly string isSortDescendNom =
            ReflexionHelper<FlecheSensTriColonne>.GetNomMembreSansAjout(x => x.IsSortDescend);

        public static readonly DependencyProperty IsSortDescendProperty =
            DependencyProperty.Register(isSortDescendNom, typeof(bool), typeof(FlecheSensTriColonne),
                new UIPropertyMetadata(false));

        public bool IsSortDescend
        {
            get { return (bool)this.GetValue(FlecheSensTriColonne.IsSortDescendProperty); }
            set { this.SetValue(FlecheSensTriColonne.IsSortDescendProperty, value); }
        }

        #endregion

        /// <summary>
        /// Runs after the field initializers above and makes WPF apply the style keyed by this type
        /// instead of the Control default.
        /// </summary>
        static FlecheSensTriColonne()
        {
            // Attacher un style par défaut
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FlecheSensTriColonne), new FrameworkPropertyMetadata(typeof(FlecheSensTriColonne)));
        }
    }
}
