namespace MyBuilder.BI.BI.Classe
{
    public sealed partial class LiaisonDetail
    {
        /// <summary>The report name of a detail that stands on the report being edited, not yet bound to a sub-report.</summary>
        public const string CONSTANTE_REPORT_ACTUEL = "ReportActuel";

        /// <summary>The identifier of the field that links a parent report to its child report.</summary>
        public const string CONSTANTE_ID_LIAISON_PARENT_FILS = "LiaisonParentFils";
    }
}
