using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;

/// <summary>
/// The table fields' places: a field's index in its group or in the table, and a drop index in the group (or the
/// table) once the moved fields have left it.
/// </summary>
internal sealed partial class MoveChampsAction
{
    private IList<ChampBaseTableBaseVM> GetListe(ChampGroupeTableVM groupe) => groupe == null ? _TableVM.Champs : groupe.Liste;

    private int TrouverPositionsChamp(ChampBaseTableBaseVM champ) => GetListe(champ.Parent).IndexOf(champ);

    private int TrouverPositionsChamp(ChampGroupeTableVM groupe, int index)
    {
        IList<ChampBaseTableBaseVM> liste = GetListe(groupe);
        int position = index < 0 ? liste.Count : System.Math.Min(index, liste.Count);
        return position - liste.Take(position).Count(_Champs.Contains);
    }
}
