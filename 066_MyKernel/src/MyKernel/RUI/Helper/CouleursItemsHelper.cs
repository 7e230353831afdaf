using System.Windows.Media;
using GalroVik.RUI.Vue.Resources;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.RUI.Helper;

public static class CouleursItemsHelper
{
	public static SolidColorBrush ModeleCharged => Couleurs.TelbeZaPrincipal;

	public static SolidColorBrush ModeleAutoOuIndicateur => Couleurs.BuilderPrincipal;

	public static SolidColorBrush ModeleTpsReelOuDimensionAnalyse => Couleurs.DataPrincipal;

	/// <summary>
	/// Maps a load state to its item brush: automatic load in the Builder's colour, load through the ETL in the
	/// loaded-model colour, real time (no ETL) in the Data colour; any state without a colour of its own yields null, so
	/// callers must handle a missing brush.
	/// </summary>
	public static SolidColorBrush? GetEtatChargementCouleur(EnumChargementETL chargementETL)
	{
		return chargementETL switch
		{
			EnumChargementETL.Automatique => ModeleAutoOuIndicateur, 
			EnumChargementETL.AvecETL => ModeleCharged, 
			EnumChargementETL.SansETL => ModeleTpsReelOuDimensionAnalyse, 
			_ => null, 
		};
	}
}
