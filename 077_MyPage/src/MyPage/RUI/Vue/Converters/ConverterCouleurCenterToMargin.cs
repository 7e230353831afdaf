/*
 * Turns a palette colour view model into the Thickness of its cell. The base margin is 1 on the
 * left and right and 0 at the top and bottom. Instance settings then add a bottom margin for the
 * 100 shade and a right margin for the colour at the configured index or for the no-colour entry.
 * When left alignment is on, the first colour's shades below 100 get a fixed left indent of 27.
 * Conversion works in one direction only.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using MyPage.RUI.VueModele;

namespace MyPage.RUI.Vue.Converters
{
	public sealed class ConverterCouleurCenterToMargin : IValueConverter
	{
		/// <summary>
		/// These settings are read by Convert, change only through the internal setters, and
		/// default to 0 or false.
		/// </summary>
		private double bottomMargin;
		
		private double rightMargin;
		
		private int paletteIndex;
		
		private bool isLeftAligned;
		
		[method: System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2214:Ne pas appeler des méthodes virtuelles dans les constructeurs")]
		public ConverterCouleurCenterToMargin()
		{
		}
		
		internal double GetBottomMargin()
		{
			return bottomMargin;
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2214:Ne pas appeler des méthodes virtuelles dans les constructeurs")]
		internal void SetBottomMargin(double value)
		{
			bottomMargin = value;
		}
		
		internal double GetRightMargin()
		{
			return rightMargin;
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2214:Ne pas appeler des méthodes virtuelles dans les constructeurs")]
		internal void SetRightMargin(double value)
		{
			rightMargin = value;
		}
		
		internal int GetPaletteIndex()
		{
			return paletteIndex;
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2214:Ne pas appeler des méthodes virtuelles dans les constructeurs")]
		internal void SetPaletteIndex(int value)
		{
			paletteIndex = value;
		}
		
		internal bool GetIsLeftAligned()
		{
			return isLeftAligned;
		}
		
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Usage", "CA2214:Ne pas appeler des méthodes virtuelles dans les constructeurs")]
		internal void SetIsLeftAligned(bool value)
		{
			isLeftAligned = value;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Any value that is not a CouleurPaletteVM, null included, gets this default margin.
			Thickness margin = new(1d, 0d, 1d, 0d);
			if (value is CouleurPaletteVM couleurPaletteVM)
			{
				if (couleurPaletteVM.IsNuance100)
				{
					margin.Bottom = GetBottomMargin();
				}
				if (couleurPaletteVM.GetIndexCouleur() == GetPaletteIndex() || couleurPaletteVM.IsSansCouleur)
				{
					margin.Right = GetRightMargin();
				}
				// With isLeftAligned true, colour index 0 at shade 50 gets Left = 27; its Right
				// also changes if paletteIndex is 0. Shade 100 and the no-colour entry keep Left =
				// 1.
				if (GetIsLeftAligned() && !couleurPaletteVM.IsSansCouleur && couleurPaletteVM.GetIndexCouleur() == 0 && couleurPaletteVM.GetNuance() < 100)
				{
					margin.Left = 27d;
				}
			}
			return margin;
		}
		
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
