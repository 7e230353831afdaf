/*
 * Empty Control subclass with only a parameterless constructor.
 */
namespace GalroVik.RUI.Composant
{
	using System.Windows.Controls;

	public sealed class PictoExtension : Control
	{
		public PictoExtension()
		: base()
		{
		}
	}
}
