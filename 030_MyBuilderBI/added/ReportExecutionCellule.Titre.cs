namespace MyBuilder.BI.BI.Classe
{
    /// <summary>
    /// Le titre d'un report en cellule, tel que LibelleReportHelper le lit.
    /// </summary>
    public sealed partial class ReportExecutionCellule
    {
        /// <summary>
        /// Le report a un titre à lui (la règle de ReportExecutableBase.HasTitre) : son libellé est ce titre plutôt que celui de son type.
        /// </summary>
        public bool IsTitreReportPersonnalise() => ReportExecutableBase.HasTitre(TypeReport(), TitreReport());
    }
}
