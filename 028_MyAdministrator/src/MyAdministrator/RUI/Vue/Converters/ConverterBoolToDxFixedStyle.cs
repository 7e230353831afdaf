/*
 * Maps a boolean binding to a DevExpress grid FixedStyle. True pins the column to the left. False,
 * null or any non-boolean value leaves it unpinned. ConvertBack throws, so the converter is
 * one-way only.
 */
using System.Windows.Data;
using DevExpress.Xpf.Grid;

namespace MyAdministrator.RUI.Vue.Converters
{
    public sealed class ConverterBoolToDxFixedStyle : IValueConverter
    {
        public ConverterBoolToDxFixedStyle()
        {
        }

        /// <summary>
        /// Uses pattern matching so a boxed bool is unwrapped. Anything else falls through to
        /// FixedStyle.None rather than throwing.
        /// </summary>
        public object Convert(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool estFixeGauche)
            {
                return estFixeGauche ? FixedStyle.Left : FixedStyle.None;
            }

            return FixedStyle.None;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
