using GalroVik.BI.Helper;
using GalroVik.FW.Class;
using GalroVik.RUI.VueModele;
using GalroVik.RUI.VueModele.Interface;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.RUI.VueModele;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


namespace MyKernel.RUI.Vue.Composants
{
    /// <summary>
    /// Datagrid spécifique pour gérer les tableurs
    /// </summary>
    public sealed partial class DataGridTableur : DataGrid
    {
        /// <summary>
        /// Itération sur toutes les cellules de la grille
        /// </summary>
        /// <returns>Retourne un itérateur sur les cellules</returns>
        public IEnumerable<MrDataGridCell> EnumererToutesCellules()
        {
            // Row count comes from the items view, not the source, so rows hidden by filtering are
            // not walked; an empty grid stops here before the first row is read.
            var nb = ((CollectionView)Items).Count;
            if (nb == 0)
            {
                yield break;
            }
            // Column count is taken from the first row only, so every row is assumed to have as
            // many cells as the first.
            var nbc = ItemsSource.OfType<GridRow>().First().Count;
            for (int i = 0; i < nb; i++)
            {
                for (int j = 0; j < nbc; j++)
                {
                    var cell = GetCell(i, j);
                    yield return cell;
                }
            }
        }

    }
}
