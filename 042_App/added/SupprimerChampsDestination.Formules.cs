using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.RUI.VueModele.Interface;

/// <summary>
/// The destination fields of the whole tree, groups included, show their formulas again with the fields' names and
/// check their rules again.
/// </summary>
internal partial class SupprimerChampsDestination
{
	private void MajChampsFormulesRecursif()
	{
		foreach (var champ in _ModeleVM.ChampsDestinations.EnumererArbreChamp().OfType<ChampDestinationVM>())
			champ.MettreAJourTexteFormuleAvecNomChamp();
	}
}
