/*
 * Table data whose rows arrive as a sequence of RetourAvecErreur values, each wrapping one row's
 * strings.
 */
using MyException.FW.Classe;
using System.Collections.Generic;
using System.Linq;

namespace GalroVik.FW.Classe
{
    public sealed class DonneesTableEnumerable : DonneesTableBase<IEnumerable<RetourAvecErreur<IReadOnlyList<string>>>>
    {
        public DonneesTableEnumerable(List<string> colonnes, IEnumerable<RetourAvecErreur<IReadOnlyList<string>>> enumerable, Dictionary<string, int> correspondanceNom) : base(colonnes, enumerable, correspondanceNom)
        {
        }

        public DonneesTableList ToDonneesTableList()
        {
            // ToList enumerates this instance once, so a lazy source runs at this point. Colonnes
            // and _CorrespondanceNom are passed on to the list form.
            return new DonneesTableList(Colonnes, this.ToList(), _CorrespondanceNom);
        }
    }
}
