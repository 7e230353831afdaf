using MyKernel.BI.BI.Interface;

namespace MyKernel.BI.BI.Interface;

/// <summary>
/// Fournit des méthodes d'extension pour simplifier la gestion des collections d'objets activables.
/// </summary>
public static class ActivableHelper
{
    /// <summary>
    /// Retourne la liste des éléments actifs d'une collection sous forme de <see cref="List{T}"/>.
    /// </summary>
    public static List<T> GetListActifs<T>(this IEnumerable<T> liste) where T : IReadOnlyActivable
    {
        // Materialises the filtered sequence at call time, so later changes to an item's
        // activation state do not alter the returned list.
        return liste.GetActifs().ToList();
    }

    /// <summary>
    /// Retourne les éléments actifs d'une collection.
    /// </summary>
    public static IEnumerable<T> GetActifs<T>(this IEnumerable<T> liste) where T : IReadOnlyActivable
    {
        // Deferred filter: the activation state is read when the result is enumerated, not when
        // this method is called.
        return liste.Where(a => a.IsActif);
    }

    /// <summary>
    /// Indique si la collection contient au moins un élément actif.
    /// </summary>
    public static bool HasActif<T>(this IEnumerable<T> liste) where T : IReadOnlyActivable
    {
        // Stops at the first active item; an empty sequence gives false.
        return liste.Any(a => a.IsActif);
    }
}
