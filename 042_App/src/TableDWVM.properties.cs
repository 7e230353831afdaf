using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MyCore.FW.Helper;
using MyData.BI.Classe;
using MyData.RUI.VueModele;
using MyData.RUI.VueModele.Interface;
using GalroVik.FW.Donnees;
using GalroVik.RUI.VueModele;
using MyKernel.RUI.VueModele;
using MyKernel.RUI.VueModele.MyEnum;

internal class ComposeTypeVisibilityConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Without exactly three resolved bindings the choice stays hidden rather than casting an
        // unset value.
        if (values == DependencyProperty.UnsetValue
            || values.Length != 3 || values[0] == DependencyProperty.UnsetValue || values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue)
        {
            return Visibility.Collapsed;
        }

        var isDimension = (bool)values[0];
        var cible = (EnumTypeComposeChampVM)values[1];
        var ctx = values[2];

        // The row context may be a plain list item or a selectable one; any other context leaves
        // this null and the choice hidden.
        EnumTypeComposeChampVM? itemCible = null;
        if (ctx is ItemListeVM<EnumTypeComposeChampVM> itemTypeVM)
        {
            itemCible = itemTypeVM.Item;
        }
        else if (ctx is ItemListeSelectableVM<EnumTypeComposeChampVM> itemChampTypeVM)
        {
            itemCible = itemChampTypeVM.Item;
        }

        // Visible only for a dimension whose composed type is Standard or Dimension and whose row
        // item equals that type.
#if AUTRE_VERSION_TYPE_COMPOSE
        if (isDimension && cible.IsIn(EnumTypeComposeChampVM.Standard, EnumTypeComposeChampVM.Dimension) && itemCible.HasValue)
        {
            if (itemCible == cible)
            {
                return Visibility.Visible;
            }
        }
#endif

        return Visibility.Collapsed;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        // Visibility is display only and never written back.
        throw new NotSupportedException();
    }
}
