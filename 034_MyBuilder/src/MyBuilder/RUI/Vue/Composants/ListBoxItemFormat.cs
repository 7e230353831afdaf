/*
 * Declares a list box item carrying four integer dependency properties for a style or panel to
 * read: two positions defaulting to 0 and two extents defaulting to 1. The static constructor
 * redirects default style lookup to this type. Each property name is computed from a lambda over
 * its wrapper and is declared before the Register call that uses it, since static fields
 * initialize in textual order.
 */
using MyCore.FW.Helper;
using System.Windows;
using System.Windows.Controls;

namespace MyBuilder.RUI.Vue.Composants
{
    public sealed class ListBoxItemFormat : ListBoxItem
    {
        static ListBoxItemFormat()
        {
            // Without this override the item keeps the ListBoxItem default style key; with it, the
            // theme style is looked up by typeof(ListBoxItemFormat).
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ListBoxItemFormat), new FrameworkPropertyMetadata(typeof(ListBoxItemFormat)));
        }

        #region C#
        public ListBoxItemFormat()
        {
        }
         
        static readonly string nmLigne = ReflexionHelper<ListBoxItemFormat>.GetNomMembreSansAjout(x => x.Ligne);
        public static readonly DependencyProperty LigneProperty = DependencyProperty.Register(nmLigne, typeof(int), typeof(ListBoxItemFormat), new UIPropertyMetadata(0));

        static readonly string nmColonne = ReflexionHelper<ListBoxItemFormat>.GetNomMembreSansAjout(x => x.Colonne);
        public static readonly DependencyProperty ColonneProperty = DependencyProperty.Register(nmColonne, typeof(int), typeof(ListBoxItemFormat), new UIPropertyMetadata(0));

        static readonly string nmEtendueColonne = ReflexionHelper<ListBoxItemFormat>.GetNomMembreSansAjout(x => x.EtendueColonne);
        /// <summary>
        /// Extents default to 1 and positions to 0. No validation callback is registered, so zero
        /// or negative values are stored as given.
        /// </summary>
        public static readonly DependencyProperty EtendueColonneProperty = DependencyProperty.Register(nmEtendueColonne, typeof(int), typeof(ListBoxItemFormat), new UIPropertyMetadata(1));

        static readonly string nmEtendueLigne = ReflexionHelper<ListBoxItemFormat>.GetNomMembreSansAjout(x => x.EtendueLigne);
        public static readonly DependencyProperty EtendueLigneProperty = DependencyProperty.Register(nmEtendueLigne, typeof(int), typeof(ListBoxItemFormat), new UIPropertyMetadata(1));

        public int Ligne
        {
            get { return (int)GetValue(LigneProperty); }
            set { SetValue(LigneProperty, value); }
        }

        public int Colonne
        {
            get { return (int)GetValue(ColonneProperty); }
            set { SetValue(ColonneProperty, value); }
        }

        public int EtendueColonne
        {
            get { return (int)GetValue(EtendueColonneProperty); }
            set { SetValue(EtendueColonneProperty, value); }
        }

        public int EtendueLigne
        {
            get { return (int)GetValue(EtendueLigneProperty); }
            set { SetValue(EtendueLigneProperty, value); }
        }
        #endregion
    }
}
