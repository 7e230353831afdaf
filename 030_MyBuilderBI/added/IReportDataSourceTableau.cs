namespace MyBuilder.BI.BI.Interface
{
    /// <summary>
    /// Report servant de source de données à un tableau (written from its only user, ReportExecutableBase, which
    /// declares it; no caller reads a member of it).
    /// </summary>
    public interface IReportDataSourceTableau
    {
    }
}
