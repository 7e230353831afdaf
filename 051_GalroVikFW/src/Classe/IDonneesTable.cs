using MyException.FW.Classe;
using MyException.FW.Interface;
using System.Collections.Generic;

namespace GalroVik.FW.Classe
{
    /// <summary>
    /// So... on va avoir besoin d'avoir un IEnumerable au lieu d'avoir une IDataTable (Classe code commun pour DataTable Sql ou ListIdataEntite) afin d'eviter trop d'allocation.
    /// </summary>
    public interface IDonneesTable : System.Collections.Generic.IEnumerable<RetourAvecErreur<IReadOnlyList<string>>>
    {
        System.Collections.Generic.List<string> Colonnes { get; }

        /// <summary>
        /// Reads one value of an enumerated row by column name. Colonnes lists the names the rows
        /// are read against.
        /// </summary>
        string GetValeur(IReadOnlyList<string> ligne, string nomColonne);
    }
}
