using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Interface;

namespace MyKernel.Engine.Moteur;

/// <summary>
/// Classe statique permettant dâ€™Ã©valuer un groupe de requÃªte de la couche BI afin de sÃ©lectionner les requÃªtes pertinantes pour le calcul dâ€™une classe.
/// </summary>
public static partial class SelecteurRequete
{
    /// <summary>
    /// SÃ©lectionne les requÃªtes pertinentes de la liste requetes pour satisfaire la classey:
    /// - Toutes les requÃªtes utilisÃ©s pour des calculs dâ€™une classe
    /// - Toutes les requÃªtes utilisÃ©s pour un filtre de type Â« Report Â»
    /// </summary>
    /// <param name="requetes">Liste des requÃªtes Ã  Ã©valuer pour la sÃ©lection</param>
    /// <param name="liens">Liste des lien de la classe</param>
    /// <param name="champsDestination">Liste des champs de la cible (temporaire ou dÃ©finitif) Ã  calculer pour le lien</param>
    /// <param name="filtreWhere">Filtre associÃ© Ã  la classe</param>
    /// <returns>retourne la liste des requÃªtes sÃ©lectionnÃ©es.</returns>
    public static IReadOnlyList<IRequete> SelectionnerRequetes(IReadOnlyList<IRequete> requetes, IReadOnlyList<Jointure> liens, IReadOnlyList<IFormuleExecutionBI<Champ>> champsDestination, IFiltreGroupeExecution? filtreWhere)
    {
        //deux types de champ Ã  gÃ©rer : ceux issus de la prÃ©sence dâ€™un calcul intermÃ©diaire et ceux sur la table destination
        List<Champ> champsCalcul = champsDestination.Select(c => c.FormuleBI).ToList();

        // A null filter just means no report filter fields are added; only the fields of the
        // destination formulas are used.
        if (filtreWhere != null)
        {
            foreach (IFiltreExecution fE in filtreWhere.Enumerer().OfType<IFiltreExecution>().Where(f => f.IsFiltreReport))
            {
                // Report filters are evaluated against the source, so the fields they reference
                // must be covered by the selected queries as well as the calculated ones.
                foreach (Champ champ in fE.FormuleTelbeZa.EnumererFormulesChamp().Select(f => f.Champ))
                {
                    // List.Contains keeps each field once; it is linear, which is acceptable for
                    // the small field counts of one class.
                    if(!champsCalcul.Contains(champ))
                    {
                        champsCalcul.Add(champ);
                    }
                }
            }
        }

        //je recherche les champs impliquÃ© dâ€™une jointure dans champs utilisÃ©s

        List<Champ> champsSource = new List<Champ>();
        foreach (Champ item in champsCalcul)
        {
            List<Champ> fieldUsed = [];
            // The false argument is passed unchanged to RemplirChampSourceUtilise; the list is
            // rebuilt for every calculated field.
            item.RemplirChampSourceUtilise(fieldUsed, false);

            foreach (Champ fieldFromInput in fieldUsed)
            {
                // Fields that a join concerns are excluded, so only fields read from the sources
                // decide which tables must be covered; null entries are skipped.
                if (fieldFromInput != null && !champsSource.Contains(fieldFromInput) && !liens.Any(f => f.Concerne(fieldFromInput)))
                {
                    champsSource.Add(fieldFromInput);
                }
            }
        }

        List<Table> tablesSource = new List<Table>();
        foreach (Champ item in champsSource)
        {
            // Fields whose owner is not a Table contribute no table. A table can be added several
            // times when several of its fields are used.
            if (item.Owner is Table)
            {
                tablesSource.Add(item.Owner as Table);
            }
        }

        // ToList materialises the result so that callers get a stable IReadOnlyList rather than a
        // lazy sequence.
        return SelectionnerRequetesCouvrantes(tablesSource, requetes).ToList();
    }

    /// <summary>
    /// Indique si les requÃªtes couvrent toutes les tables fournies
    /// </summary>
    /// <param name="tables">Tables Ã  couvrir</param>
    /// <param name="requetes">RequÃªtes Ã  Ã©valuer</param>
    private static bool RequetesCouvreTables(IEnumerable<Table> tables, IEnumerable<IRequete> requetes)
    {
        // All tables owned by all the given queries are pooled, so coverage may be split across
        // several queries; an empty table list is always covered.
        HashSet<Table> tablesFromRequete = new HashSet<Table>(requetes.SelectMany(r => r.ReadOnlyTables));
        return tables.All(t => tablesFromRequete.Contains(t));
    }
}
