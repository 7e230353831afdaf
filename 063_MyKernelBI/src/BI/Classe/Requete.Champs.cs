using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.BI.Classe;

public sealed partial class Requete
{
    /// <summary>Champs des tables de la requête.</summary>
    public IEnumerable<ChampBase> Champs => Tables.SelectMany(table => table.Champs);

    /// <summary>
    /// Le champ vient d'une table de la requête : lui-même ou l'un de ses champs sources appartient à l'une de ses tables.
    /// </summary>
    public bool IsUtilised(Champ champ)
    {
        var sources = new List<Champ>();
        champ.RemplirChampSourceUtilise(sources, false);
        return sources.Append(champ).Any(c => c.Owner is Table table && Tables.Contains(table));
    }
}
