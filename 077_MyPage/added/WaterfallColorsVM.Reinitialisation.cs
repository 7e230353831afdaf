using System.Linq;
using VelmeRex.BI.Classe.Theme;
using MyPage.RUI.VueModele;

/// <summary>
/// The waterfall colour editor's marks and reset.
/// </summary>
internal sealed partial class WaterfallColorsVM
{
	private void MarquerCouleursModifiees() => IsCouleursModified = true;

	/// <summary>
	/// Selects the theme's default colours again (total, rise, fall), each through its swatch, so
	/// the colours read as modified.
	/// </summary>
	private void ReinitialiserCouleurs()
	{
		CouleurNuancier[] defauts = [ThemeWaterfall.CouleurTotalDefaut, ThemeWaterfall.CouleurHausseDefaut, ThemeWaterfall.CouleurBaisseDefaut];
		for (int i = 0; i < defauts.Length; i++)
		{
			NuancierVM nuancier = _CouleursWaterfall[i];
			nuancier.SelectedCouleurNuancier = nuancier.CouleursNuancier.SelectMany(x => x).SelectMany(x => x)
				.FirstOrDefault(x => x.ObjetBinded.Equals(defauts[i]));
		}
	}
}
