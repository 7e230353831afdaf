/*
 * Wraps a single GridViewColumn, which XAML can supply as the element's content, and hands it out
 * as a one-item list through GetColumns.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using MyCore.FW;
using MyCore.FW.Helper;
using System.Windows.Markup;

namespace GalroVik.RUI.Composant.GridViewColonneDynamique
{
    [ContentProperty("Column")]
    public class ColumnSimple : DependencyObject, IColumnBase
    {
        #region Variables locales

        static readonly String nomColumn = ReflexionHelper<ColumnSimple>.GetNomMembreAvecAjout(x => x.Column);

        #endregion

        #region Propriétés de dépendance

        /// <summary>
        /// Defaults to null; GetColumns still returns a one-element list then, holding null.
        /// </summary>
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.Register(nomColumn, typeof(GridViewColumn),
            typeof(ColumnSimple), new UIPropertyMetadata(null));
        #endregion

        #region Constructeur

        public ColumnSimple()
        {
        }
        #endregion

        #region Propriétés CLR

        public GridViewColumn Column
        {
            get { return (GridViewColumn)GetValue(ColumnProperty); }
            set { SetValue(ColumnProperty, value); }
        }
        #endregion

        #region Methodes

        public IEnumerable<GridViewColumn> GetColumns()
        {
            // A new list is made on each call, but it holds the same column instance every time.
            return new List<GridViewColumn>() { Column };
        }
        #endregion
    }
}
