/*
 * Extension methods that find items whose full name equals a searched text, using ordinal
 * comparison that ignores case. The name comes either from a given selector or from
 * INomComplet.NomComplet, and every lookup goes through the first EnumererByNomComplet.
 */
#nullable enable

using KellermanSoftware.CompareNetObjects;

namespace MyKernel.BI.BI.Classe;

public static class NomCompletHelper
{
    public static IEnumerable<T> EnumererByNomComplet<T>(this IEnumerable<T> enumere, string nomRecherche, Func<T, string> getNom)
    {
        // A null search text matches only items whose name is null.
        return enumere.Where(z => string.Equals(getNom(z), nomRecherche, StringComparison.OrdinalIgnoreCase));
    }

    public static T GetByNomComplet<T>(this IEnumerable<T> enumere, string nomRecherche, Func<T, string> getNom) where T : class
    {
        // First throws InvalidOperationException when nothing matches; GetByNomCompletOrDefault
        // returns null instead.
        return enumere.EnumererByNomComplet(nomRecherche, getNom).First();
    }

    public static IEnumerable<T> EnumererByNomComplet<T>(this IEnumerable<T> enumere, string nomRecherche) where T : INomComplet
    {
        return enumere.EnumererByNomComplet(nomRecherche, z => z.NomComplet);
    }

    public static bool HasByNomComplet<T>(this IEnumerable<T> enumere, string nomRecherche, Func<T, string> getNom)
    {
        return enumere.EnumererByNomComplet(nomRecherche, getNom).Any();
    }

    public static T? GetByNomCompletOrDefault<T>(this IEnumerable<T> enumere, string nomRecherche, Func<T, string> getNom) where T : class
    {
        return enumere.EnumererByNomComplet(nomRecherche, getNom).FirstOrDefault();
    }

    public static T? GetByNomCompletOrDefault<T>(this IEnumerable<T> enumere, string nomRecherche) where T : class, INomComplet
    {
        return enumere.GetByNomCompletOrDefault(nomRecherche, z => z.NomComplet);
    }
}
