/*
 * Prepares the per-table consolidation inputs for an aggregate execution. It first gathers the
 * source fields used by the requested destination fields. It then runs the consolidation
 * preparation once for each TableDW of the dossier, passing a callback that says which tables each
 * field's filter is initialised from.
 */
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Moteur.Classe;

namespace MyKernel.BI.Moteur
{
    public static partial class PreparateurMoteurSQL
    {
        private static IEnumerable<Table> PreparerInitialiserFiltreAgg(IEnumerable<Champ> champDest)
        {
            foreach (var champ in champDest)
            {
                // A field whose source belongs to a Table yields that table. Any other field,
                // including one without a source, yields the table of its own owner, so the same
                // table can be yielded several times.
                if (champ.ChampSource?.Owner is Table)
                {
                    if (champ.ChampSource != null)
                    {
                        yield return ToTable(champ.ChampSource.Owner);
                    }
                }
                else
                {
                    yield return ToTable(champ.Owner);
                }
            }
        }

        public static IEnumerable<RetourAvecErreur<PreparationMoteurSQLConso>> PreparerGenererListeEnregistrementAgg(MyKernel.BI.BI.Classe.Dossier element, MyKernel.BI.Moteur.MyEnum.EnumTypeExecution executionType, MyEnum.EnumModeleDeDonneeUtilise modeleUtilise, FiltreGroupe filtresTable, IEnumerable<Champ> champAFiltrer, IReadOnlyList<Champ> aUtiliser)
        {

            // Null means every destination field of the dossier is used.
            if (aUtiliser == null)
            {
                aUtiliser = element.EnumererChampDest<Champ>().ToList();
            }

            var chmapAUtiliser = new List<Champ>();
            foreach (var champ in aUtiliser)
            {
                champ.RemplirChampSourceUtilise(chmapAUtiliser);
            }


            // ToList takes a snapshot of the tables, so this lazy loop is not disturbed if
            // element.Tables changes while the caller enumerates.
            foreach (TableDW tableDw in element.Tables.OfType<TableDW>().ToList())
            {
                RetourAvecErreur<PreparationMoteurSQLConso> consos = PreparerGenererListeEnregistrementConso(element, tableDw, executionType, modeleUtilise, filtresTable, champAFiltrer, chmapAUtiliser, t =>
                    {
                        return PreparerInitialiserFiltreAgg(t);
                    });
                // Tables that use none of the gathered fields are skipped, but a result whose
                // Retour is null is still yielded.
                if (consos.Retour != null && !consos.Retour.ChampUtilises.Any())
                {
                    continue;
                }
                yield return consos;
            }
        }
    }
}
