using GalroVik.RUI.VueModele.Interface;
using MyBuilder.BI.BI.Classe;

namespace MyBuilder.RUI.VueModele
{
    /// <summary>
    /// Builds the view models of the complement's calculated report fields.
    /// </summary>
    internal static class VueModeleFactory
    {
        internal static ChampCalculedReportComplementVM CreerChampCalculedReportComplementVM(ChampCalculedReport champ, ComplementModeleVM complementModeleVM, ISelecteur selecteur)
        {
            return new ChampCalculedReportComplementVM(champ, complementModeleVM, selecteur);
        }
    }
}
