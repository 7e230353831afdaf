using MyKernel.RUI.VueModele;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// DataGridCellsPresenter utilise dans MrDataGridListView
    /// </summary>
    public sealed class MrDataGridCellsPresenter : DataGridCellsPresenter
    {
        #region Constructors

        /// <summary>
        /// Constructeur de la classe
        /// </summary>
        public MrDataGridCellsPresenter()
        { }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Appelle le presented correspondant pour la ligne de DataGrid
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            // Every cell this presenter generates is an MrDataGridCell, so each cell binds its
            // selection to its row element.
            return new MrDataGridCell();
        }

        #endregion Methods
    }
}
