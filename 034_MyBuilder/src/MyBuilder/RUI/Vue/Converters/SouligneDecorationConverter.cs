/*
 * Builds a TextDecorationCollection from two bound flags: values[0] adds an underline and
 * values[1] adds a strikethrough. Both can be present together, giving a collection with two
 * decorations. Each call returns a new collection. Unset or non-bool inputs count as false, but at
 * least two values must be supplied. ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows;

using DataConverter = System.Windows.Data.IMultiValueConverter;

namespace MyBuilder.RUI.Vue.Converters
{


    public sealed class SouligneDecorationConverter : DataConverter
    {
        #region Méthodes Publiques

        #region IMultiValueConverter Membres

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            TextDecorationCollection decorationCollection = new TextDecorationCollection();
            // DependencyProperty.UnsetValue is not a bool, so an unresolved binding simply adds
            // nothing.
            if (values[0] is bool && (bool)values[0])
            {
                decorationCollection.Add(TextDecorations.Underline);    
            }
            if (values[1] is bool && (bool)values[1])
            {
                decorationCollection.Add(TextDecorations.Strikethrough); 
            }
            return decorationCollection;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion

        #endregion
    }
}
