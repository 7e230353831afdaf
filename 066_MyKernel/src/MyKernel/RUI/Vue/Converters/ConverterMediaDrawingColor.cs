/*
 * Converts a colour between System.Drawing and WPF media types in whichever direction the input
 * needs, keeping all four channels; other inputs give null.
 */
namespace MyKernel.RUI.Vue.Converters
{
	using System;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Data;
	using MyCore.FW.Classe;

	[ComplexType]
	public sealed class ConverterMediaDrawingColor : IValueConverter
	{
		public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			if (value is Color v)
			{
				return new System.Windows.Media.Color(){R = v.R, A = v.A, G = v.G, B = v.B};
			}

			if (value is System.Windows.Media.Color color)
			{
				return Color.FromArgb(color.A, color.R, color.G, color.B);
			}

			return null;
		}

		[NotLocalizable("NIE => Rien")]
		public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
		{
			// Because Convert already handles both directions, ConvertBack simply reuses it.
			return Convert(value, targetType, parameter, culture);
		}
	}
}
