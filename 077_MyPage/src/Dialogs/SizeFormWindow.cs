/*
 * Window whose DataContext is the EmbeddedDashboardSettings passed in, assigned right after the
 * component is initialised.
 */
using GalroVik.RUI.Vue.Fenetres;
using MyPage.RUI.VueModele;

namespace Dialogs
{
	internal sealed partial class SizeFormWindow : MyWindow
	{
		internal SizeFormWindow(EmbeddedDashboardSettings actionTableauCroise)
		{
			InitializeComponent();
			DataContext = actionTableauCroise;
		}
		
		public override string NomUniquePourSizeForm => ConfigStore.zt(1897956434);
	}
}
