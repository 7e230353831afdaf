using GalroVik.RUI.Vue.Fenetres;

namespace Dialogs
{
	/// <summary>
	/// Les couleurs d'un report waterfall (hausse, baisse, total...).
	/// </summary>
	internal sealed partial class WaterfallThemeWindow : MyWindow
	{
		public override string NomUniquePourSizeForm => nameof(WaterfallThemeWindow);

		internal WaterfallThemeWindow(WaterfallColorsVM vm)
		{
			InitializeComponent();
			DataContext = vm;
		}
	}
}
