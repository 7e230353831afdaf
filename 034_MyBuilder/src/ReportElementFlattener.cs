using MyBuilder.RUI.VueModele;
using System.Collections.Generic;

/// <summary>
/// Mise a plat recursive des elements de mise a jour d'un report
/// </summary>
internal static class ReportElementFlattener
{
    /// <summary>
    /// Enumere chaque element suivi de tous ses elements fils
    /// </summary>
    internal static IEnumerable<MiseAJourReportElementVM> Aplatir(IEnumerable<MiseAJourReportElementVM> elements)
    {
        // Depth first, pre-order: each element comes before its children, e.g. A with child B with
        // child C yields A, B, C.
        foreach (var element in elements)
        {
            yield return element;

            foreach (var enfant in Aplatir(element.Liste))
                yield return enfant;
        }
    }
}
