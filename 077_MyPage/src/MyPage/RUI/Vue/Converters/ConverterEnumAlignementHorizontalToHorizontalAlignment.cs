/*
 * Maps the Gauche, Droite and Centre alignment values to WPF HorizontalAlignment for one-way
 * bindings. A value of another type, or null, becomes Left, and any other enum value throws
 * ArgumentOutOfRangeException.
 */
using MyTableur.FW.FW.MyEnum;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace MyPage.RUI.Vue.Converters
{
	public sealed class ConverterEnumAlignementHorizontalToHorizontalAlignment : IValueConverter
	{
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2214:Ne pas appeler des méthodes virtuelles dans les constructeurs")]
		public ConverterEnumAlignementHorizontalToHorizontalAlignment()
		{
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value is EnumAlignementHorizontal enumAlignementHorizontal)
			{
				switch (enumAlignementHorizontal)
				{
					case EnumAlignementHorizontal.Gauche:
						return HorizontalAlignment.Left;
					case EnumAlignementHorizontal.Droite:
						return HorizontalAlignment.Right;
					case EnumAlignementHorizontal.Centre:
						return HorizontalAlignment.Center;
					default:
						// Reached by any enum value other than the three handled above, including
						// an undefined number cast to the enum.
						throw new ArgumentOutOfRangeException();
				}
			}
			return HorizontalAlignment.Left;
		}
		
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
