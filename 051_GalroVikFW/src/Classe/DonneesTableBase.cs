/*
 * Holds table rows as text lists, each wrapped in a RetourAvecErreur, together with column names
 * and a map from name to cell position. GetValeur reads a cell by column name, and enumeration
 * hands back the stored rows unchanged. The list-based subclass adds a rough size estimate
 * computed from the row count and row width.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MyException.FW.Classe;

namespace GalroVik.FW.Classe
{
    public abstract class DonneesTableBase<T> : IDonneesTable, IEnumerable<RetourAvecErreur<IReadOnlyList<string>>> where T : IEnumerable<RetourAvecErreur<IReadOnlyList<string>>>
    {
        protected readonly T _Enumerable;
        protected readonly Dictionary<string, int> _CorrespondanceNom;

        protected DonneesTableBase(List<string> colonnes, T enumerable, Dictionary<string, int> correspondanceNom)
        {
            _colonnes = colonnes;
            _Enumerable = enumerable;
            _CorrespondanceNom = correspondanceNom;
        }

        public List<string> Colonnes => _colonnes;

        public string GetValeur(IReadOnlyList<string> ligne, string nomColonne)
        {
            // A column name missing from the map throws KeyNotFoundException from the dictionary
            // indexer.
            int index = _CorrespondanceNom[nomColonne];
            // Rows shorter than the mapped position yield an empty string; for example, index 4 on
            // a 3-cell row returns empty rather than throwing.
            if (index > ligne.Count - 1)
            {
                return string.Empty;
            }

            return ligne[index];
        }

        public IEnumerator<RetourAvecErreur<IReadOnlyList<string>>> GetEnumerator()
        {
            var enumerable = _Enumerable;
            return enumerable.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private readonly List<string> _colonnes;
    }

    public sealed class DonneesTableList : DonneesTableBase<List<RetourAvecErreur<IReadOnlyList<string>>>>
    {
        public DonneesTableList(List<string> colonnes, List<RetourAvecErreur<IReadOnlyList<string>>> enumerable, Dictionary<string, int> correspondanceNom) : base(colonnes, enumerable, correspondanceNom)
        {
        }

        public long GetTaille()
        {
            if (_Enumerable.Count <= 0)
            {
                return 0;
            }

            // The width comes from the first row marked OK, so rows in error never set it.
            var firstOrDefault =
                _Enumerable.FirstOrDefault(a => a.OK);
            if (firstOrDefault is null)
            {
                // A table whose rows are all in error counts as size 0, the same as an empty
                // table.
                return 0;
            }

            // With 1000 rows of 12 cells, the estimate is 1000 × 12 × 130 = 1,560,000. Casting the
            // first operand makes the whole product long, so it cannot overflow int.
            return (long)_Enumerable.Count * firstOrDefault.Retour.Count * 130;
        }
    }
}
