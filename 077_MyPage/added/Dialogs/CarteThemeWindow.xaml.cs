using GalroVik.RUI.Vue.Fenetres;

namespace Dialogs
{
	/// <summary>
	/// L'échelle de couleurs d'un report carte : nombre de couleurs, seuils et dégradé.
	/// </summary>
	internal sealed partial class CarteThemeWindow : MyWindow
	{
		public override string NomUniquePourSizeForm => nameof(CarteThemeWindow);

		internal CarteThemeWindow(ColorScaleViewModel vm)
		{
			InitializeComponent();
			DataContext = vm;
		}
	}
}
