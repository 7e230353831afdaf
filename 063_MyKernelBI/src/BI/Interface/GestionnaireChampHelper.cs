using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Interface;

/// <summary>
/// Fournit des méthodes d'extension utilitaires pour la recherche de champs dans un <see cref="IChampOwner"/>.
/// </summary>
public static class GestionnaireChampHelper
{
    /// <summary>
    /// Recherche par nom un champ de destination du gestionnaire.
    /// </summary>
    public static T? GetChampDestByNom<T>(this IChampOwner generateur, string nom) where T : class, IChampBase
    {
        // When several destination fields share the name, the first in enumeration order wins;
        // none gives null.
        return generateur.EnumererChampDestByNom<T>(nom).FirstOrDefault();
    }

    /// <summary>
    /// Recherche par nom un champ source du gestionnaire pour une table donnée.
    /// </summary>
    public static T? GetChampSourceByNom<T>(this IChampOwner generateur, string table, string nom) where T : class, IChampBase
    {
        // Null when the table yields no field with this name.
        return generateur.EnumererChampSource<T>(table).GetByNomOrDefault(nom);
    }

    /// <summary>
    /// Énumère les champs de destination du gestionnaire dont le nom correspond.
    /// </summary>
    public static IEnumerable<T> EnumererChampDestByNom<T>(this IChampOwner generateur, string nom) where T : class, IChampBase
    {
        // Lazy sequence; matching by name is delegated to EnumererByNom, so duplicates are all
        // returned.
        return generateur.EnumererChampDest<T>().EnumererByNom(nom);
    }

    /// <summary>
    /// Recherche un champ de destination par son nom SQL.
    /// </summary>
    public static T? GetChampDestByNomSQL<T>(this IChampOwner generateur, string nomSQL) where T : class, IChampBase, IChampSQL
    {
        // Null when no destination field carries this SQL name.
        return generateur.EnumererChampDest<T>().GetByNomSQL(nomSQL);
    }

    /// <summary>
    /// Recherche par identifiant un champ source du gestionnaire.
    /// </summary>
    public static T? GetChampSourceByIdentifiant<T>(this IChampOwner generateur, string id) where T : class, IChampBase
    {
        // Source fields are enumerated with an empty table name before searching by identifier.
        return generateur.EnumererChampSource<T>(string.Empty).GetByIdentifiant(id);
    }
}
