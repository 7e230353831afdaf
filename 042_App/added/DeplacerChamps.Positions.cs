using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;

/// <summary>
/// The destination fields' places: a field's index in its group or in the model's list, and a drop index in the group
/// once the moved fields have left it.
/// </summary>
internal partial class DeplacerChamps
{
	private IList<ChampBaseDestinationBaseVM> GetListe(ChampGroupeDestinationVM groupe) => groupe == null ? _ConstructionModele.ChampsDestinations : groupe.Liste;

	private int TrouverPositionsChamp(ChampBaseDestinationBaseVM champ) => GetListe(champ.Parent).IndexOf(champ);

	private int TrouverPositionsChamp(ChampGroupeDestinationVM groupe, int position)
	{
		IList<ChampBaseDestinationBaseVM> liste = GetListe(groupe);
		int index = position < 0 ? liste.Count : System.Math.Min(position, liste.Count);
		return index - liste.Take(index).Count(_ChampsDestination.Contains);
	}
}
