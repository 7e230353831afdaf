using VelmeRex.BI.Classe;

namespace VelmeRex.BI.Helper
{
    /// <summary>Registers the factories of the Center's reports (Center reports, KPI, texts and their fields).</summary>
    public static class InjecteurDependanceVelmeRex
    {
        public static void Initialiser() => ReportCenter.InitialiserFabriqueReportCenterEtDerivees();
    }
}
