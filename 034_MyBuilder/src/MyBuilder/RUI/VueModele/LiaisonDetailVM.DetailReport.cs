using MyBuilder.BI.BI.Classe;

namespace MyBuilder.RUI.VueModele
{
    public sealed partial class LiaisonDetailVM
    {
        /// <summary>The detail's own report, as the link holds it.</summary>
        public ReportExecutableBase ReportNotAdmin => ObjetBinded.Report;

        /// <summary>The name of the detail's report; a detail bound to no sub-report stands on the report being edited.</summary>
        public string NomReportOuIndeterminer => ObjetBinded.Report?.Nom ?? LiaisonDetail.CONSTANTE_REPORT_ACTUEL;

        /// <summary>A detail takes part in the link when it holds a field.</summary>
        public bool IsActif => Champ?.Valeur != null;
    }
}
