/*
 * A list item that keeps its grid row, column and spans as dependency properties and copies each
 * change onto the matching Grid attached property on itself, so a Grid holding the container can
 * place it. GridBox reads the same four values to compute rectangular selections.
 */
using System.Windows;
using System.Windows.Controls;

namespace GalroVik.RUI.Composant
{
    public class GridBoxItem : ListBoxItem
    {
        #region Propriétés de dépendance

        /// <summary>
        /// All four default to 0. Change callbacks run only when a value changes, so an item whose
        /// spans are never set keeps the Grid's own span default of 1 while LigneSpan and
        /// ColonneSpan still read 0.
        /// </summary>
        public static readonly DependencyProperty LigneProperty = DependencyProperty.Register("Ligne", typeof(int), typeof(GridBoxItem), new PropertyMetadata(0, OnLigneChanged));
        public static readonly DependencyProperty LigneSpanProperty = DependencyProperty.Register("LigneSpan", typeof(int), typeof(GridBoxItem), new PropertyMetadata(0, OnLigneSpanChanged));
        public static readonly DependencyProperty ColonneProperty = DependencyProperty.Register("Colonne", typeof(int), typeof(GridBoxItem), new PropertyMetadata(0, OnColonneChanged));
        public static readonly DependencyProperty ColonneSpanProperty = DependencyProperty.Register("ColonneSpan", typeof(int), typeof(GridBoxItem), new PropertyMetadata(0, OnColonneSpanChanged));
        #endregion

        #region Constructeur

        static GridBoxItem()
        {
            // Directs style lookup to a style keyed by GridBoxItem instead of the ListBoxItem one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(GridBoxItem), new FrameworkPropertyMetadata(typeof(GridBoxItem)));
        }

        public GridBoxItem()
        {
        }
        #endregion

        #region Evénements

        static void OnLigneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Writes the new value onto the item as Grid.Row; the three callbacks below do the
            // same for Grid.RowSpan, Grid.Column and Grid.ColumnSpan.
            d.SetValue(Grid.RowProperty, e.NewValue);
        }

        public int Ligne
        {
            get { return (int)GetValue(LigneProperty); }
            set { SetValue(LigneProperty, value); }
        }

        static void OnLigneSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(Grid.RowSpanProperty, e.NewValue);
        }

        public int LigneSpan
        {
            get { return (int)GetValue(LigneSpanProperty); }
            set { SetValue(LigneSpanProperty, value); }
        }

        static void OnColonneChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(Grid.ColumnProperty, e.NewValue);
        }

        public int Colonne
        {
            get { return (int)GetValue(ColonneProperty); }
            set { SetValue(ColonneProperty, value); }
        }

        static void OnColonneSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.SetValue(Grid.ColumnSpanProperty, e.NewValue);
        }

        public int ColonneSpan
        {
            get { return (int)GetValue(ColonneSpanProperty); }
            set { SetValue(ColonneSpanProperty, value); }
        }
        #endregion
    }
}
