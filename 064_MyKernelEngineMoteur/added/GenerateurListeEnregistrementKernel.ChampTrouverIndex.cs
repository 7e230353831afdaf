using System.Collections.Generic;
using System.Linq;
using MyKernel.BI.BI.Classe;

namespace MyKernel.Engine.Moteur
{
    public static partial class GenerateurListeEnregistrementKernel
    {
        /// <summary>
        /// Called by GenererListeEnregistrementMultiPreparation: the position, among the
        /// columns read from a table, of the consolidated field's source that belongs to the table's
        /// source model, or -1 when that table holds none of its sources.
        /// </summary>
        private static int ChampTrouverIndexDansChampUtilise(TableDW table, List<Champ> champsUtilises, ChampConso champConso)
        {
            var source = champConso.ChampSources.FirstOrDefault(x => table.ModeleSource != null && ReferenceEquals(x.Owner, table.ModeleSource));
            return source == null ? -1 : champsUtilises.IndexOf(source);
        }
    }
}
