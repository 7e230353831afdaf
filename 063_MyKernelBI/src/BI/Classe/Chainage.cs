/*
 * An ordered set of links, each pairing a query with a field, holding at most one link per query.
 * TryAddChainon rejects a query that is already present, and IsChampInRequetes checks only the
 * first link found for a field.
 */
using System.Collections.Generic;
using System.Linq;

namespace MyKernel.BI.BI.Classe;

public sealed class Chainage
{
    private readonly List<Chainon> _chainons;

    internal Chainage()
    {
        _chainons = new List<Chainon>();
    }

    public IReadOnlyList<Chainon> Chainons => _chainons;

    internal bool TryAddChainon(IRequete requete, Champ champ)
    {
        if (!Chainons.Any(chainon => chainon.Requete == requete))
        {
            _chainons.Add(new Chainon(requete, champ));
            return true;
        }

        return false;
    }

    internal bool IsChampInRequetes(Champ toFind, IEnumerable<Requete> models)
    {
        var chainon = Chainons.FirstOrDefault(elt => elt.Champ == toFind);
        if (chainon == null)
        {
            return false;
        }

        return models.Contains(chainon.Requete);
    }
}
