using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using MyCore.FW.Helper;

namespace GalroVik.RUI.Vue.Converters
{
    /// <summary>
    /// Convertis un booléen en visibilité
    /// </summary>
    /// <seealso cref="System.Windows.Data.IValueConverter" />
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public sealed class ConverterBoolToVisibility : IValueConverter, IMultiValueConverter
    {
        #region Variables privées

        private readonly bool _defaultBoolValue;
        private EnumConverterVisibility? _defaultVisibilityValue;
        private EnumBooleanComparer _booleanComparer;
        #endregion
        #region Constructeurs

        /// <summary>
        /// Initializes a new instance of the <see cref="ConverterBoolToVisibility"/> class.
        /// </summary>
        public ConverterBoolToVisibility()
        {
            BooleanComparer = EnumBooleanComparer.And;
            _defaultBoolValue = false;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConverterBoolToVisibility"/> class.
        /// </summary>
        /// <param name="defaultBoolValue">Valeur par défaut si de booléen.</param>
        public ConverterBoolToVisibility(bool defaultBoolValue)
        {
            BooleanComparer = EnumBooleanComparer.And;
            _defaultBoolValue = defaultBoolValue;
        }

        #endregion

        #region Méthodes privées

        private bool GetDefaultBoolValue()
            {
                return _defaultBoolValue;
            }

        internal EnumConverterVisibility? GetDefaultVisibilityValue()
        {
            return _defaultVisibilityValue;
        }

        internal void SetDefaultVisibilityValue(EnumConverterVisibility? value)
        {
            _defaultVisibilityValue = value;
        }
        #endregion

        #region Méthodes publiques

        /// <summary>
        /// Convertit la valeur pour sa transmission à la source.
        /// </summary>
        /// <param name="value">La valeur produite par la cible du binding.</param>
        /// <param name="targetType">Le Type de conversion.</param>
        /// <param name="parameter">Le paramètre. Comporte soit EnumConverterVisibility, string</param>
        /// <param name="culture">La culture à utiliser. La culture du convertisseur sera prioritaire s'il est défini au préalable.</param>
        /// <returns>Une valeur convertie. Si la méthode retourne null, la valeur null valide est utilisée.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // In the designer, the element is always shown so that it stays visible.
            if (ResourceDictionaryDesign.IsInDesignMode)
                return Visibility.Visible;

            // The visibility mode set on the converter takes precedence over the one passed as the
            // parameter. If neither is given, the mode is Collapse.
            var result = EnumConverterVisibility.Collapse;

            if (GetDefaultVisibilityValue().HasValue)
                result = GetDefaultVisibilityValue().Value;
            else if (parameter is EnumConverterVisibility)
                result = (EnumConverterVisibility)parameter;

            // A null value uses the default from the constructor. A value that is not null and not
            // a bool throws here.
            return Transformer(result, (bool)(value ?? GetDefaultBoolValue()));
        }

        /// <summary>
        /// Convertit la valeur en provenance de la source.
        /// </summary>
        /// <param name="value">La valeur provenant de la source du binding.</param>
        /// <param name="targetType">Le type vers lequel convertir.</param>
        /// <param name="parameter">Le paramètre. Comporte soit EnumConverterVisibility, string</param>
        /// <param name="culture">La culture à utiliser. La culture du convertisseur sera prioritaire s'il est défini au préalable.</param>
        /// <returns>Une valeur convertie. Si la méthode retourne null, la valeur null valide est utilisée.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var result = EnumConverterVisibility.Collapse;
            if (GetDefaultVisibilityValue().HasValue)
                result = GetDefaultVisibilityValue().Value;
            else if (parameter is EnumConverterVisibility)
                result = (EnumConverterVisibility)parameter;

            if (value is Visibility)
            {
                // In the inverted modes, a visible element maps back to false.
                if (result.IsIn(new[] { EnumConverterVisibility.CollapseInvert, EnumConverterVisibility.HiddenInvert }))
                    return (Visibility)value != Visibility.Visible;

                return (Visibility)value == Visibility.Visible;
            }

            // Values that are not a Visibility leave the source unchanged.
            return DependencyProperty.UnsetValue;
        }

        private EnumBooleanComparer GetBooleanComparer()
        {
            return _booleanComparer;
        }
        /// <summary>
        /// Obtient ou définit le comparateur de booléen utilisé.
        /// </summary>
        /// <value>
        /// Le comparateur de booléen.
        /// </value>
        public EnumBooleanComparer BooleanComparer
        {
            set => _booleanComparer = value;
        }

        /// <summary>
        /// Converts source values to a value for the binding target. The data binding engine calls this method when it propagates the values from source bindings to the binding target.
        /// </summary>
        /// <param name="values">The array of values that the source bindings in the <see cref="T:System.Windows.Data.MultiBinding" /> produces. The value  indicates that the source binding has no value to provide for conversion.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value.If the method returns null, the valid null value is used.A return value of indicates that the converter did not produce a value, and that the binding will use the value instead.
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var result = EnumConverterVisibility.Collapse;
            if (GetDefaultVisibilityValue().HasValue)
                result = GetDefaultVisibilityValue().Value;
            else if (parameter is EnumConverterVisibility)
                result = (EnumConverterVisibility)parameter;
            
            // If any value is not a bool, such as an unset binding, the result is calculated as if
            // the condition were true, so the element is shown in the plain modes.
            if (!values.All(item => item is bool))
                return Transformer(result, true);

            // The bools are combined with And by default, or with Or if BooleanComparer is Or. For
            // example, with And, true and false gives false, so the element is collapsed.
            return Transformer(result, values.Select(item => (bool)item).Aggregate(Transformer));
        }

        /// <summary>
        /// Converts a binding target value to the source binding values.
        /// </summary>
        /// <param name="value">The value that the binding target produces.</param>
        /// <param name="targetTypes">The array of types to convert to. The array length indicates the number and types of values that are suggested for the method to return.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// An array of values that have been converted from the target value back to the source values.
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }

        /// <summary>
        /// This maps the mode and the condition to a Visibility. An unknown mode behaves like
        /// Collapse.
        /// </summary>
        private static Visibility Transformer(EnumConverterVisibility visibilityType, bool booleanValue)
        {
            switch (visibilityType)
            {
                case EnumConverterVisibility.Collapse:
                    return booleanValue ? Visibility.Visible : Visibility.Collapsed;

                case EnumConverterVisibility.Hidden:
                    return booleanValue ? Visibility.Visible : Visibility.Hidden;

                case EnumConverterVisibility.CollapseInvert:
                    return booleanValue ? Visibility.Collapsed : Visibility.Visible;

                case EnumConverterVisibility.HiddenInvert:
                    return booleanValue ? Visibility.Hidden : Visibility.Visible;

                default:
                    return booleanValue ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        
        private bool Transformer(bool a, bool b)
        {
            if (GetBooleanComparer() == EnumBooleanComparer.Or)
                return a || b;
            return a && b;
        }
        #endregion
    }
}
