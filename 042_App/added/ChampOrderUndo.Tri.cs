using System;
using System.Collections.Generic;
using System.Linq;
using MyData.RUI.VueModele;
using MyKernel.BI.BI.Classe;

/// <summary>
/// The table's fields sorted by name, case aside; the table's own fields take the order of the list shown.
/// </summary>
internal sealed partial class ChampOrderUndo
{
    private static string GetCleTri(ChampBaseTableBaseVM champ) => champ.ObjetBinded.Nom?.ToUpperInvariant();

    private void AppliquerPositions(List<ChampBaseTableBaseVM> ordre)
    {
        List<ChampBase> ordreChamps = ordre.Select(champ => champ.ObjetBinded).ToList();
        List<ChampBase> champs = _table.ObjetBinded.Champs;
        champs.Sort((x, y) => Rang(ordreChamps, x).CompareTo(Rang(ordreChamps, y)));
    }

    /// <summary>A field that the list doesn't show stays after those it shows.</summary>
    private static int Rang(List<ChampBase> ordre, ChampBase champ)
    {
        int rang = ordre.IndexOf(champ);
        return rang < 0 ? int.MaxValue : rang;
    }
}
