/*
 * Flattens a tree of report elements depth-first and lazily: each element is yielded before all
 * descendants reached through its Liste.
 */
using MyBuilder.RUI.VueModele;

internal static class MiseAJourReportHelper
{
    internal static IEnumerable<MiseAJourReportElementVM> GetTousLesElements(IEnumerable<MiseAJourReportElementVM> elements)
    {
        foreach (var element in elements)
        {
            yield return element;
            foreach (var enfant in GetTousLesElements(element.Liste))
                yield return enfant;
        }
    }
}
