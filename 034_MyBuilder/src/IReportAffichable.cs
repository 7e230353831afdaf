/*
 * Contract to display a ReportExecutableBase, flagged new or not, with a ReportVM image source.
 */
using MyBuilder.BI.BI.Classe;
using MyBuilder.RUI.VueModele;

internal interface IReportAffichable
{
    void AfficherReport(ReportExecutableBase r, bool bNew, ReportVM rvmImageSource);
}
