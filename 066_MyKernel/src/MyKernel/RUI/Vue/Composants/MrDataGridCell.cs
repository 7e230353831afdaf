using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MyKernel.RUI.VueModele;
using System;
using System.Collections.Generic;
using MyCore.FW.Helper;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// Cellule de DataGrid pour couleur de sélection
    /// </summary>
    public sealed class MrDataGridCell : DataGridCell
    {
        #region Fields

        /// <summary>
        /// Row element whose IsSelected this cell follows. It is resolved in SetEvent on each
        /// Loaded.
        /// </summary>
        private DataGridElementVM _dataGridElementVM;

        #endregion Fields

        #region Constructors

        public MrDataGridCell()
        {
            // The binding waits for Loaded because SetEvent reads the visual parent and
            // DataContext, which a freshly constructed cell does not yet have. Loaded can fire
            // again when the cell re-enters the tree, and SetBinding then replaces the earlier
            // binding.
            this.Loaded += OnLoaded;
        }

        #endregion Constructors

        #region Properties

        #region IsGrised

        /// <summary>
        /// Nom de la propriété IsGrised
        /// </summary>
        private static readonly string IsGrisedName = ReflexionHelper<MrDataGridCell>.GetNomMembreAvecAjout(p => p.IsGrised);

        /// <summary>
        /// Is the cell grised
        /// </summary>
        public static readonly DependencyProperty IsGrisedProperty = DependencyProperty.Register(IsGrisedName, typeof(Boolean), typeof(MrDataGridCell), new UIPropertyMetadata(false));

        public Boolean IsGrised
        {
            get
            {
                return ((Boolean)(base.GetValue(IsGrisedProperty)));
            }
            set
            {
                base.SetValue(IsGrisedProperty, value);
            }
        }

        #endregion IsGrised

        #region IsIndicateur

        /// <summary>
        /// Nom de la propriété IsIndicateur
        /// </summary>
        private static readonly string IsIndicateurName = ReflexionHelper<MrDataGridCell>.GetNomMembreSansAjout(p => p.IsIndicateur);

        /// <summary>
        /// Is the cell an indicateur
        /// </summary>
        public static readonly DependencyProperty IsIndicateurProperty = DependencyProperty.Register(IsIndicateurName, typeof(Boolean), typeof(MrDataGridCell), new UIPropertyMetadata(false));

        public Boolean IsIndicateur
        {
            get
            {
                return ((Boolean)(base.GetValue(IsIndicateurProperty)));
            }
            set
            {
                base.SetValue(IsIndicateurProperty, value);
            }
        }

        #endregion IsIndicateur

        #region IsIndicateurSuggered

        /// <summary>
        /// Nom de la propriété IsIndicateurSuggered
        /// </summary>
        private static readonly string IsIndicateurSuggeredName = ReflexionHelper<MrDataGridCell>.GetNomMembreSansAjout(p => p.IsIndicateurSuggered);

        /// <summary>
        /// Is the cell IsIndicateurSuggered
        /// </summary>
        public static readonly DependencyProperty IsIndicateurSuggeredProperty = DependencyProperty.Register(IsIndicateurSuggeredName, typeof(Boolean), typeof(MrDataGridCell), new UIPropertyMetadata(false));

        public Boolean IsIndicateurSuggered
        {
            get
            {
                return ((Boolean)(base.GetValue(IsIndicateurSuggeredProperty)));
            }
            set
            {
                base.SetValue(IsIndicateurSuggeredProperty, value);
            }
        }

        #endregion IsIndicateurSuggered

        #endregion Properties

        #region Methods

        /// <summary>
        /// Lie a l'eventPublisher la cellule correspondante
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">args</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetEvent();
        }

        /// <summary>
        /// Lie a l'eventPublisher la cellule correspondante
        /// </summary>
        private void SetEvent()
        {
            // When the DataContext is a list of elements, the cell's position among its panel's
            // children picks the matching element. For example, the third cell takes list[2]. The
            // list must then hold at least as many elements as the panel has cells.
            Panel panel = this.VisualParent as Panel;
            if (panel != null)
            {
                Int32 index = panel.Children.IndexOf(this);
                IList<DataGridElementVM> list = this.DataContext as IList<DataGridElementVM>;
                if (list != null)
                {
                    _dataGridElementVM = list[index];
                }
            }
            // Fallback for a cell whose DataContext is the element itself, or that has no panel
            // parent. The TwoWay binding below keeps cell selection and element selection in step
            // in both directions.
            if (_dataGridElementVM == null)
            {
                _dataGridElementVM = this.DataContext as DataGridElementVM;
            }

            // Si on le fait dans le xaml il ne recupere pas le dataElement (il est null)
            this.SetBinding(DataGridCell.IsSelectedProperty, new Binding
            {
                Path = new PropertyPath(SelectedSimpleBaseVM.IsSelectedName),
                Source = _dataGridElementVM,
                Mode = BindingMode.TwoWay
            });
        }

        #endregion Methods
    }
}
