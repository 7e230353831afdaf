/*
 * Selects the tab of a TabControl whose Tag equals a bound enum value, and falls back to the first
 * tab. On write-back it returns the chosen tab's Tag and parent. values[0] is the enum and
 * values[1] the TabControl.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    public class ConverterTabControlSelection : IMultiValueConverter
    {
        #region Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A value count other than two, an unset control, or a control with no items yields
            // null.
            if (values.Length != 2)
            {
                return null;
            }

            if (values[1] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            TabControl tabControl = (TabControl)values[1];

            if (tabControl.Items.Count == 0)
            {
                return null;
            }

            // An unset enum value selects the first tab.
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return tabControl.Items.GetItemAt(0);
            }

            Enum tabItemTag = (Enum)values[0];

            // Every item must be a TabItem with a non-null Tag for this loop and the Equals call
            // to succeed.
            foreach (TabItem item in tabControl.Items)
            {
                if (item.Tag.Equals(tabItemTag))
                {
                    return item;
                }
            }

            return tabControl.Items.GetItemAt(0);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            TabItem tab = (TabItem)value;
            return [tab.Tag, tab.Parent];
        }

        #endregion Methods
    }
}
