/*
 * Generer turns a set of records into one or more SQL query texts for a chosen subset of
 * destination fields. When the data source reports a maximum query length, it splits the records
 * across several queries. With no maximum, one query covers every record. Otherwise it grows a
 * batch chunk by chunk and keeps the largest batch whose text stays under the limit. Because it is
 * an iterator, nothing here runs until the caller starts enumerating, and that includes the
 * CalculSelect reset.
 */
using System.Collections.Generic;
using System.Linq;
using MyCore.FW.Classe;
using MyKernel.BI.Execution.Classe;

namespace MyKernel.BI.Moteur
{
    public sealed partial class MoteurSQL : ITableAliasProvider
    {
        private IEnumerable<string> Generer(bool isRequeteDependante, IReadOnlyList<SqlChampDest> listeSQLChamdDest, IEnumerable<Enregistrement> aliments)
        {
            int? tailleMax = _executionBDDInfoSource.GetTailleRequeteMax();
            // For a dependent query, the last source field of every destination field is marked as
            // not calculated in the select before the filter below is applied.
            if (isRequeteDependante)
            {
                foreach (var sqlChampDest in listeSQLChamdDest)
                {
                    sqlChampDest.Champ.GetChampSourceLast().CalculSelect = false;
                }
            }

            List<SqlChampDest> listeChampDest = null;
            if (isRequeteDependante)
            {
                listeChampDest = listeSQLChamdDest.Where(x => x.Champ.CalculSelect).ToList();
            }
            else
            {
                listeChampDest = listeSQLChamdDest.Where(x => !x.Champ.CalculSelect).ToList();
            }

            int nombreAlimentPourDecoupage = GetNombreEnregistrementPourDecoupage(listeChampDest.Count, tailleMax);

            if (tailleMax == null)
            {
                // A single query is yielded even when aliments is empty, whereas with a limit an
                // empty input yields no query at all.
                yield return GenererQuery(isRequeteDependante, listeChampDest, aliments);
            }
            else
            {
                List<Enregistrement> aliments2 = new List<Enregistrement>(aliments);
                while (aliments2.Count > 0)
                {
                    int nombreAlimentAgarder = 0;
                    List<Enregistrement> alimentATester = new List<Enregistrement>();
                    string query;
                    bool isTailleValide;
                    do
                    {
                        alimentATester.AddRange(aliments2.Skip(nombreAlimentAgarder).Take(nombreAlimentPourDecoupage));
                        query = GenererQuery(isRequeteDependante, listeChampDest, alimentATester);
                        // The comparison is strict, so a query exactly tailleMax long counts as
                        // too long. Example with a chunk of 4 and 10 records: batches of 4, 8 and
                        // 10 are tried in turn, and if 8 fails the loop stops with 4 records kept.
                        isTailleValide = query.Length < tailleMax;
                        if (isTailleValide)
                        {
                            nombreAlimentAgarder = alimentATester.Count;
                        }
                    }
                    while (isTailleValide && nombreAlimentAgarder != aliments2.Count);

                    if (!isTailleValide)
                    {
                        if (nombreAlimentAgarder == 0)
                        {
                            // When even the first chunk overflows, the chunk size is halved by
                            // integer division (5 becomes 2) and the same records are retried. At
                            // 1 record nothing can fit, and the exception carries the query text.
                            if (nombreAlimentPourDecoupage == 1)
                            {
                                throw new InterneException(TO.T(1962262005) + query);
                            }
                            nombreAlimentPourDecoupage = nombreAlimentPourDecoupage / 2;
                            continue;
                        }
                        // The last tested text is too long, so the query is rebuilt for the
                        // records that last fitted.
                        query = GenererQuery(isRequeteDependante, listeChampDest, aliments2.Take(nombreAlimentAgarder));
                    }

                    yield return query;
                    // The consumed records are removed only when the consumer asks for the next
                    // query.
                    aliments2.RemoveRange(0, nombreAlimentAgarder);
                }
            }
        }
    }
}
