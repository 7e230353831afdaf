/*
 * Maps the Haut, Bas and Centre alignment values to WPF VerticalAlignment for one-way bindings. A
 * value of another type, or null, becomes Top, and any other enum value throws
 * ArgumentOutOfRangeException.
 */
using MyTableur.FW.FW.MyEnum;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MyPage.RUI.Vue.Converters
{
	public sealed class ConverterEnumAlignementVerticalToVerticalAlignment : IValueConverter
	{
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2214:Ne pas appeler des méthodes virtuelles dans les constructeurs")]
		public ConverterEnumAlignementVerticalToVerticalAlignment()
		{
		}
		
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is EnumAlignementVertical enumAlignementVertical)
			{
				switch (enumAlignementVertical)
				{
					case EnumAlignementVertical.Haut:
						return VerticalAlignment.Top;
					case EnumAlignementVertical.Bas:
						return VerticalAlignment.Bottom;
					case EnumAlignementVertical.Centre:
						return VerticalAlignment.Center;
					default:
						// Reached by any enum value other than the three handled above, including
						// an undefined number cast to the enum.
						throw new ArgumentOutOfRangeException();
				}
			}
			return VerticalAlignment.Top;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
