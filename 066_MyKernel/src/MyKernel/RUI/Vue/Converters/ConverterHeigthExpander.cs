/*
 * Chooses between the strings "Auto" and "70" for a height from a boolean value; as a markup
 * extension returning itself, it can be written inline in XAML without a resource entry.
 */
namespace MyKernel.RUI.Vue.Converters
{
    using MyCore.FW.Classe;
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using System.Windows.Markup;

    [ComplexType]
    public sealed class ConverterHeigthExpander : MarkupExtension, IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a parameter that is exactly boolean false reverses the mapping; null or any
            // other parameter takes the default branch below.
            if (parameter is bool && ((bool)parameter) == false)
            {
                // Object.Equals with true matches only a boxed true, so null or non-boolean values
                // take the else branch.
                if (Object.Equals(value, true) == true)
                {
                    return ("Auto");
                }
                else
                {
                    return ("70");
                }
            }
            else
            {
                // Default mapping: true gives "70", anything else gives "Auto".
                if (Object.Equals(value, true) == true)
                {
                    return ("70");
                }
                else
                {
                    return ("Auto");
                }
            }
        }

        [NotLocalizable("NIE => Rien")]
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }
    }
}
