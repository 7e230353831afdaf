/*
 * Rebuilds records so that their first lnIndexToCopy values follow the destination field order
 * prepared for a non-SQL engine. Both extension methods do the same work per record: one works on
 * RetourAvecListErreur wrappers and keeps their errors, the other on bare Enregistrement values.
 * For each position, the value and its duplicate flag and count come from the source index in
 * IndexChampDestDansRequete. They come from the same position once that list runs out. Aggregation
 * details are projected with the same preparation and count. Output is lazy, with one record per
 * input.
 */
using MyException.FW.Classe;
using GalroVik.FW.Struct;
using GalroVik.FW.MyEnum;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.Classe;

namespace MyKernel.BI.Moteur;

/// <summary>
/// Helper de sortie du tableur source
/// </summary>
public static partial class MoteurGenerationEnregistementNonSQL
{
    #region AgregationElementPonctuel

    /// <summary>
    /// Génération des enregistrements à partir d'un moteur, parcours les données une par une
    /// </summary>
    public static IEnumerable<RetourAvecListErreur<Enregistrement>?> GetEnregistrement(
        this IEnumerable<RetourAvecListErreur<Enregistrement>> loData, int lnIndexToCopy,
        IReadOnlyPreparationMoteurNonSQL loPreparation)
    {
        // Each input yields exactly one output, in the same order.
        foreach (var itemEnregistrementRequete in loData)
        {
            // Parallel arrays: position i holds the value, whether it is duplicated, and its
            // duplicate count.
            var lsIsDupliqued = new bool[lnIndexToCopy];
            var lsNbDupliqued = new int[lnIndexToCopy];
            var loListRetour = new object?[lnIndexToCopy];
            var loDetailsAgregationPourCopy = itemEnregistrementRequete.Retour
                .GetDetailsAgregationPourCopy()?.ToList();
            if (loDetailsAgregationPourCopy != null)
            {
                // Absent details stay null. Present ones are projected to the same lnIndexToCopy
                // layout as the main values.
                loDetailsAgregationPourCopy = ProjeterEnregistrements(loDetailsAgregationPourCopy, loPreparation, lnIndexToCopy)
                    .ToList();
            }

            var lnIterateurSourceY = 0;
            while (lnIterateurSourceY < lnIndexToCopy)
            {
                // For example, with IndexChampDestDansRequete [3, 0] and lnIndexToCopy 4,
                // positions 0 and 1 read source fields 3 and 0, and positions 2 and 3 read source
                // fields 2 and 3. This gives [s3, s0, s2, s3].
                if (loPreparation.IndexChampDestDansRequete.Count > lnIterateurSourceY)
                {
                    loListRetour[lnIterateurSourceY] =
                        itemEnregistrementRequete.Retour[loPreparation.IndexChampDestDansRequete[lnIterateurSourceY]];
                    (lsIsDupliqued[lnIterateurSourceY], lsNbDupliqued[lnIterateurSourceY]) =
                        itemEnregistrementRequete.Retour
                            .GetIsDupliqued(loPreparation.IndexChampDestDansRequete[lnIterateurSourceY]);
                }
                else
                {
                    loListRetour[lnIterateurSourceY] = itemEnregistrementRequete.Retour[lnIterateurSourceY];
                    (lsIsDupliqued[lnIterateurSourceY], lsNbDupliqued[lnIterateurSourceY]) =
                        itemEnregistrementRequete.Retour
                            .GetIsDupliqued(lnIterateurSourceY);
                }

                lnIterateurSourceY += 1;
            }


            // The input's errors travel with the rebuilt record.
            var loRetour = new RetourAvecListErreur<Enregistrement>(
                new Enregistrement(loListRetour, lsIsDupliqued, lsNbDupliqued, loDetailsAgregationPourCopy),
                itemEnregistrementRequete.Erreurs);
            yield return loRetour;
        }
    }

    #endregion

    #region AgregationElementPonctuelBrph


    /// <summary>
    /// Génération des enregistrements à partir d'un moteur, parcours les données une par une
    /// </summary>
    public static IEnumerable<Enregistrement> GetEnregistrementPourBrph(this IEnumerable<Enregistrement> loData,
        int lnIndexToCopy, IReadOnlyPreparationMoteurNonSQL loPreparation)
    {
        // The same mapping as GetEnregistrement, but applied to bare records with no error
        // wrapper.
        foreach (var itemEnregistrementRequete in loData)
        {
            var lsIsDupliqued = new bool[lnIndexToCopy];
            var lsNbDupliqued = new int[lnIndexToCopy];
            var loListRetour = new object?[lnIndexToCopy];
            var loDetailsAgregationPourCopy = itemEnregistrementRequete
                .GetDetailsAgregationPourCopy()?.ToList();

            if (loDetailsAgregationPourCopy != null)
            {
                loDetailsAgregationPourCopy = ProjeterEnregistrements(loDetailsAgregationPourCopy, loPreparation, lnIndexToCopy)
                    .ToList();
            }

            var lnIterateurSourceY = 0;
            while (lnIterateurSourceY < lnIndexToCopy)
            {
                // The destination index list takes precedence while it lasts. Past its end, each
                // position copies the source field of the same index.
                if (loPreparation.IndexChampDestDansRequete.Count > lnIterateurSourceY)
                {
                    loListRetour[lnIterateurSourceY] =
                        itemEnregistrementRequete[loPreparation.IndexChampDestDansRequete[lnIterateurSourceY]];
                    (lsIsDupliqued[lnIterateurSourceY], lsNbDupliqued[lnIterateurSourceY]) =
                        itemEnregistrementRequete
                            .GetIsDupliqued(loPreparation.IndexChampDestDansRequete[lnIterateurSourceY]);
                }
                else
                {
                    loListRetour[lnIterateurSourceY] = itemEnregistrementRequete[lnIterateurSourceY];
                    (lsIsDupliqued[lnIterateurSourceY], lsNbDupliqued[lnIterateurSourceY]) =
                        itemEnregistrementRequete
                            .GetIsDupliqued(lnIterateurSourceY);
                }

                lnIterateurSourceY += 1;
            }

            // The original record is not modified; a new one is built from the reordered arrays
            // and the projected details.
            var loRetour = new Enregistrement(loListRetour, lsIsDupliqued, lsNbDupliqued, loDetailsAgregationPourCopy);
            yield return loRetour;
        }
    }

    #endregion
}
