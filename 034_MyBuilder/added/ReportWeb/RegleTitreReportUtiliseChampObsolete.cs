using MyBuilder.BI.BI.Classe;
using MyKernel.RUI.VueModele.Regle;

namespace MyBuilder.RUI.VueModele.Regles
{
    /// <summary>
    /// Warns that the report's title formula reads one or more obsolete fields.
    /// </summary>
    public sealed class RegleTitreReportUtiliseChampObsolete : RegleUtiliseChampObsoleteDansFormuleBase
    {
        internal RegleTitreReportUtiliseChampObsolete(ReportExecutableBase report) : base(report.ProprieteGenerale.TitreReport, report)
        {
            Verifier();
        }
    }
}
