namespace MyBuilder.BI.BI.Interface
{
    /// <summary>
    /// Marque le report comme source de données d'un tableau (ReportExecutableBase declares it;
    /// no file reads a member of it).
    /// </summary>
    public interface IReportDataSourceTableau
    {
    }
}
