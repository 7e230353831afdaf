/*
 * Hides the element for a GridView column when that column is the last in its grid, and shows it
 * otherwise. values[0] must be the GridViewColumn and values[1] its GridView. When the inputs do
 * not have that shape, the converter throws an InterneException with a translated message instead
 * of returning a value.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MyCore.FW.Classe;
using GalroVik.Traduction2;

namespace GalroVik.RUI.Vue.Converters
{
    public sealed class ConverterRangGridViewColumnToVisibility : IMultiValueConverter
    {
        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Fewer than three bound values are rejected here; only the first two are read below.
            if (values == DependencyProperty.UnsetValue || values.Length <= 2)
            {
                throw new InterneException(Resx.ConstanteTrad.Traduire(EnumCat.Exception, (int)EnumNumException.VUE_CONVERTER_INVISIBLE_COLUMN));
            }

            GridViewColumn viewColumn = values[0] as GridViewColumn;

            if (viewColumn != null)
            {
                GridView viewGrid = values[1] as GridView;
                if (viewGrid != null)
                {
                    ObservableCollection<GridViewColumn> vCollection = viewGrid.Columns;
                    // A column that is not in the collection gives -1, which shows as Visible
                    // unless the collection is empty.
                    int vTemp = vCollection.IndexOf(viewColumn);
                    return (vTemp == vCollection.Count - 1) ? Visibility.Collapsed : Visibility.Visible;
                }
            }

            throw new InterneException(Resx.ConstanteTrad.Traduire(EnumCat.Exception, (int)EnumNumException.VUE_CONVERTER_ERROR_COLUMN));
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
