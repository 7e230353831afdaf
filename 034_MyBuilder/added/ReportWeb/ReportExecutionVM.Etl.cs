using MyBuilder.BI.BI.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.Engine.Moteur.Classe;

internal sealed partial class ReportExecutionVM
{
    /// <summary>
    /// The report's model (or a model it uses) is being loaded by an ETL on the project's server; a report on
    /// no server project has none.
    /// </summary>
    internal static bool IsETLEnCours(ReportBuilder report)
    {
        if (report.Source is not SourceReportProjetBase source || report.Modele is not Modele modele)
            return false;
        using var service = new ServiceETLEnCoursClient(source.GetConfigurationServeur());
        return service.IsETLEnCours(modele);
    }
}
