namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// The report that a multi-report source belongs to, and the identity of the underlying source, which tells whether two reports read the same source.
    /// </summary>
    public abstract partial class SourceReportBase
    {
        protected SourceReportBase()
        {
        }

        protected SourceReportBase(ReportExecutableBase report)
        {
            Report = report;
        }

        public ReportExecutableBase Report { get; }

        public string IdentifiantUnique => GetSource()?.Nom ?? Nom;
    }
}
