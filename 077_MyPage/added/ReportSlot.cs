/// <summary>The place of a KPI's report that a multi-report change comes back to: main, second or third report.</summary>
internal enum ReportSlot
{
    ReportPrincipal,
    ReportSecondaire,
    ReportTertiaire
}
