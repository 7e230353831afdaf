/*
 * Declares a control whose state is two booleans defaulting to false and a command defaulting to
 * null, all dependency properties for templates and bindings to use; it has no logic of its own.
 * Each wrapper only forwards to GetValue and SetValue, so styles and bindings that write a value
 * skip the setter.
 */
using MyCore.FW.Helper;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MyBuilder.RUI.Vue.Composants
{
    public class IconeFavoris : Control
    {
        /// <summary>
        /// Empty: nothing overrides DefaultStyleKey for this type, unlike ListBoxItemFormat.
        /// </summary>
        static IconeFavoris()
        {
        }

        #region C#
        /// <summary>
        /// Must stay above the Register call that reads it, because static initializers run in
        /// textual order and a later position would pass null as the name.
        /// </summary>
        static readonly string nmIsFavori = ReflexionHelper<IconeFavoris>.GetNomMembreSansAjout(x => x.IsFavori);
        public static readonly DependencyProperty IsFavoriProperty = DependencyProperty.Register(nmIsFavori, typeof(bool), typeof(IconeFavoris), new UIPropertyMetadata(false));
             
        static readonly string nmIsToujoursAfficherWhenChecked = ReflexionHelper<IconeFavoris>.GetNomMembreSansAjout(x => x.IsToujoursAfficherWhenChecked);
        public static readonly DependencyProperty IsToujoursAfficherWhenCheckedProperty = DependencyProperty.Register(nmIsToujoursAfficherWhenChecked, typeof(bool), typeof(IconeFavoris), new UIPropertyMetadata(false));

        static readonly string nmChampFavoriCommand = ReflexionHelper<IconeFavoris>.GetNomMembreSansAjout(x => x.ChampFavoriCommand);
        public static readonly DependencyProperty ChampFavoriCommandProperty = DependencyProperty.Register(nmChampFavoriCommand, typeof(ICommand), typeof(IconeFavoris), new UIPropertyMetadata(null));

        public bool IsFavori
        {
            get { return (bool)GetValue(IsFavoriProperty); }
            set { SetValue(IsFavoriProperty, value); }
        }

        public bool IsToujoursAfficherWhenChecked
        {
            get { return (bool)GetValue(IsToujoursAfficherWhenCheckedProperty); }
            set { SetValue(IsToujoursAfficherWhenCheckedProperty, value); }
        }

        public ICommand ChampFavoriCommand
        {
            get { return (ICommand)GetValue(ChampFavoriCommandProperty); }
            set { SetValue(ChampFavoriCommandProperty, value); }
        }
        #endregion
    }
}
