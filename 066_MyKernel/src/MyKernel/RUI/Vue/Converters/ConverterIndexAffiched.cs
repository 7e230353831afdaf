/*
 * Gives the one-based position of an item container inside its items control, optionally formatted
 * through the converter parameter.
 */
namespace MyKernel.RUI.Vue.Converters
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using MyCore.FW.Classe;
    using MyCore.FW.Helper;

    [ComplexType]
    public sealed class ConverterIndexAffiched : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // An unset value, a value that is not a DependencyObject, or one that no items control
            // owns as a container all give 0.
            if (value == DependencyProperty.UnsetValue)
            {
                return 0;
            }
            DependencyObject ele = value as DependencyObject;
            if (ele != null)
            {
                ItemsControl itemsControl = ItemsControl.ItemsControlFromItemContainer(ele);
                if (itemsControl != null)
                {
                    // IndexFromContainer returns -1 for an element it did not generate, so num is
                    // then 0; the third container gives 3.
                    int num = itemsControl.ItemContainerGenerator.IndexFromContainer(ele) + 1;
                    string text = parameter as string;
                    // A string parameter is used as a format with the number as {0}, e.g. "Item
                    // {0}" gives "Item 3"; without one the number is returned as an int.
                    if (text != null)
                    {
                        return string.Format(text, num);
                    }
                    return num;
                }
            }
            return 0;
        }

        [NotLocalizable("NIE => Rien")]
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
