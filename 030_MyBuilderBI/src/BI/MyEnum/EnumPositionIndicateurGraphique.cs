/*
 * Positions an indicator can take in a chart, nine values.
 */
namespace MyBuilder.BI.BI.MyEnum
{
	public enum EnumPositionIndicateurGraphique
	{
		Infobulle,
		Principale,
		Secondaire,
		Tertiaire,
		Tableau,
		IndicateurInfobulle,
		IndicateurPrincipal,
		IndicateurSecondaire,
		IndicateurTertiaire
	}
}
