using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Interface;

/// <summary>
/// Fournit des méthodes d'extension pour la recherche par nom SQL dans les objets implémentant <see cref="IChampSQL"/>.
/// </summary>
public static class NomSQLHelper
{
    /// <summary>
    /// Recherche dans une séquence un élément dont le nom SQL correspond.
    /// </summary>
    public static T? GetByNomSQL<T>(this IEnumerable<T> liste, string nomSQL) where T : class, IChampSQL
    {
        // Reuses the name lookup with NomSQL as the key, so matching rules are the same as for
        // names.
        return liste.GetByNomOrDefault(nomSQL, a => a.NomSQL);
    }
}
