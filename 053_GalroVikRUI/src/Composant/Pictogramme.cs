/*
 * Control whose overridden DefaultStyleKey makes WPF look up its default style by the Pictogramme
 * type.
 */
namespace GalroVik.RUI.Composant
{
	using System.Windows;
	using System.Windows.Controls;

	public sealed class Pictogramme : Control
	{
		static Pictogramme()
		{
			DefaultStyleKeyProperty.OverrideMetadata(typeof(Pictogramme), new FrameworkPropertyMetadata(typeof(Pictogramme)));
		}

		public Pictogramme()
		: base()
		{
		}
	}
}
