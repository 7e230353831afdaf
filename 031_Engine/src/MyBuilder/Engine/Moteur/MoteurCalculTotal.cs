/*
 * Computes the total and subtotal values of a report's cell tree, in one of two ways. Totals that
 * IsTotalRecalculeSurSource rejects are aggregated in place from leaf or subtotal cells by
 * CalculerTotaux and CalculerTotal. The remaining totals are not aggregated here: the code builds
 * cloned reports whose active fields and aggregations match each total level, keyed by
 * AgregationTotalContainer through AgregationTotalComparer, and ReporterValeursTotaux later copies
 * the values computed from those clones into the cells found by CollectTotalCells.
 * PropagateColumnTotals and PropagateRowTotals then fill the label columns of the total records.
 * Every recursive walk stops at cells laid out as TableauCroiseDynamique and does not descend into
 * them.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.Engine.Classe;
using MyBuilder.Engine.Interface;
using MyBuilder.Engine.MyEnum;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Formule;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Moteur;
using MyTableur.FW.FW.MyEnum;
using System.Globalization;

namespace MyBuilder.Engine.Moteur;

public static partial class MoteurCalculTotal
{
    /// <summary>
    /// Clears the cached flag of a cell and of its row and column children, children first. A
    /// TableauCroiseDynamique cell is neither cleared nor descended into, and the Where filters
    /// also keep the recursion from entering such children.
    /// </summary>
    private static void ReinitialiserCache(Cellule x)
    {
        if (x.Disposition != EnumDisposition.TableauCroiseDynamique)
        {
            if (x.CelluleLigne != null)
                foreach (var cellule in x.CelluleLigne.Where(c => c.Disposition != EnumDisposition.TableauCroiseDynamique))
                    ReinitialiserCache(cellule);
            if (x.CelluleColonne != null)
                foreach (var cellule in x.CelluleColonne.Where(c => c.Disposition != EnumDisposition.TableauCroiseDynamique))
                    ReinitialiserCache(cellule);

            x.SetCached(false);
        }
    }

    /// <summary>
    /// Entry point for one report: it either aggregates the locally computed totals over the whole
    /// tree under y.CelluleTotale, or nulls the totals that are recomputed on source.
    /// avecAucuneAgregationSsTotaux is handed to CalculerTotaux as its avecCumul argument.
    /// </summary>
    internal static void ProcessReportTotal(IReportTotal x, Tableau y, IReadOnlyList<IMyIndex<IChampIndicateur>> indicateurs, IEnumerable<IMyIndex<IChampSousTotal>> lignes, IEnumerable<IMyIndex<IChampSousTotal>> colonnes, bool avecAucuneAgregationSsTotaux, bool calculerTotaux, Func<bool> arretProcessus)
    {
        // The index wrappers are unwrapped into lists because CalculerTotal looks fields up by
        // position with IList.IndexOf to compare them with cell depths.
        var lignesExecution = lignes.Select(ligne => ligne.Element).ToList();
        var colonnesExecution = colonnes.Select(colonne => colonne.Element).ToList();

        // Checked once before any work; the recursive walks check it again after each child or
        // total.
        if (arretProcessus())
            return;

        // ViderTotaux only touches totals that IsTotalRecalculeSurSource accepts, so when totals
        // are not calculated, the locally aggregated totals keep their current values.
        if (calculerTotaux)
            CalculerTotaux(x, y.CelluleTotale, indicateurs, lignesExecution, colonnesExecution, avecAucuneAgregationSsTotaux, arretProcessus);
        else
            ViderTotaux(x, y.CelluleTotale, indicateurs);
    }

    /// <summary>
    /// Builds, for a listing report, one cloned report per total level that must be recomputed on
    /// source. Key index 0 holds the report-level totals and the general total used by percentages.
    /// Each listing field that carries totals then receives the next index, starting at 1. Field
    /// activation is cumulative: all total-bearing fields are switched off on the shared clone,
    /// then switched back on one by one and never off again, so the clone stored at index n has the
    /// first n fields of the loop active, plus every field without totals.
    /// </summary>
    private static IEnumerable<Tuple<AgregationTotalContainer, IReportTotal, IReadOnlyList<SortChamp>>> GetRapportsTotauxListing(IReportTotal x)
    {
        //--> gestion des agregations totales
        var rapportsTotalises = new Dictionary<AgregationTotalContainer, Tuple<IReportTotal, IReadOnlyList<SortChamp>>>(new AgregationTotalComparer());

        //--> on clone le rapport pour le réutiliser en cas d'agregat totaux
        var rapportClone = x.Cloner();

        // Both lists are filled before the loop below deactivates the fields, and they hold the
        // same field objects.
        var totalListing = rapportClone.GetChampListings().GetActifs().Where(champ => champ.HasTotal()).ToList();
        var totalPourcentages = rapportClone.GetChampListings().GetActifs().Where(champ => champ.HasTotal()).ToList();
        totalListing.ForEach(champ => champ.IsActif = false);

        // Report-level totals go to index 0 only when their values must come from the source.
        var totauxListing = rapportClone.GetTotauxListing().Where(total => IsTotalRecalculeSurSource(x, total)).ToList();

        // A percentage with the default total-model aggregation needs a general total as its
        // reference; one entry keyed (0, 0, general total) is added, cloned after every
        // total-bearing field was deactivated.
        foreach (var totalPourcentage in totalPourcentages.Where(champ => champ.IsPourcentage && champ.Agregation.IsAgregationTotalModeleParDefaut()))
        {
            var pourcentagesReference = new List<IReadOnlyTotal>();
            // Column and row references both add the same general total; any other reference adds
            // nothing, so the inner loop then has nothing to do.
            if (totalPourcentage.GetPourcentage().IsReferenceColonne)
                pourcentagesReference.Add(TotalDefaults.GetTotalGeneral());
            else if (totalPourcentage.GetPourcentage().IsReferenceLigne)
                pourcentagesReference.Add(TotalDefaults.GetTotalGeneral());

            foreach (var total in pourcentagesReference)
            {
                // AgregationTotalComparer decides key equality, so the first entry added for a key
                // wins and later duplicates are skipped.
                var container = new AgregationTotalContainer(0, 0, total);
                if (!rapportsTotalises.ContainsKey(container))
                    rapportsTotalises.Add(container, new Tuple<IReportTotal, IReadOnlyList<SortChamp>>(rapportClone.Cloner(), new List<SortChamp>()));
            }
        }

        if (totauxListing.Any())
            AjouterRapportsTotauxListing(x, totauxListing, 0, rapportsTotalises, rapportClone);

        // Index 0 is taken by the report-level totals, so field indexes start at 1 and grow by one
        // per visited field, even when the field adds no entry.
        var indexTotal = 1;
        // Fields with subtotal-on-subtotal totals come first, fewest such totals first; a field
        // that also has ordinary totals appears again in listingDeBase and is visited twice, with
        // two indexes.
        var listingSsTotauxSurIndicateur = totalListing.Where(champ => champ.ReadOnlyTotauxMoteur.Any(total => total.IsTotalSsTotaux)).OrderBy(champ => champ.ReadOnlyTotauxMoteur.Count(total => total.IsTotalSsTotaux));
        var listingDeBase = totalListing.Where(champ => champ.ReadOnlyTotauxMoteur.Any(total => !total.IsTotalSsTotaux));
        foreach (var champListing in listingSsTotauxSurIndicateur.Concat(listingDeBase))
        {
            // Reactivated before cloning, so the clone taken in AjouterRapportsTotauxListing
            // groups on this field and on every field reactivated before it.
            champListing.IsActif = true;
            var ssTotaux = champListing.ReadOnlyTotauxMoteur.Where(total => IsTotalRecalculeSurSource(x, total)).ToList();
            var triSurIndicateur = champListing.GetTriSurIndicateur();
            if (triSurIndicateur != null)
            {
                // All is true on an empty list, so a field with no source-recomputed subtotals
                // still receives the sort total when its indicator sort uses the default
                // total-model aggregation.
                if (ssTotaux.All(total => total.IsTotalIndicateur))
                {
                    if (triSurIndicateur.GetIndicateurs.Any(item => item.GetIndicateur.Agregation.IsAgregationTotalModeleParDefaut()))
                        ssTotaux.Add(TotalDefaults.GetTotalTriSurIndicateur());
                }
            }

            if (ssTotaux.Count > 0)
                AjouterRapportsTotauxListing(x, ssTotaux, indexTotal, rapportsTotalises, rapportClone);

            indexTotal++;
        }

        // The Select is lazy and creates new tuples each time the result is enumerated; the
        // dictionary itself is complete at this point.
        var retour = rapportsTotalises.Select(rapport => new Tuple<AgregationTotalContainer, IReportTotal, IReadOnlyList<SortChamp>>(rapport.Key, rapport.Value.Item1, rapport.Value.Item2));

        return retour;
    }

    /// <summary>
    /// Adds one clone of rapportClone per total under key (indexTotal, 0, total), taking the
    /// activation state the clone has at the time of the call. When the total has a general
    /// aggregation, that aggregation replaces the aggregation of every active listing field except
    /// subtotal fields that carry no aggregation. The sort fields are then derived from the
    /// original report and the clone together.
    /// </summary>
    private static void AjouterRapportsTotauxListing(IReportTotal x, IEnumerable<IReadOnlyTotal> totaux, int indexTotal, IDictionary<AgregationTotalContainer, Tuple<IReportTotal, IReadOnlyList<SortChamp>>> rapportsTotalises, IReportTotal rapportClone)
    {
        foreach (var totalListing in totaux)
        {
            var container = new AgregationTotalContainer(indexTotal, 0, totalListing);
            if (!rapportsTotalises.ContainsKey(container))
            {
                var rapportTotalise = rapportClone.Cloner();
                if (totalListing.AgregationGenerale != EnumAgregation.Aucune)
                {
                    //--> on ne recalcule pas les agrégations quand les sous totaux carrefours sont sur None
                    foreach (var champListing in rapportTotalise.GetChampListings().GetActifs().Where(reportChamp => !reportChamp.IsSsTotalAvecAucuneAgregation()))
                        champListing.SetAgregation(totalListing.AgregationGenerale);
                }

                var sortChamps = SortChamp.GetSortChamps(x, rapportTotalise);
                rapportsTotalises.Add(container, new Tuple<IReportTotal, IReadOnlyList<SortChamp>>(rapportTotalise, sortChamps));
            }
        }
    }

    /// <summary>
    /// Exposes the totalised reports of GetRapportsTotalises without their sort field lists.
    /// </summary>
    public static IEnumerable<Tuple<AgregationTotalContainer, IReportTotal>> GetReportsTotauxSsTotaux(IReportTotal report)
    {
        return GetRapportsTotalises(report).Select(rapport => new Tuple<AgregationTotalContainer, IReportTotal>(rapport.Item1, rapport.Item2));
    }

    /// <summary>
    /// Groupings for the row axis: row fields are the axis, column fields and column totals are the
    /// opposite side.
    /// </summary>
    private static IReadOnlyList<IReadOnlyList<IChampSousTotal>> GetRegroupementsLignes(IReportTotal x)
    {
        var lignes = x.GetChampLignes().GetListActifs();
        var colonnes = x.GetChampColonnes().GetListActifs();
        IReadOnlyCollection<IReadOnlyTotal> totauxLigne = x.GetTotauxLigneMoteur().Where(total => IsTotalRecalculeSurSource(x, total)).ToList();
        IReadOnlyCollection<IReadOnlyTotal> totauxColonne = x.GetTotauxColonneMoteur().Where(total => IsTotalRecalculeSurSource(x, total)).ToList();
        return GetRegroupements(x, lignes, colonnes, totauxLigne, totauxColonne);
    }

    /// <summary>
    /// Same inputs as GetRegroupementsLignes with the axes swapped, so columns become the grouped
    /// axis.
    /// </summary>
    private static IReadOnlyList<IReadOnlyList<IChampSousTotal>> GetRegroupementsColonnes(IReportTotal x)
    {
        var lignes = x.GetChampLignes().GetListActifs();
        var colonnes = x.GetChampColonnes().GetListActifs();
        IReadOnlyCollection<IReadOnlyTotal> totauxLigne = x.GetTotauxLigneMoteur().Where(total => IsTotalRecalculeSurSource(x, total)).ToList();
        IReadOnlyCollection<IReadOnlyTotal> totauxColonne = x.GetTotauxColonneMoteur().Where(total => IsTotalRecalculeSurSource(x, total)).ToList();
        return GetRegroupements(x, colonnes, lignes, totauxColonne, totauxLigne);
    }

    /// <summary>
    /// Row totals as the engine uses them: when the last active column is sorted by indicator and
    /// every row total is an indicator total, or there is none, the sort-on-indicator total is
    /// inserted first.
    /// </summary>
    private static IReadOnlyList<IReadOnlyTotal> GetTotauxLigneMoteur(this IReportTotal x)
    {
        var colonnes = x.GetChampColonnes().GetListActifs();
        var totaux = x.GetTotauxLigne().ToList<IReadOnlyTotal>();
        var derniereColonne = colonnes.LastOrDefault();
        if (derniereColonne != null && derniereColonne.HasTri && derniereColonne.TypeTri == EnumTri.Indicateur)
        {
            if (totaux.All(total => total.IsTotalIndicateur))
                totaux.Insert(0, Total.TotalTriSurIndicateur);
        }

        return totaux;
    }

    /// <summary>
    /// Mirror of GetTotauxLigneMoteur: the last active row decides whether the sort-on-indicator
    /// total is put ahead of the column totals.
    /// </summary>
    private static IReadOnlyList<IReadOnlyTotal> GetTotauxColonneMoteur(this IReportTotal x)
    {
        var lignes = x.GetChampLignes().GetListActifs();
        var totaux = x.GetTotauxColonne().ToList<IReadOnlyTotal>();
        var derniereLigne = lignes.LastOrDefault();
        if (derniereLigne != null && derniereLigne.HasTri && derniereLigne.TypeTri == EnumTri.Indicateur)
        {
            if (totaux.All(total => total.IsTotalIndicateur))
                totaux.Insert(0, Total.TotalTriSurIndicateur);
        }

        return totaux;
    }

    /// <summary>
    /// A field needs recomputed totals when one of its own totals is recomputed on source, or when
    /// it sorts on an indicator whose aggregation is the default total model.
    /// </summary>
    private static bool HasTotalARecalculer(IReportTotal x, IChampSousTotal y)
    {
        if (y.ReadOnlyTotauxMoteur.Any(total => IsTotalRecalculeSurSource(x, total)))
            return true;

        var triSurIndicateur = y.GetTriSurIndicateur();
        if (triSurIndicateur != null)
        {
            foreach (var item in triSurIndicateur.GetIndicateurs)
            {
                if (item.GetIndicateur.Agregation.IsAgregationTotalModeleParDefaut())
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the field prefixes at which totals must be computed on one axis. An empty list
    /// stands for the axis total when the axis has totals. Each field needing recomputation adds
    /// the prefix that ends with it, and the full list is added when the opposite axis needs
    /// totals. Example: champs [A, B, C], totaux not empty, only B needing recomputation and the
    /// opposite side having totals gives [[], [A, B], [A, B, C]]. The same prefix can appear twice;
    /// GetRapportsTotauxCroises drops the repeat through its keys.
    /// </summary>
    private static IReadOnlyList<IReadOnlyList<IChampSousTotal>> GetRegroupements(IReportTotal x, IReadOnlyList<IChampSousTotal> champs, IEnumerable<IChampSousTotal> champsOpposes, IReadOnlyCollection<IReadOnlyTotal> totaux, IReadOnlyCollection<IReadOnlyTotal> totauxOpposes)
    {
        var regroupements = new List<IReadOnlyList<IChampSousTotal>>();
        if (totaux.Count > 0)
            regroupements.Add(new List<IChampSousTotal>());

        for (var index = 0; index < champs.Count; index++)
        {
            var champ = champs[index];
            if (HasTotalARecalculer(x, champ))
            {
                var regroupement = new List<IChampSousTotal>();
                for (var indexPrecedent = 0; indexPrecedent <= index; indexPrecedent++)
                    regroupement.Add(champs[indexPrecedent]);

                regroupements.Add(regroupement);
            }
        }

        if (totauxOpposes.Count > 0 || champsOpposes.Any(champ => HasTotalARecalculer(x, champ)))
            regroupements.Add(champs);

        return regroupements;
    }

    /// <summary>
    /// Builds the totalised reports for tabular report types. Percentages referring to a row or
    /// column first get a general-total clone with every row and column field deactivated. Then
    /// each row grouping is crossed with each column grouping, and each pair gets a clone in which
    /// only the grouping's fields stay active, plus its depths and the subtotals of its deepest
    /// fields, and is handed to AjouterRapportsTotauxCroises.
    /// </summary>
    private static IEnumerable<Tuple<AgregationTotalContainer, IReportTotal, IReadOnlyList<SortChamp>>> GetRapportsTotauxCroises(IReportTotal x)
    {
        var rapportsTotalises = new Dictionary<AgregationTotalContainer, Tuple<IReportTotal, IReadOnlyList<SortChamp>>>(new AgregationTotalComparer());

        foreach (var indicateur in x.GetChampIndicateurs().GetActifs())
        {
            if (indicateur.IsPourcentage && indicateur.Agregation.IsAgregationTotalModeleParDefaut())
            {
                if (indicateur.GetPourcentage().IsReferenceColonne || indicateur.GetPourcentage().IsReferenceLigne)
                {
                    var container = new AgregationTotalContainer(0, 0, TotalDefaults.GetTotalGeneral());
                    if (!rapportsTotalises.ContainsKey(container))
                    {
                        var rapportTotalGeneral = x.Cloner();
                        rapportTotalGeneral.GetChampColonnes().ForEach(champ => champ.IsActif = false);
                        rapportTotalGeneral.GetChampLignes().ForEach(champ => champ.IsActif = false);
                        rapportsTotalises.Add(container, new Tuple<IReportTotal, IReadOnlyList<SortChamp>>(rapportTotalGeneral, new List<SortChamp>()));
                    }
                }
            }
        }

        var avecColonnes = x.GetChampColonnes().HasActif();
        var avecLignes = x.GetChampLignes().HasActif();
        var totauxLigne = x.GetTotauxLigneMoteur().Where(total => IsTotalRecalculeSurSource(x, total)).ToList();
        // A Synthese report reuses the row totals as its column totals.
        var totauxColonne = x.TypeReport == EnumTypeReport.Synthese ? totauxLigne : x.GetTotauxColonneMoteur().Where(total => IsTotalRecalculeSurSource(x, total)).ToList();
        var regroupementsLignes = GetRegroupementsLignes(x);
        var regroupementsColonnes = GetRegroupementsColonnes(x);

        foreach (var champsLigne in regroupementsLignes)
        {
            foreach (var champsColonne in regroupementsColonnes)
            {
                var rapportTotalise = x.Cloner();
                var lignesActives = rapportTotalise.GetChampLignes().GetListActifs();
                var colonnesActives = rapportTotalise.GetChampColonnes().GetListActifs();
                // Only fields already active in the clone are considered; each stays active only
                // if the grouping contains it.
                lignesActives.ForEach(champ => champ.IsActif = champsLigne.Contains(champ));
                colonnesActives.ForEach(champ => champ.IsActif = champsColonne.Contains(champ));

                var profondeurLigne = champsLigne.Count;
                if ((!avecLignes && Tableau.IsEnabled) || x.TypeReport == EnumTypeReport.Synthese)
                    profondeurLigne++;

                var profondeurColonne = champsColonne.Count;
                if (!avecColonnes && Tableau.IsEnabled)
                    profondeurColonne++;

                var totauxSousLigne = new List<IReadOnlyTotal>();
                // Subtotals come from the deepest field of the grouping; the sort-on-indicator
                // total is added under the same rule as in GetRapportsTotauxListing.
                var dernierChampLigne = champsLigne.LastOrDefault();
                if (dernierChampLigne != null)
                {
                    totauxSousLigne.AddRange(dernierChampLigne.ReadOnlyTotauxMoteur.Where(total => IsTotalRecalculeSurSource(x, total)));
                    var triSurIndicateur = dernierChampLigne.GetTriSurIndicateur();
                    if (triSurIndicateur != null)
                    {
                        if (totauxSousLigne.All(total => total.IsTotalIndicateur))
                        {
                            if (triSurIndicateur.GetIndicateurs.Any(item => item.GetIndicateur.Agregation.IsAgregationTotalModeleParDefaut()))
                                totauxSousLigne.Add(TotalDefaults.GetTotalTriSurIndicateur());
                        }
                    }
                }

                var totauxSousColonne = new List<IReadOnlyTotal>();
                var dernierChampColonne = champsColonne.LastOrDefault();
                if (dernierChampColonne != null)
                {
                    totauxSousColonne.AddRange(dernierChampColonne.ReadOnlyTotauxMoteur.Where(total => IsTotalRecalculeSurSource(x, total)));
                    var triSurIndicateur = dernierChampColonne.GetTriSurIndicateur();
                    if (triSurIndicateur != null)
                    {
                        if (totauxSousColonne.All(total => total.IsTotalIndicateur))
                        {
                            if (triSurIndicateur.GetIndicateurs.Any(item => item.GetIndicateur.Agregation.IsAgregationTotalModeleParDefaut()))
                                totauxSousColonne.Add(TotalDefaults.GetTotalTriSurIndicateur());
                        }
                    }
                }

                // A Synthese report keeps all its totals on the row axis, so the column depth is
                // forced to 0 after the subtotals are gathered.
                if (x.TypeReport == EnumTypeReport.Synthese)
                    profondeurColonne = 0;

                AjouterRapportsTotauxCroises(x, avecLignes, avecColonnes, totauxColonne, totauxSousLigne, totauxLigne, totauxSousColonne, profondeurLigne, profondeurColonne, rapportsTotalises, rapportTotalise);
            }
        }

        return rapportsTotalises.Select(rapport => new Tuple<AgregationTotalContainer, IReportTotal, IReadOnlyList<SortChamp>>(rapport.Key, rapport.Value.Item1, rapport.Value.Item2));
    }

    /// <summary>
    /// Decides whether a total's values must come from a recomputed source report rather than from
    /// aggregating cells. A total with a general aggregation is recomputed only when based on
    /// source. A total without one is recomputed when some active field of the report needs it:
    /// listing fields for listing types, indicator fields for tabular types. Any other report type,
    /// or a general aggregation not based on source, gives false.
    /// </summary>
    private static bool IsTotalRecalculeSurSource(IReportTotal x, IReadOnlyTotal y)
    {
        if (y.AgregationGenerale != EnumAgregation.Aucune && y.IsBaseSurSource)
            return true;

        if (y.AgregationGenerale == EnumAgregation.Aucune)
        {
            switch (x.TypeReport)
            {
                case EnumTypeReport.Listing:
                case EnumTypeReport.ListingGroupe:
                    return x.GetChampListings().GetActifs().Any(IsARecalculer);

                case EnumTypeReport.Tableau:
                case EnumTypeReport.TableauCroise:
                case EnumTypeReport.Graphique:
                case EnumTypeReport.Podium:
                case EnumTypeReport.Indicateur:
                case EnumTypeReport.Synthese:
                    return x.GetChampIndicateurs().GetActifs().Any(IsARecalculer);
            }
        }

        return false;

        // Local adapter that lets the report be passed along with each field to the method group
        // used by Any.
        bool IsARecalculer(IChampIndicateur indicateur) => IsChampRecalculeSurSource(indicateur, x);
    }

    /// <summary>
    /// Checks are ordered: a field of a sub-report is never recomputed, whatever its aggregation or
    /// formula. Otherwise the default total-model aggregation, a formula on other fields in a file
    /// model without loading, a formula using an aggregated SQL formula, or a Formule calculation
    /// on other fields each make it true.
    /// </summary>
    private static bool IsChampRecalculeSurSource(IChampIndicateur x, IReportTotal y)
    {
        if (x.IsChampDeSousReport)
            return false;

        if (x.Agregation.IsAgregationTotalModeleParDefaut())
            return true;

        if (y.GetIsModeleFichierSansChargement() && IsFormuleSurChamps(x))
            return true;

        if (x.FormuleTelbeZa != null && x.FormuleTelbeZa.IsUtiliseFormuleSQLAgrege())
            return true;

        if (x.Calcul == EnumCalcul.Formule && IsFormuleSurChamps(x))
            return true;

        return false;
    }

    /// <summary>
    /// True only when the formula references at least one field and none of those references is the
    /// indicator itself. A formula with no field reference, or one that references the indicator,
    /// gives false, as does a missing formula.
    /// </summary>
    private static bool IsFormuleSurChamps(IChampIndicateur x)
    {
        var formulesChamp = x.FormuleTelbeZa?.EnumererFormulesChamp().ToList();
        if (formulesChamp != null)
        {
            if (formulesChamp.Any() && formulesChamp.All(formuleChamp => !ReferenceEquals(formuleChamp.Champ, x)))
                return true;

            return false;
        }

        return false;
    }

    /// <summary>
    /// Chooses which totals one row/column grouping pair must produce and adds one clone per new
    /// key. Both depths 0 means the grand total, so only totals present on both axes are kept. One
    /// depth at 0 uses that axis's totals, narrowed to the opposite field's subtotals when those
    /// exist and the opposite axis has active fields. Unequal depths prefer the subtotals of the
    /// shallower axis's field, falling back to the other's. Example: row depth 2, column depth 1
    /// uses totauxSousColonne when it is not empty.
    /// </summary>
    private static void AjouterRapportsTotauxCroises(IReportTotal x, bool avecLignes, bool avecColonnes, IReadOnlyCollection<IReadOnlyTotal> totauxColonne, IReadOnlyCollection<IReadOnlyTotal> totauxSousLigne, IReadOnlyCollection<IReadOnlyTotal> totauxLigne, IReadOnlyCollection<IReadOnlyTotal> totauxSousColonne, int profondeurLigne, int profondeurColonne, Dictionary<AgregationTotalContainer, Tuple<IReportTotal, IReadOnlyList<SortChamp>>> rapportsTotalises, IReportTotal rapport)
    {
        IEnumerable<IReadOnlyTotal> totaux;
        if (profondeurLigne == 0 && profondeurColonne == 0)
        {
            totaux = totauxColonne.Where(total => totauxLigne.Contains(total)).ToList();
        }
        else if (profondeurLigne == 0)
        {
            if ((totauxLigne.Any() && !totauxSousColonne.Any()) || !x.GetChampColonnes().HasActif())
                totaux = totauxLigne;
            else
                totaux = totauxLigne.Where(total => totauxSousColonne.Contains(total)).ToList();
        }
        else if (profondeurColonne == 0)
        {
            if ((totauxColonne.Any() && !totauxSousLigne.Any()) || !x.GetChampLignes().HasActif())
                totaux = totauxColonne;
            else
                totaux = totauxColonne.Where(total => totauxSousLigne.Contains(total)).ToList();
        }
        else if (profondeurLigne > profondeurColonne)
        {
            totaux = totauxSousColonne.Any() ? totauxSousColonne : totauxSousLigne;
        }
        else if (profondeurLigne < profondeurColonne)
        {
            totaux = totauxSousLigne.Any() ? totauxSousLigne : totauxSousColonne;
        }
        else if (avecLignes && avecColonnes && totauxSousColonne.Any() && totauxSousLigne.Any())
        {
            // Equal depths on a report with both axes and subtotals on both sides keep only the
            // common subtotals; otherwise both lists are concatenated, and repeats are dropped by
            // the key check below.
            totaux = totauxSousLigne.Where(total => totauxSousColonne.Contains(total)).ToList();
        }
        else
        {
            totaux = totauxSousLigne.Concat(totauxSousColonne).ToList();
        }

        foreach (var total in totaux)
        {
            // The key holds both depths, so the same total at another crossing level gets its own
            // report.
            var container = new AgregationTotalContainer(profondeurLigne, profondeurColonne, total);
            if (!rapportsTotalises.ContainsKey(container))
            {
                var rapportTotalise = rapport.Cloner();
                // A general aggregation replaces the aggregation of every active indicator of the
                // clone; without one, each indicator keeps its own.
                if (total.AgregationGenerale != EnumAgregation.Aucune)
                {
                    foreach (var indicateur in rapportTotalise.GetChampIndicateurs().GetActifs())
                        indicateur.SetAgregation(total.AgregationGenerale);
                }

                // Marks the stored key as demanded, the flag that CollecterCellulesTotal reads on
                // matching cell keys.
                container.SetDemanded(true);
                var sortChamps = SortChamp.GetSortChamps(x, rapportTotalise);
                rapportsTotalises.Add(container, new Tuple<IReportTotal, IReadOnlyList<SortChamp>>(rapportTotalise, sortChamps));
            }
        }
    }

    /// <summary>
    /// Returns, for each total level recomputed on source, the cells that must receive its values;
    /// the comparer makes keys built from equal depths and totals collapse into one entry.
    /// </summary>
    internal static Dictionary<AgregationTotalContainer, List<Cellule>> CollectTotalCells(IReportTotal x, IReadOnlyList<IMyIndex<IChampSousTotal>> lignes, IReadOnlyList<IMyIndex<IChampSousTotal>> colonnes, Cellule cellule, Func<bool> arretProcessus)
    {
        var cellulesTotaux = new Dictionary<AgregationTotalContainer, List<Cellule>>(new AgregationTotalComparer());
        CollecterCellulesTotaux(x, lignes, colonnes, cellule, cellulesTotaux, arretProcessus);
        return cellulesTotaux;
    }

    /// <summary>
    /// Walks row children, then column children, then the cell's own source-recomputed row and
    /// column totals, returning as soon as the stop callback asks for it.
    /// </summary>
    private static void CollecterCellulesTotaux(IReportTotal x, IReadOnlyList<IMyIndex<IChampSousTotal>> lignes, IReadOnlyList<IMyIndex<IChampSousTotal>> colonnes, Cellule cellule, Dictionary<AgregationTotalContainer, List<Cellule>> cellulesTotaux, Func<bool> arretProcessus)
    {
        if (cellule.Disposition != EnumDisposition.TableauCroiseDynamique)
        {
            if (cellule.CelluleLigne != null)
            {
                foreach (var celluleLigne in cellule.CelluleLigne)
                {
                    CollecterCellulesTotaux(x, lignes, colonnes, celluleLigne, cellulesTotaux, arretProcessus);
                    if (arretProcessus())
                        return;
                }
            }

            if (cellule.CelluleColonne != null)
            {
                foreach (var celluleColonne in cellule.CelluleColonne)
                {
                    CollecterCellulesTotaux(x, lignes, colonnes, celluleColonne, cellulesTotaux, arretProcessus);
                    if (arretProcessus())
                        return;
                }
            }

            if (cellule.ReadOnlyTotauxLigne != null)
            {
                foreach (var total in cellule.ReadOnlyTotauxLigne.Where(t => IsTotalRecalculeSurSource(x, t)))
                {
                    CollecterCellulesTotal(lignes, colonnes, cellule, total, total.RegroupementSur, cellulesTotaux, arretProcessus);
                    if (arretProcessus())
                        return;
                }
            }

            if (cellule.ReadOnlyTotauxColonne != null)
            {
                foreach (var total in cellule.ReadOnlyTotauxColonne.Where(t => IsTotalRecalculeSurSource(x, t)))
                {
                    CollecterCellulesTotal(lignes, colonnes, cellule, total, total.RegroupementSur, cellulesTotaux, arretProcessus);
                    if (arretProcessus())
                        return;
                }
            }
        }
    }

    /// <summary>
    /// Registers a cell for one total when the walk reaches the level the total groups on. The key
    /// is built from the cell's row and column depths, and an equal key already in the dictionary
    /// is reused so its demanded flag is shared. A cell whose grouping field sits at its own depth,
    /// or whose total has no grouping field, marks the key demanded; otherwise the walk descends
    /// with the same field. A cell is added only when its key ends up demanded, possibly by an
    /// earlier cell with the same depths and total.
    /// </summary>
    private static void CollecterCellulesTotal(IReadOnlyList<IMyIndex<IChampSousTotal>> lignes, IReadOnlyList<IMyIndex<IChampSousTotal>> colonnes, Cellule cellule, IReadOnlyTotal total, IChampSousTotal? regroupementSur, Dictionary<AgregationTotalContainer, List<Cellule>> cellulesTotaux, Func<bool> arretProcessus)
    {
        if (cellule.Disposition != EnumDisposition.TableauCroiseDynamique)
        {
            var container = new AgregationTotalContainer(cellule.ProfondeurLigne, cellule.ProfondeurColonne, total);
            if (cellulesTotaux.ContainsKey(container))
                container = cellulesTotaux.Keys.ElementAt(cellulesTotaux.Keys.IndexOf(container, cellulesTotaux.Comparer));

            if (regroupementSur != null)
            {
                // The grouping field is looked up among row fields first; its position must equal
                // depth minus one, so a field at index 1 matches a cell of row depth 2.
                var index = lignes.GetIndexOf(regroupementSur);
                if (index != -1)
                {
                    if (index == cellule.ProfondeurLigne - 1)
                        regroupementSur = null;
                }
                else
                {
                    // When the field is absent from both axes this index is -1, which equals
                    // ProfondeurColonne - 1 for a cell of column depth 0, so such a cell counts as
                    // reached.
                    index = colonnes.GetIndexOf(regroupementSur);
                    if (index == cellule.ProfondeurColonne - 1)
                        regroupementSur = null;
                }
            }

            if (regroupementSur == null)
            {
                container.SetDemanded(true);
            }
            else
            {
                if (cellule.CelluleLigne != null)
                {
                    foreach (var celluleLigne in cellule.CelluleLigne)
                    {
                        CollecterCellulesTotal(lignes, colonnes, celluleLigne, total, regroupementSur, cellulesTotaux, arretProcessus);
                        if (arretProcessus())
                            return;
                    }
                }

                if (cellule.CelluleColonne != null)
                {
                    foreach (var celluleColonne in cellule.CelluleColonne)
                    {
                        CollecterCellulesTotal(lignes, colonnes, celluleColonne, total, regroupementSur, cellulesTotaux, arretProcessus);
                        if (arretProcessus())
                            return;
                    }
                }
            }

            if (!container.IsDemanded())
                return;

            if (!cellulesTotaux.ContainsKey(container))
                cellulesTotaux.Add(container, new List<Cellule>());

            // A cell reached by several paths is listed once per key.
            if (!cellulesTotaux[container].Contains(cellule))
                cellulesTotaux[container].Add(cellule);
        }
    }

    /// <summary>
    /// Copies source-recomputed values into the collected cells. The destination column indexes of
    /// the active report are computed once; for each key with a lookup, the source indexes come
    /// from that lookup's report and every cell of the key is filled. Keys without a lookup are
    /// skipped.
    /// </summary>
    private static void ReporterValeursTotaux(IReportTotal x, IReadOnlyDictionary<AgregationTotalContainer, ReportTotalLookup> rapportsTotaux, IEnumerable<KeyValuePair<AgregationTotalContainer, List<Cellule>>> cellulesTotaux, Func<bool> arretProcessus)
    {
        var listeDesIndexDestinationDeLaLigne = GetListeDesIndexDestinationDeLaLigne(x);
        //--> pour chaque total
        foreach (var celluleTotal in cellulesTotaux)
        {
            if (arretProcessus())
                return;
            var total = celluleTotal.Key;
            var totalCellule = celluleTotal.Value;

            if (rapportsTotaux.TryGetValue(total, out var totalListing))
            {
                var listeDesIndexSource = GetListeDesIndexDestinationDeLaLigne(totalListing.GetReport());
                //--> on remap les valeurs agrégées au rapport actif
                foreach (var cellule in totalCellule)
                    ReporterValeurs(cellule, totalListing.GetEnregistrements(), totalListing.GetSortChamps(), total, listeDesIndexSource, listeDesIndexDestinationDeLaLigne);
            }
        }
    }

    /// <summary>
    /// Aggregates in place every total that is not recomputed on source, children before the cell
    /// itself, so subtotals of deeper cells exist before their parent aggregates them. Totals of a
    /// cell are aggregated with avecAucuneAgregationSsTotaux false.
    /// </summary>
    private static void CalculerTotaux(IReportTotal x, Cellule y, IReadOnlyCollection<IMyIndex<IChampIndicateur>> indicateurs, IList<IChampSousTotal> lignes, IList<IChampSousTotal> colonnes, bool avecCumul, Func<bool> arretProcessus)
    {
        if (y.Disposition != EnumDisposition.TableauCroiseDynamique)
        {
            if (y.CelluleLigne != null)
            {
                foreach (var celluleLigne in y.CelluleLigne)
                {
                    CalculerTotaux(x, celluleLigne, indicateurs, lignes, colonnes, avecCumul, arretProcessus);
                    if (arretProcessus())
                        return;
                }
            }

            if (y.CelluleColonne != null)
            {
                foreach (var celluleColonne in y.CelluleColonne)
                {
                    CalculerTotaux(x, celluleColonne, indicateurs, lignes, colonnes, avecCumul, arretProcessus);
                    if (arretProcessus())
                        return;
                }
            }

            if (y.ReadOnlyTotauxLigne != null)
            {
                foreach (var total in y.ReadOnlyTotauxLigne.Where(t => !IsTotalRecalculeSurSource(x, t)))
                {
                    CalculerTotal(x, y, indicateurs, lignes, colonnes, total, total.RegroupementSur, avecCumul, false);
                    if (arretProcessus())
                        return;
                }
            }

            if (y.ReadOnlyTotauxColonne != null)
            {
                foreach (var total in y.ReadOnlyTotauxColonne.Where(t => !IsTotalRecalculeSurSource(x, t)))
                {
                    CalculerTotal(x, y, indicateurs, lignes, colonnes, total, total.RegroupementSur, avecCumul, false);
                    if (arretProcessus())
                        return;
                }
            }
        }
    }

    /// <summary>
    /// Nulls the values of the source-recomputed totals over the whole tree, with no stop check.
    /// </summary>
    private static void ViderTotaux(IReportTotal x, Cellule y, IReadOnlyCollection<IMyIndex<IChampIndicateur>> indicateurs)
    {
        if (y.Disposition != EnumDisposition.TableauCroiseDynamique)
        {
            if (y.CelluleLigne != null)
            {
                foreach (var celluleLigne in y.CelluleLigne)
                    ViderTotaux(x, celluleLigne, indicateurs);
            }

            if (y.CelluleColonne != null)
            {
                foreach (var celluleColonne in y.CelluleColonne)
                    ViderTotaux(x, celluleColonne, indicateurs);
            }

            if (y.ReadOnlyTotauxLigne != null)
            {
                foreach (var total in y.ReadOnlyTotauxLigne.Where(t => IsTotalRecalculeSurSource(x, t)))
                    ViderValeursTotal(y, indicateurs, total);
            }

            if (y.ReadOnlyTotauxColonne != null)
            {
                foreach (var total in y.ReadOnlyTotauxColonne.Where(t => IsTotalRecalculeSurSource(x, t)))
                    ViderValeursTotal(y, indicateurs, total);
            }
        }
    }

    /// <summary>
    /// Writes null for each given indicator under this total.
    /// </summary>
    private static void ViderValeursTotal(Cellule x, IEnumerable<IMyIndex<IChampIndicateur>> indicateurs, IReadOnlyTotal total)
    {
        foreach (var indicateur in indicateurs)
            x.SetValueForTotal(indicateur.Index, null, total);
    }

    /// <summary>
    /// Aggregates each indicator for one total of cell y. Without a grouping field, or when the
    /// field is at y's own depth, the values come from y's leaf cells; otherwise from the subtotal
    /// cells at the grouping level, whose own totals are computed first. No value gives a null
    /// total. Indicators whose calculation is Aucun keep their previous value.
    /// </summary>
    private static void CalculerTotal(IReportTotal x, Cellule y, IReadOnlyCollection<IMyIndex<IChampIndicateur>> indicateurs, IList<IChampSousTotal> lignes, IList<IChampSousTotal> colonnes, IReadOnlyTotal total, IChampSousTotal? regroupementSur, bool avecCumul, bool avecAucuneAgregationSsTotaux)
    {
        foreach (var indicateurIndex in indicateurs)
        {
            var (indicateur, index) = indicateurIndex;
            if (indicateur.Calcul == EnumCalcul.Aucun)
                continue;

            // regroupementSur is reassigned inside the loop, so once cleared it stays null for the
            // following indicators of the same cell.
            if (regroupementSur != null)
            {
                var indexChamp = lignes.IndexOf(regroupementSur);
                if (indexChamp != -1)
                {
                    if (indexChamp == y.ProfondeurLigne - 1)
                        regroupementSur = null;
                }
                else
                {
                    indexChamp = colonnes.IndexOf(regroupementSur);
                    if (indexChamp == y.ProfondeurColonne - 1)
                        regroupementSur = null;
                }
            }

            var cellules = new List<Cellule>();
            if (regroupementSur == null)
                cellules.AddRange(CellTraversal.GetCellulesFeuilles(y, true));
            else
                CollecterCellulesSousTotal(x, cellules, y, total, regroupementSur, indicateurs, lignes, colonnes, avecCumul);

            var cumul = IsCumulDifferenceVariation(indicateur, avecCumul);
            // Null values are never in the list, so counts and averages ignore empty cells.
            var (valeurs, dupliques) = GetListEnregistrementsAgregationTotaux(index, cellules, cumul);
            if (valeurs.Count == 0)
            {
                y.SetValueForTotal(index, null, total);
                continue;
            }

            object? valeurAgregee = null;
            var typeChamp = indicateur.TypeAvecAgregation;
            switch (GetAgregationACalculer(avecAucuneAgregationSsTotaux, indicateur, total, dupliques))
            {
                case EnumAgregation.Somme:
                    // Somme and Moyenne leave the value null for a non-numeric type, and null is
                    // then written as the total.
                    if (typeChamp.IsNumerique())
                        valeurAgregee = valeurs.Aggregate(ChampTypeHelper.DefaultValue(typeChamp), (current, valeur) => ChampTypeHelper.Somme(typeChamp, current, valeur));
                    break;

                case EnumAgregation.Moyenne:
                    if (typeChamp.IsNumerique())
                    {
                        valeurAgregee = valeurs.Aggregate(ChampTypeHelper.DefaultValue(typeChamp), (current, valeur) => ChampTypeHelper.Somme(typeChamp, current, valeur));
                        // The average divides by the count of non-null values. Example: values 2,
                        // 4 and an empty cell give the list [2, 4], sum 6, divided by 2 = 3.
                        valeurAgregee = ChampTypeHelper.DivisionInt(typeChamp, valeurAgregee, valeurs.Count);
                    }
                    break;

                case EnumAgregation.Maximum:
                    // Maximum starts from the type's minimum value and Minimum from its maximum,
                    // so the first real value always replaces the seed.
                    valeurAgregee = valeurs.Aggregate(ChampTypeHelper.MinValue(typeChamp), (current, valeur) => ChampTypeHelper.Max(typeChamp, valeur, current));
                    break;

                case EnumAgregation.Minimum:
                    valeurAgregee = valeurs.Aggregate(ChampTypeHelper.MaxValue(typeChamp), (current, valeur) => ChampTypeHelper.Min(typeChamp, valeur, current));
                    break;

                case EnumAgregation.NombreDe:
                    // NombreDe counts the collected values; NombreDeSansDoublon counts them after
                    // Distinct, which uses the values' own equality.
                    valeurAgregee = valeurs.Count;
                    break;

                case EnumAgregation.NombreDeSansDoublon:
                    valeurAgregee = valeurs.Distinct().Count();
                    break;

                default:
                    // Any other result, including Aucune returned by GetAgregationACalculer for an
                    // indicator whose aggregation is Aucune, throws here.
                    throw new ArgumentOutOfRangeException();
            }

            // For cumul, difference or variation indicators with the flag set, the aggregate is
            // also stored so later reads with cumul return it.
            if (IsCumulDifferenceVariation(indicateur, avecCumul))
                y.SetStoredValue(index, valeurAgregee);

            y.SetValueForTotal(index, valeurAgregee, total);
        }
    }

    /// <summary>
    /// Picks the aggregation for one total. With avecAucuneAgregationSsTotaux the indicator's own
    /// aggregation is used. A total with a general aggregation imposes it. Without one, NombreDe
    /// turns into Somme, because the counts of lower cells are added up, except for a final-report
    /// field when duplicates were found, which keeps NombreDe. Example: a NombreDe field that is
    /// not in the final report, under a total with no general aggregation, is summed.
    /// </summary>
    private static EnumAgregation GetAgregationACalculer(bool avecAucuneAgregationSsTotaux, IChampIndicateur champ, IReadOnlyTotal? total, bool AucuneAgregationReportFinal)
    {
        if (avecAucuneAgregationSsTotaux)
            return champ.Agregation;

        if (total == null || total.AgregationGenerale == EnumAgregation.Aucune)
        {
            if (champ.Agregation != EnumAgregation.NombreDe)
                return champ.Agregation;

            if (!champ.IsChampDeReportFinal || !AucuneAgregationReportFinal)
                return EnumAgregation.Somme;

            return champ.Agregation;
        }

        return total.AgregationGenerale;
    }

    /// <summary>
    /// Gathers the values of one indicator from the cells while counting duplicated records once. A
    /// non-pivot cell, or a pivot cell whose details are all flagged duplicated, gives its own
    /// value and notes the duplicate indexes of its details. Other pivot cells give the raw values
    /// of their non-duplicated details and set the duplicates flag. Their duplicated details are
    /// deferred until every cell has been read.
    /// </summary>
    private static (List<object>, bool) GetListEnregistrementsAgregationTotaux(int index, IEnumerable<Cellule> cellules, bool cumul)
    {
        var indexDupliques = new List<int>();
        var valeurs = new List<object>();
        var enregistrementsDupliques = new List<Enregistrement>();
        var avecDupliques = false;
        foreach (var cellule in cellules)
        {
            var details = cellule.Enregistrement.GetDetailsAgregation().ToList();
            // Item1 of GetIsDupliqued is the duplicated flag and Item2 the duplicate index, as
            // read by the code below.
            var duplications = details.Select(detail => detail.GetIsDupliqued(index)).ToList();
            if (cellule.Disposition != EnumDisposition.TableauCroiseDynamique || duplications.All(duplication => duplication.Item1))
            {
                var valeur = cellule.GetValueOrStored(index, cumul, null);
                if (valeur != null)
                    valeurs.Add(valeur);

                indexDupliques.AddRange(duplications.Select(duplication => duplication.Item2));
            }
            else
            {
                avecDupliques = true;
                foreach (var detail in details)
                {
                    if (!detail.GetIsDupliqued(index).Item1)
                    {
                        indexDupliques.Add(detail.GetIsDupliqued(index).Item2);
                        var valeur = ObjectValueHelper.GetValeur(detail[index]);
                        if (valeur != null)
                            valeurs.Add(valeur);
                    }
                    else
                        enregistrementsDupliques.Add(detail);
                }
            }
        }

        // A deferred detail adds its value only when no detail with its duplicate index was taken
        // before. Example: two deferred details with index 7 and no earlier 7 add the first value
        // only.
        if (enregistrementsDupliques.Count > 0)
        {
            var indexTraites = new HashSet<int>(indexDupliques);
            foreach (var enregistrement in enregistrementsDupliques)
            {
                var indexDuplique = enregistrement.GetIsDupliqued(index).Item2;
                if (!indexTraites.Contains(indexDuplique))
                {
                    indexTraites.Add(indexDuplique);
                    var valeur = ObjectValueHelper.GetValeur(enregistrement[index]);
                    if (valeur != null)
                        valeurs.Add(valeur);
                }
            }
        }

        return (valeurs, avecDupliques);
    }

    /// <summary>
    /// True only when the flag is set and the indicator is a cumul, a difference or a variation.
    /// </summary>
    private static bool IsCumulDifferenceVariation(IChampIndicateur x, bool y)
    {
        return (x.IsCumul || x.IsDifference || x.IsVariation) && y;
    }

    /// <summary>
    /// Descends until it reaches a cell whose depth places the grouping field last, rows first,
    /// then columns. Each such cell first gets its own total aggregated from its leaves with
    /// avecAucuneAgregationSsTotaux true, unless the total is recomputed on source, and is then
    /// added once. Below a matched cell the walk does not go further; this walk has no Disposition
    /// check.
    /// </summary>
    private static void CollecterCellulesSousTotal(IReportTotal x, ICollection<Cellule> cellules, Cellule cellule, IReadOnlyTotal total, IChampSousTotal regroupementSur, IReadOnlyCollection<IMyIndex<IChampIndicateur>> indicateurs, IList<IChampSousTotal> lignes, IList<IChampSousTotal> colonnes, bool avecCumul)
    {
        var index = lignes.IndexOf(regroupementSur);
        if (index != -1 && index == cellule.ProfondeurLigne - 1)
        {
            if (!cellules.Contains(cellule))
            {
                if (!IsTotalRecalculeSurSource(x, total))
                    CalculerTotal(x, cellule, indicateurs, lignes, colonnes, total, null, avecCumul, true);

                cellules.Add(cellule);
            }

            return;
        }

        index = colonnes.IndexOf(regroupementSur);
        if (index != -1 && index == cellule.ProfondeurColonne - 1)
        {
            if (!cellules.Contains(cellule))
            {
                if (!IsTotalRecalculeSurSource(x, total))
                    CalculerTotal(x, cellule, indicateurs, lignes, colonnes, total, null, avecCumul, true);

                cellules.Add(cellule);
            }

            return;
        }

        if (cellule.CelluleLigne != null)
            foreach (var celluleLigne in cellule.CelluleLigne)
                CollecterCellulesSousTotal(x, cellules, celluleLigne, total, regroupementSur, indicateurs, lignes, colonnes, avecCumul);

        if (cellule.CelluleColonne != null)
            foreach (var celluleColonne in cellule.CelluleColonne)
                CollecterCellulesSousTotal(x, cellules, celluleColonne, total, regroupementSur, indicateurs, lignes, colonnes, avecCumul);
    }

    /// <summary>
    /// Fills the label cells of total records after the children have been handled, for both axes.
    /// Column totals are labelled only when decalage is not 0, at the row-depth column, or 0 at
    /// depth 0. Row totals are labelled only when niveau is not 0, at the column-depth column
    /// shifted by decalage. Example: column depth 2 and decalage 1 write at index 2.
    /// </summary>
    internal static void PropagateColumnTotals(Cellule x, int decalage, int niveau, bool avecMasque)
    {
        if (x.Disposition != EnumDisposition.TableauCroiseDynamique)
        {
            if (x.CelluleLigne != null)
                foreach (var cellule in x.CelluleLigne)
                    PropagateColumnTotals(cellule, decalage, niveau, avecMasque);

            if (x.CelluleColonne != null)
                foreach (var cellule in x.CelluleColonne)
                    PropagateColumnTotals(cellule, decalage, niveau, avecMasque);

            if (decalage != 0)
                if (x.ReadOnlyTotauxColonne != null)
                    if (x.EnregistrementsAgregationTotalSsTotal != null)
                        foreach (var total in x.ReadOnlyTotauxColonne.Where(t => x.EnregistrementsAgregationTotalSsTotal.ContainsKey(t)))
                        {
                            // The label goes in the column of the cell's own row level.
                            var index = x.ProfondeurLigne == 0 ? 0 : x.ProfondeurLigne - 1;
                            AlimenterLibelleTotal(x, avecMasque, index, total);
                        }

            if (niveau != 0)
                if (x.ReadOnlyTotauxLigne != null)
                    if (x.EnregistrementsAgregationTotalSsTotal != null)
                        foreach (var total in x.ReadOnlyTotauxLigne.Where(t => x.EnregistrementsAgregationTotalSsTotal.ContainsKey(t)))
                        {
                            var index = x.ProfondeurColonne == 0 ? decalage : x.ProfondeurColonne - 1 + decalage;
                            AlimenterLibelleTotal(x, avecMasque, index, total);
                        }
        }
    }

    /// <summary>
    /// Labels row totals down the row children only: y holds one destination index per nesting
    /// level, and niveau grows by one per level, so y must cover the deepest level reached. An
    /// empty y labels nothing.
    /// </summary>
    internal static void PropagateRowTotals(Cellule x, List<int> y, int niveau, bool avecMasque)
    {
        if (y.Any() && x.Disposition != EnumDisposition.TableauCroiseDynamique)
        {
            if (x.CelluleLigne != null)
                foreach (var cellule in x.CelluleLigne)
                    PropagateRowTotals(cellule, y, niveau + 1, avecMasque);

            if (x.ReadOnlyTotauxLigne != null)
                if (x.EnregistrementsAgregationTotalSsTotal != null)
                    foreach (var total in x.ReadOnlyTotauxLigne.Where(t => x.EnregistrementsAgregationTotalSsTotal.ContainsKey(t)))
                    {
                        var index = y[niveau];
                        AlimenterLibelleTotal(x, avecMasque, index, total);
                    }
        }
    }

    /// <summary>
    /// With the flag set, the text of the cell's value at index is formatted by the total's display
    /// mask and substituted into the total's label in place of Constantes.TOTAL_AGREGATION_MASQUE,
    /// case-insensitively. An empty value leaves the label trimmed. Without the flag, the raw value
    /// is copied when there is one. Callers pass only totals present in
    /// EnregistrementsAgregationTotalSsTotal.
    /// </summary>
    private static void AlimenterLibelleTotal(Cellule x, bool avecAucuneAgregationSsTotaux, int index, IReadOnlyTotal total)
    {
        if (x.EnregistrementsAgregationTotalSsTotal != null)
        {
            if (avecAucuneAgregationSsTotaux)
            {
                var valeur = string.Empty;
                if (x.Enregistrement?[index] != null)
                    valeur = x.Enregistrement[index].ToString();

                valeur = RemplacerMasque(valeur, total.Masque);
                var libelle = total.Libelle.Remplacer(Constantes.TOTAL_AGREGATION_MASQUE, valeur, StringComparison.OrdinalIgnoreCase);
                if (string.IsNullOrEmpty(valeur))
                    libelle = libelle.Trim();

                x.EnregistrementsAgregationTotalSsTotal[total][index] = libelle;
                return;
            }

            if (x.Enregistrement?[index] != null)
                x.EnregistrementsAgregationTotalSsTotal[total][index] = x.Enregistrement[index];
        }
    }

    /// <summary>
    /// Reformats a date text for display masks. The text is parsed with the current culture, and
    /// the month and day names come from it too. Unparsable text and any other mask return the
    /// input unchanged.
    /// </summary>
    private static string RemplacerMasque(string x, EnumMasqueAffichage y)
    {
        var resultat = x;
        switch (y)
        {
            case EnumMasqueAffichage.FormateMoisAnnee:
                if (DateTime.TryParse(x, out var dateMoisAnnee))
                    resultat = dateMoisAnnee.ToString("MMMM yyyy");

                break;
            case EnumMasqueAffichage.FormateDateCourt:
                // The short form is the culture's long date pattern without the weekday, with
                // surrounding spaces trimmed. Example: "dddd d MMMM yyyy" becomes "d MMMM yyyy".
                var formatDate = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern.Remplacer("dddd", string.Empty, StringComparison.OrdinalIgnoreCase)?.Trim();
                if (DateTime.TryParse(x, out var dateCourte))
                    resultat = dateCourte.ToString(formatDate);

                break;
            case EnumMasqueAffichage.FormateDateMoyen:
                if (DateTime.TryParse(x, out var dateMoyenne))
                    resultat = dateMoyenne.ToString("dd MMM yyyy");

                break;
            case EnumMasqueAffichage.FormateDateLong:
                if (DateTime.TryParse(x, out var dateLongue))
                    resultat = dateLongue.ToString("dddd dd MMMM yyyy");

                break;
            case EnumMasqueAffichage.FormateMoisAnneeCourt:
                if (DateTime.TryParse(x, out var dateMoisAnneeCourt))
                    resultat = dateMoisAnneeCourt.ToString("MMM yyyy");

                break;
        }

        return resultat;
    }

    /// <summary>
    /// Finds the recomputed record whose sort-field values match the cell's record and copies it
    /// into the cell under the demanded total. Source and destination indexes are paired by
    /// position, so indexSource must have at least as many entries as indexDestination. No matching
    /// record leaves the cell unchanged.
    /// </summary>
    private static void ReporterValeurs(Cellule x, IReadOnlyDictionary<RecordKey, Enregistrement> y, IReadOnlyList<SortChamp> sortChamps, AgregationTotalContainer container, IReadOnlyList<int> indexSource, IReadOnlyList<int> indexDestination)
    {
        var cle = new RecordKey(x.Enregistrement, sortChamps, sortChamp => sortChamp.IndexChamp);

        if (y.TryGetValue(cle, out var enregistrement))
        {
            for (int index = 0; index < indexDestination.Count; index++)
            {
                var value = enregistrement?[indexSource[index]];
                x.SetValueForTotal(indexDestination[index], value, container.TotalDemanded);
            }
        }
    }

    /// <summary>
    /// Combines a running value y with x according to the aggregation; both counting kinds add
    /// nombre to y instead of x. Any other aggregation raises an InterneException.
    /// </summary>
    private static object Agreger(object x, object y, EnumChamp typeChamp, int nombre, EnumAgregation agregation)
    {
        switch (agregation)
        {
            case EnumAgregation.Somme:
            case EnumAgregation.Moyenne:
                return ChampTypeHelper.Somme(typeChamp, x, y);
            case EnumAgregation.NombreDe:
            case EnumAgregation.NombreDeSansDoublon:
                return ChampTypeHelper.Somme(typeChamp, nombre, y);
            case EnumAgregation.Maximum:
                return ChampTypeHelper.Max(typeChamp, y, x);
            case EnumAgregation.Minimum:
                return ChampTypeHelper.Min(typeChamp, y, x);
            default:
                throw new InterneException(IdStringCache.GetString(-1608180243));
        }
    }

    /// <summary>
    /// Counts contributing values under a cell. A pivot cell gives its stored count for the
    /// counting kinds, which must be an int or the unboxing cast throws. For other kinds it gives 1
    /// when it has a value, else 0. Other cells sum the counts of their column children if any,
    /// else of their row children; a cell with neither gives 0.
    /// </summary>
    private static int GetNombre(Cellule x, EnumAgregation agregation, int index)
    {
        if (x.Disposition == EnumDisposition.TableauCroiseDynamique)
        {
            if (agregation.IsIn(new[] { EnumAgregation.NombreDe, EnumAgregation.NombreDeSansDoublon }))
            {
                var valeur = x.GetValeur(index);
                if (valeur != null)
                    return (int)valeur;

                return 0;
            }

            return x.GetValeur(index) != null ? 1 : 0;
        }

        if (agregation == EnumAgregation.NombreDeSansDoublon)
        {
            if (x.CelluleColonne != null && x.CelluleColonne.Count > 0)
                return x.CelluleColonne.DistinctBy(cellule => cellule.Enregistrement.GetIsDupliqued(index).Item2).Sum(cellule => GetNombre(cellule, agregation, index));

            if (x.CelluleLigne != null && x.CelluleLigne.Count > 0)
                return x.CelluleLigne.DistinctBy(cellule => cellule.Enregistrement.GetIsDupliqued(index).Item2).Sum(cellule => GetNombre(cellule, agregation, index));
        }
        else
        {
            if (x.CelluleColonne != null && x.CelluleColonne.Count > 0)
                return x.CelluleColonne.Sum(cellule => GetNombre(cellule, agregation, index));

            if (x.CelluleLigne != null && x.CelluleLigne.Count > 0)
                return x.CelluleLigne.Sum(cellule => GetNombre(cellule, agregation, index));
        }

        return 0;
    }

    /// <summary>
    /// Applies the selector to the field of the cell's row grouping level, or returns the default
    /// when there is none.
    /// </summary>
    private static T GetValeurLigne<T>(this Cellule x, IReadOnlyList<IChampSousTotal> champs, Func<IChampSousTotal, T> selecteur, T defaut)
    {
        var champ = GetChampLigne(x, champs);
        if (champ != null)
            return selecteur(champ);

        return defaut;
    }

    /// <summary>
    /// A row group of depth d maps to champs[d - 1] when d &gt; 0 and champs has at least d fields.
    /// Example: depth 2 with three fields gives champs[1].
    /// </summary>
    private static IChampSousTotal? GetChampLigne(this Cellule x, IReadOnlyList<IChampSousTotal> champs)
    {
        if (x.GetRowGroup() != null && x.GetRowGroup().Profondeur > 0 && champs.Count > x.GetRowGroup().Profondeur - 1)
            return champs[x.GetRowGroup().Profondeur - 1];

        return null;
    }

    /// <summary>
    /// Same as GetValeurLigne for the column axis, with the depth reduced by decalage.
    /// </summary>
    private static T GetValeurColonne<T>(this Cellule x, IReadOnlyList<IChampSousTotal> champs, Func<IChampSousTotal, T> selecteur, T defaut, int decalage)
    {
        var champ = GetChampColonne(x, champs, decalage);
        if (champ != null)
            return selecteur(champ);

        return defaut;
    }

    /// <summary>
    /// The column depth is reduced by decalage before the lookup. Example: column group depth 3 and
    /// decalage 1 give champs[1]; a reduced depth of 0 or less gives null.
    /// </summary>
    private static IChampSousTotal? GetChampColonne(this Cellule x, IReadOnlyList<IChampSousTotal> champs, int decalage)
    {
        if (x.GetColumnGroup() != null && x.GetColumnGroup().Profondeur - decalage > 0 && champs.Count > x.GetColumnGroup().Profondeur - decalage - 1)
            return champs[x.GetColumnGroup().Profondeur - decalage - 1];

        return null;
    }
}
