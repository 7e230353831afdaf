/*
 * Groups joins into chains of connected queries. GetChainages works on a copy of the joins and
 * builds chains until every join is consumed. Each chain starts from the first remaining join and
 * adds the queries that own both of its fields. AddJoin then follows the joins that share a field
 * by reference, removing each one from the working list and adding the query that owns the far
 * field. When no query owns a field, the link is created with a null query.
 */
using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Classe;

public static class ChainageHelper
{
    private static Chainage CreerChainage(IReadOnlyList<IRequete> requetes, List<Jointure> joiner)
    {
        var chainage       = new Chainage();
        var firstJointure  = joiner[0];
        var firstRequete   = requetes.FirstOrDefault(q => q.Champs.Any(champ => ReferenceEquals(firstJointure.Champ1,champ)));
        var secondraqueque = requetes.FirstOrDefault(q => q.Champs.Any(champ => ReferenceEquals(firstJointure.Champ2, champ)));
        // These casts throw InvalidCastException when a join field is not a Champ.
        chainage.TryAddChainon(firstRequete, (Champ)firstJointure.Champ1);
        chainage.TryAddChainon(secondraqueque, (Champ)firstJointure.Champ2);
        joiner.Remove(firstJointure);

        bool atAdded;

        do
        {
            atAdded = AddJoin(firstJointure, joiner, chainage, requetes);
        } while (atAdded);

        return chainage;
    }

    private static bool AddJoin(Jointure joiner, List<Jointure> joins, Chainage chain, IReadOnlyList<IRequete> requetes)
    {
        bool atAdded = false;
        foreach (var lien in joins.ToList())
        {
            var linkage = GetLinkage(joiner, lien);
            if (linkage != null)
            {
                // A connected join is removed and followed even when its query is already in the
                // chain, so the joins reached through it stay in this chain.
                joins.Remove(lien);
                var typeTable = requetes.FirstOrDefault(q => q.Champs.Any(champ => ReferenceEquals(champ, linkage)));

                bool chainonAdded = chain.TryAddChainon(typeTable, (Champ)linkage);
                if (AddJoin(lien, joins, chain, requetes) && chainonAdded)
                {
                    atAdded = true;
                }
            }
        }

        return atAdded;
    }

    /// <summary>
    /// For example, join A=B and link B=C share B, so C is returned. Links that share no field by
    /// reference give null.
    /// </summary>
    private static IChampSQL GetLinkage(Jointure join, Jointure lien)
    {
        if (ReferenceEquals(join.Champ1, lien.Champ1) || ReferenceEquals(join.Champ2, lien.Champ1))
        {
            return lien.Champ2;
        }

        if (ReferenceEquals(join.Champ1, lien.Champ2) || ReferenceEquals(join.Champ2, lien.Champ2))
        {
            return lien.Champ1;
        }

        return null;
    }

    public static IReadOnlyList<Chainage> GetChainages(IReadOnlyList<IRequete> requetes, IReadOnlyList<Jointure> liensUtiles)
    {
        var jointures = new List<Jointure>(liensUtiles);
        var chainages  = new List<Chainage>();
        // Each pass removes at least the first join, so the loop ends.
        while (jointures.Count > 0)
        {
            chainages.Add(CreerChainage(requetes, jointures));
        }

        return chainages;
    }

    internal static bool ContainsChamp(this IEnumerable<Chainage> chainages, Champ toFind, IEnumerable<Requete> models)
    {
        return chainages.Any(chaine => chaine.IsChampInRequetes(toFind, models));
    }

    /// <summary>
    /// Produces one link per distinct query, every link carrying the same field.
    /// </summary>
    public static Chainage AddChamp(IReadOnlyList<IRequete> requetes, Champ champ)
    {
        Chainage chainage = new Chainage();
        foreach (var requete in requetes)
        {
            chainage.TryAddChainon(requete, champ);
        }

        return chainage;
    }
}
