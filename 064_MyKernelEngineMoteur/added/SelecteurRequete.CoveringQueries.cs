using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyKernel.Engine.Moteur;

/// <summary>
/// The choice of the covering queries (called by SelectionnerRequetes): the fewest queries, taken
/// in the order of the list, whose tables together hold every table of the fields read from the sources.
/// </summary>
public static partial class SelecteurRequete
{
    private static IEnumerable<IRequete> SelectionnerRequetesCouvrantes(IReadOnlyList<Table> tables, IReadOnlyList<IRequete> requetes)
    {
        for (int taille = 0; taille <= requetes.Count; taille++)
        {
            foreach (List<IRequete> combinaison in EnumererCombinaisons(requetes, 0, taille))
            {
                if (RequetesCouvreTables(tables, combinaison))
                {
                    return combinaison;
                }
            }
        }

        // No set of queries holds every table: none is selected.
        return [];
    }

    private static IEnumerable<List<IRequete>> EnumererCombinaisons(IReadOnlyList<IRequete> requetes, int debut, int taille)
    {
        if (taille == 0)
        {
            yield return [];
            yield break;
        }

        for (int i = debut; i <= requetes.Count - taille; i++)
        {
            foreach (List<IRequete> suite in EnumererCombinaisons(requetes, i + 1, taille - 1))
            {
                suite.Insert(0, requetes[i]);
                yield return suite;
            }
        }
    }
}

/// <summary>
/// Whether a join is made on a field (called by SelecteurRequete): one of its two fields has the field's identifier.
/// </summary>
internal static class JointureSelecteurHelper
{
    internal static bool Concerne(this Jointure jointure, Champ champ) => jointure.GetAllChamps().Any(c => c != null && c.Identifiant == champ.Identifiant);
}
