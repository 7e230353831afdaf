/*
 * Folds any number of bound booleans into one result, with And or Or chosen by BooleanComparer.
 * The constructor sets it to And.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace GalroVik.RUI.Vue.Converters
{
    public class ConverterMutliBool : IMultiValueConverter
    {
        #region properties

        private EnumBooleanComparer _myBooleanComparer;

        /// <summary>
        /// The getter is private, so outside code can set the mode but only the aggregation reads
        /// it.
        /// </summary>
        public EnumBooleanComparer BooleanComparer
        {
            private get => _myBooleanComparer;
            set => _myBooleanComparer = value;
        }

        #endregion properties

        #region consructors

        public ConverterMutliBool()
        {
            BooleanComparer = EnumBooleanComparer.And;
        }

        #endregion consructors

        #region methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any bound value is not a bool, such as DependencyProperty.UnsetValue, the result
            // is false whatever the mode.
            if (!values.All(b => b is bool))
            {
                return false;
            }

            // Aggregate without a seed starts from the first value. Example: true, false, true
            // gives false with And and true with Or.
            return values.Select(b => (bool)b).Aggregate(AggregateBooleans);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        private bool AggregateBooleans(bool seed, bool element)
        {
            // Any comparer value other than And or Or falls into the discard arm and behaves as
            // Or.
            return BooleanComparer switch
            {
                EnumBooleanComparer.And => seed && element,
                EnumBooleanComparer.Or => seed || element,
                _ => seed || element
            };
        }

        #endregion methods
    }
}
