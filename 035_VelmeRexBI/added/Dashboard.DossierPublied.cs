using MyKernel.BI.BI.Interface;

namespace VelmeRex.BI.Classe
{
    /// <summary>A dashboard is the folder of the reports that it publishes (a KPI's clone is put in it).</summary>
    public sealed partial class Dashboard : IDossierPublied
    {
    }
}
