/*
 * Widens every Button child of a stack panel to the widest one on each render, by setting each
 * button's MinWidth to the largest ActualWidth among them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace GalroVik.RUI.Composant
{
	public sealed class MrButtonPanel : StackPanel
	{
		private bool _referencesMisAJour;

		protected override void OnRender(DrawingContext dc)
		{
			base.OnRender(dc);

			if (true == _referencesMisAJour)
			{
				return;
			}

			_referencesMisAJour = true;

			// Example: buttons 80 and 120 wide both get MinWidth 120.
			var largeurMax = 0.0;
			var buttons = Children.OfType<Button>().ToList();

			foreach (var button in buttons)
			{
				largeurMax = Math.Max(largeurMax, button.ActualWidth);
			}

			foreach (var button in buttons)
			{
				button.MinWidth = largeurMax;
			}

			_referencesMisAJour = false;
		}
	}
}
