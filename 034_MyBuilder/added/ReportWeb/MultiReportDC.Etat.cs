using System.Linq;
using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Interface;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class MultiReportDC
    {
        /// <summary>
        /// The final report's type changed: the name shown for it, which falls back on its type, is read again.
        /// </summary>
        internal void RefreshTitreReportAFormuler() => OnPropertyChanged(nameof(NomOuTypeReportFinal));

        /// <summary>
        /// A sub-report added by crossing or consolidating becomes the report shown.
        /// </summary>
        internal void ActiverSousReport(ReportVM sousReport) => ApplySelectedReport(sousReport);
    }

    /// <summary>
    /// The sub-reports of a multi-report share their source objects.
    /// </summary>
    internal static class ReportRegistry
    {
        /// <summary>
        /// A copied sub-report takes back the source of the same name that the multi-report's sub-reports use.
        /// </summary>
        internal static void AjouterSourceClientSelonNom(IModeleSource modele, ReportExecutableBase report)
        {
            var source = (modele as ModeleMultiReport)?.GetReport()?.SousReportList.Select(s => s.Source)
                .FirstOrDefault(s => s != null && s != report.Source && s.Nom == report.Source?.Nom);
            if (source != null)
                report.AffecterSource(source);
        }
    }
}
