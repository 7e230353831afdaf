using System.Windows.Controls;

namespace Dialogs
{
	/// <summary>
	/// Les trois formats du podium d'un champ (par le haut, autre, par le bas), leurs couleurs de remplissage et de texte.
	/// </summary>
	internal sealed partial class FormatPodiumView : UserControl
	{
		internal FormatPodiumView()
		{
			InitializeComponent();
		}
	}
}
