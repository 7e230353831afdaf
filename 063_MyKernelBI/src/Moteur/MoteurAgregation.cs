/*
 * Collapses a tree of groups into aggregated records, computing each indicator column from the
 * values of the child records beneath each group's records. The public Agreger walks the groups
 * depth first: a group holding records becomes one Enregistrement built by AgregerGeneric, while a
 * group holding none is replaced by the flattened results of its subgroups. AgregerGeneric starts
 * from a copy of the first record, then rewrites every indicator column from the values
 * AgregerValeurs gathers, which are non-null and hold only one value per duplicated child key.
 */
using MyCore.FW.Classe;
using GalroVik.FW.Interface;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Execution.Helper;
using MyKernel.BI.Execution.Interface;

namespace MyKernel.BI.Moteur;

public static class MoteurAgregation
{
    /// <summary>
    /// Binds AgregerGeneric to Enregistrement: details are each record's child records, and only an
    /// Enregistrement can report a child as duplicated; any other row counts as not duplicated with
    /// key 0.
    /// </summary>
    public static IEnumerable<Enregistrement> Agreger(this IEnumerable<MyGroupe> groupes, IReadOnlyCollection<IMyIndex<ICalculExecution>> indicateurs, int nbValeurs, bool isSourcePreAgreged, bool isAffecterDetailAgregation = false)
    {
        var retour = groupes.Agreger(nbValeurs, (enregs, nb) => AgregerGeneric(enregs, indicateurs, nb, isSourcePreAgreged, e => e.GetEnregistrementsEnfants(), (e, i) => (e is Enregistrement eTRG) ? eTRG.GetIsDupliqued(i) : (false, 0)), isAffecterDetailAgregation);

        return retour;

    }

    /// <summary>
    /// A group with records is aggregated and its Groupes are not visited; a group with neither
    /// records nor subgroups adds nothing, so the output can hold fewer records than there are
    /// groups.
    /// </summary>
    private static IEnumerable<Enregistrement> Agreger(this IEnumerable<MyGroupe> groupes, int nbValeurs, Func<IReadOnlyList<Enregistrement>, int, object?[]> funcAgreger, bool isAffecterDetailAgregation)
    {
        var listRetour = new List<Enregistrement>();
        foreach (var groupe in groupes)
        {
            if (groupe.Enregistrements.Count > 0)
            {
                listRetour.Add(groupe.Enregistrements.Agreger(nbValeurs, funcAgreger, isAffecterDetailAgregation));
            }
            else
            {
                listRetour.AddRange(groupe.Groupes.Agreger(nbValeurs, funcAgreger, isAffecterDetailAgregation));
            }
        }

        return listRetour;
    }

    /// <summary>
    /// funcAgreger must return the full value array of the new record; the source records are
    /// attached as aggregation details only when isAffecterDetailAgregation is set.
    /// </summary>
    private static Enregistrement Agreger(this IReadOnlyList<Enregistrement> enregistrements, int nbValeurs, Func<IReadOnlyList<Enregistrement>, int, object?[]> funcAgreger, bool isAffecterDetailAgregation)
    {
        var retour = new Enregistrement(funcAgreger(enregistrements, nbValeurs));
        if (isAffecterDetailAgregation)
        {
            retour.SetDetailsAgregation(enregistrements);
        }
        return retour;
    }

    /// <summary>
    /// Returns the non-null values found at column index across the details of every record, not
    /// the records' own values. Records whose details are all unmarked add their values directly;
    /// otherwise unmarked details are added at once and marked ones are held back for the key check
    /// below, so they end up after all unmarked values.
    /// </summary>
    static List<object?> AgregerValeurs<T>(int index, IEnumerable<T> enregistrements, Func<T, IEnumerable<T>> getDetails, Func<T, int, (bool isDupliqued, int enregistrementIndex)> isDupliqued) where T : IReadOnlyList<object?>
    {
        List<int> enregistrementsTraites = new(); // Liste des enregistrements dejà traite
        List<T> enregistrementDupliqued = new();
        List<object?> enregistrementValeurs = new();
        foreach (var enregentrement in enregistrements)
        {
            var details = getDetails(enregentrement).ToList();
            var detailsDupliqued = details.Select(e => isDupliqued(e, index)).ToList();

            if (detailsDupliqued.All(e => !e.isDupliqued)) // Cas standard
            {
                enregistrementValeurs.AddRange(details.Select(e => e[index]).Where(e => e != null)!);
                enregistrementsTraites.AddRange(detailsDupliqued.Select(e => e.enregistrementIndex));
            }
            else // Cas dupliqué
            {
                foreach (var enreg in details)
                {
                    var (isDupliquedCourant, enregistrementIndexCourant) = isDupliqued(enreg, index);
                    if (!isDupliquedCourant)
                    {
                        enregistrementsTraites.Add(enregistrementIndexCourant);
                        var valeur = enreg[index];
                        if (valeur != null)
                        {
                            enregistrementValeurs.Add(valeur);
                        }
                    }
                    else
                    {
                        enregistrementDupliqued.Add(enreg);
                    }
                }
            }
        }

        if (enregistrementDupliqued.Count > 0)
        {
            // A duplicated row whose key is already taken by another duplicated row is skipped;
            // normal rows carry no key (0 when unmarked), so they block none. Two duplicated rows
            // with key 7 give one value.
            HashSet<int> indexEnregAjouteParDupliqued = new();
            foreach (var enregistrementCourant in enregistrementDupliqued)
            {
                var (_, index2) = isDupliqued(enregistrementCourant, index);
                if (!indexEnregAjouteParDupliqued.Contains(index2))
                {
                    indexEnregAjouteParDupliqued.Add(index2);
                    var valeur = enregistrementCourant[index];
                    if (valeur != null)
                    {
                        enregistrementValeurs.Add(valeur);
                    }
                }
            }
        }

        return enregistrementValeurs;
    }

    public static object?[] AgregerGeneric<T>(IReadOnlyList<T> enregistrements, IEnumerable<IMyIndex<ICalculExecution>> indicateurs, int nbValeurs, bool isSourcePreAgreged, Func<T, IEnumerable<T>> getDetails, Func<T, int, (bool isDupliqued, int enregistrementIndex)> isDupliqued) where T : IReadOnlyList<object?>
    {

        // Columns not listed in indicateurs keep the first record's values; with no records they
        // stay null in an array of nbValeurs slots.
        var retour = enregistrements.Count > 0 ? enregistrements[0].ToArray() : new object?[nbValeurs]; // on initialise les valeurs avec les valeurs du premier enregistrement pour avoir la structure de base. 
        // Each indicator is deconstructed into its calculation and the column index it writes to.
        foreach (var (calculExecution, index) in indicateurs)
        {
            retour[index] = null;

            // Tableur columns are not aggregated: they take the first record's value at that
            // column.
            if (calculExecution.Calcul != EnumCalcul.Tableur)
            {
                var donneeAgregeCourant = AgregerValeurs<T>(index, enregistrements, getDetails, isDupliqued);

                switch (calculExecution.Agregation)
                {
                    case EnumAgregation.Somme:
                    case EnumAgregation.Maximum:
                    case EnumAgregation.Minimum:
                        if (donneeAgregeCourant.Count == 0)
                        {
                            retour[index] = null;
                        }
                        else
                        {
                            // Folds the values pairwise from left to right with AggregateValues,
                            // so a single value is returned as is without calling it.
                            retour[index] = donneeAgregeCourant.Aggregate((a, b) => ChampTypeHelper.AggregateValues(calculExecution.Agregation, calculExecution.Type, a, b));
                        }
                        break;

                    case EnumAgregation.Moyenne:
                        if (donneeAgregeCourant.Count == 0)
                        {
                            retour[index] = null;
                        }
                        else
                        {
                            var total = donneeAgregeCourant.Aggregate((a, b) => ChampTypeHelper.AggregateValues(calculExecution.Agregation, calculExecution.Type, a, b));
                            // The folded total is divided by the number of non-null values, so 4,
                            // 6 and null give a total over 2, not 3.
                            retour[index] = ChampTypeHelper.DivisionInt(calculExecution.Type, total, donneeAgregeCourant.Count);
                        }
                        break;

                    case EnumAgregation.NombreDe:
                        // When the source is already aggregated and the indicator is not Interne,
                        // each value is a partial count, so the counts are summed as integers:
                        // child counts 3 and 5 give 8. Otherwise the number of non-null values is
                        // the count.
                        if (isSourcePreAgreged && calculExecution.Calcul != EnumCalcul.Interne)
                        {
                            retour[index] = donneeAgregeCourant.Count == 0 ? null : donneeAgregeCourant.Aggregate((a, b) => ChampTypeHelper.Somme(EnumChamp.Entier, a, b));
                        }
                        else
                        {
                            retour[index] = donneeAgregeCourant.Count;
                        }

                        break;

                    case EnumAgregation.SommeDistinct:
                        // Each distinct value is added once.
                        retour[index] = donneeAgregeCourant.Count == 0 ? null : donneeAgregeCourant.Distinct().Aggregate((a, b) => ChampTypeHelper.AggregateValues(EnumAgregation.Somme, calculExecution.Type, a, b));
                        break;

                    case EnumAgregation.NombreDeSansDoublon:
                        // Pre-aggregated partial counts are summed as for NombreDe; otherwise
                        // distinct non-null values are counted with default equality, so A, A, B
                        // gives 2.
                        if (isSourcePreAgreged && calculExecution.Calcul != EnumCalcul.Interne)
                        {
                            retour[index] = donneeAgregeCourant.Count == 0 ? null : donneeAgregeCourant.Aggregate((a, b) => ChampTypeHelper.Somme(EnumChamp.Entier, a, b));
                        }
                        else
                        {
                            retour[index] = donneeAgregeCourant.Distinct().Count();
                        }
                        break;

                    default:
                        // Any other aggregation kind stops the computation with an
                        // InterneException.
                        throw new InterneException("EnumAgregation non défini");
                }
            }
            else
            {
                retour[index] = enregistrements[0][index];
            }
        }
        return retour;
    }
}
