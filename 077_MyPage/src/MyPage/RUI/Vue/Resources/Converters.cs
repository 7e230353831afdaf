/*
 * Holds one shared instance of each converter as a static field. Three of these fields use the
 * same margin converter type and differ only in the margins, palette index and alignment that the
 * static constructor sets on them.
 */
using MyPage.RUI.Vue.Converters;

namespace MyPage.RUI.Vue.Resources
{
	public static class Converters
	{
		public static readonly ConverterTypeReportToPictogramme            ConverterTypeReportToPictogramme            = new ConverterTypeReportToPictogramme();
		public static readonly ConverterEnumAlignementHorizontalToHorizontalAlignment ConverterEnumAlignementHorizontalToHorizontalAlignment = new ConverterEnumAlignementHorizontalToHorizontalAlignment();

		public static readonly ConverterEnumAlignementVerticalToVerticalAlignment ConverterEnumAlignementVerticalToVerticalAlignment = new ConverterEnumAlignementVerticalToVerticalAlignment();

		/// <summary>
		/// The alert, map-threshold and podium fields are separate instances, so each can keep its
		/// own settings.
		/// </summary>
		public static readonly ConverterCouleurCenterToMargin ConverterCouleurAlerteToMargin = new ConverterCouleurCenterToMargin();

		public static readonly ConverterCouleurCenterToMargin ConverterCouleurSeuilsCarteToMargin = new ConverterCouleurCenterToMargin();

		public static readonly ConverterCouleurCenterToMargin ConverterCouleurPodiumToMargin = new ConverterCouleurCenterToMargin();

		public static readonly ConverterEtatRequeteEmbeddedToColor ConverterEtatRequeteEmbeddedToColor = new ConverterEtatRequeteEmbeddedToColor();

		public static readonly MultiConverterActivationChoixMiseEnForme MultiConverterActivationChoixMiseEnForme = new MultiConverterActivationChoixMiseEnForme();

		/// <summary>
		/// Static field initializers run before this body, so each converter already exists when it
		/// is configured. Every user of a field shares that one configured object, and changing a
		/// setting here changes it for all of them.
		/// </summary>
		static Converters()
		{
			ConverterCouleurAlerteToMargin.SetBottomMargin(6d);
			ConverterCouleurAlerteToMargin.SetRightMargin(6d);
			ConverterCouleurAlerteToMargin.SetPaletteIndex(2);

			ConverterCouleurSeuilsCarteToMargin.SetBottomMargin(0d);
			ConverterCouleurSeuilsCarteToMargin.SetRightMargin(10d);
			ConverterCouleurSeuilsCarteToMargin.SetPaletteIndex(2);

			ConverterCouleurPodiumToMargin.SetBottomMargin(6d);
			ConverterCouleurPodiumToMargin.SetRightMargin(6d);
			ConverterCouleurPodiumToMargin.SetPaletteIndex(7);
			ConverterCouleurPodiumToMargin.SetIsLeftAligned(true);
		}
	}
}
