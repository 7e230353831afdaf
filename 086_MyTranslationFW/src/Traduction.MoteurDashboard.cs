namespace MyTranslation.FW
{
    /// <summary>
    /// Textes appelés par le moteur des tableaux de bord (037 MoteurDashboard) et absents des parties de Traduction, lus comme les autres par leur clé
    /// </summary>
    public static partial class Traduction
    {
        public static string rs_ConditionMaitreXNonTrouveedDashboardY => GetRessource("rs_ConditionMaitreXNonTrouveedDashboardY", ResourceStrings.Cult());

        public static string rs_DocumentWord => GetRessource("rs_DocumentWord", ResourceStrings.Cult());

        public static string rs_FiltresUtilisateursGR => GetRessource("rs_FiltresUtilisateursGR", ResourceStrings.Cult());

        public static string rs_FormatDExportInconnu => GetRessource("rs_FormatDExportInconnu", ResourceStrings.Cult());

        public static string rs_GroupeFiltreWhere => GetRessource("rs_GroupeFiltreWhere", ResourceStrings.Cult());

        public static string rs_KPIXNonTrouvedanssDashboards => GetRessource("rs_KPIXNonTrouvedanssDashboards", ResourceStrings.Cult());

        public static string rs_LeCenterEstTropComplexePourIstanceLesCommentairesBuilder => GetRessource("rs_LeCenterEstTropComplexePourIstanceLesCommentairesBuilder", ResourceStrings.Cult());

        public static string rs_LeConditionReportXnEstPasUnReportTableauCroiseOuUneConditionReportListing => GetRessource("rs_LeConditionReportXnEstPasUnReportTableauCroiseOuUneConditionReportListing", ResourceStrings.Cult());

        public static string rs_LeReportXnEstPasUnKPI => GetRessource("rs_LeReportXnEstPasUnKPI", ResourceStrings.Cult());

        public static string rs_LeReportXnEstPasUnReportCarte => GetRessource("rs_LeReportXnEstPasUnReportCarte", ResourceStrings.Cult());

        public static string rs_LeReportXnEstPasUnReportListing => GetRessource("rs_LeReportXnEstPasUnReportListing", ResourceStrings.Cult());

        public static string rs_LeReportXnEstPasUnReportTableauCroise => GetRessource("rs_LeReportXnEstPasUnReportTableauCroise", ResourceStrings.Cult());

        public static string rs_LeReportXnEstPasUnReportTexte => GetRessource("rs_LeReportXnEstPasUnReportTexte", ResourceStrings.Cult());

        public static string rs_M => GetRessource("rs_M", ResourceStrings.Cult());

        public static string rs_R => GetRessource("rs_R", ResourceStrings.Cult());

        public static string rs_RendreDassboard => GetRessource("rs_RendreDassboard", ResourceStrings.Cult());

        public static string rs_ReportCartoX => GetRessource("rs_ReportCartoX", ResourceStrings.Cult());

        public static string rs_ReportCenterXNonTrouvedanssDashboards => GetRessource("rs_ReportCenterXNonTrouvedanssDashboards", ResourceStrings.Cult());

        public static string rs_ReportListingXNonTrouvedanssDashboards => GetRessource("rs_ReportListingXNonTrouvedanssDashboards", ResourceStrings.Cult());

        public static string rs_ReportTableauCroiseXNonTrouvedanssDashboards => GetRessource("rs_ReportTableauCroiseXNonTrouvedanssDashboards", ResourceStrings.Cult());

        public static string rs_ReportTexteXNonTrouvedanssDashboards => GetRessource("rs_ReportTexteXNonTrouvedanssDashboards", ResourceStrings.Cult());

        public static string rs_Retourner => GetRessource("rs_Retourner", ResourceStrings.Cult());

        public static string rs_Retourner1 => GetRessource("rs_Retourner1", ResourceStrings.Cult());

        public static string rs_Retourner2 => GetRessource("rs_Retourner2", ResourceStrings.Cult());

        public static string rs_Retourner3 => GetRessource("rs_Retourner3", ResourceStrings.Cult());

        public static string rs_Retourner4 => GetRessource("rs_Retourner4", ResourceStrings.Cult());

        public static string rs_Retourner5 => GetRessource("rs_Retourner5", ResourceStrings.Cult());

        public static string rs_StrBufAccount => GetRessource("rs_StrBufAccount", ResourceStrings.Cult());

        public static string rs_StrBufDashboard => GetRessource("rs_StrBufDashboard", ResourceStrings.Cult());

        public static string rs_VeuillezRecommencerAvecUnNomConditionMaitreCorrect => GetRessource("rs_VeuillezRecommencerAvecUnNomConditionMaitreCorrect", ResourceStrings.Cult());

        public static string rs_VeuillezRecommencerAvecUnNomDeKPICorrect1 => GetRessource("rs_VeuillezRecommencerAvecUnNomDeKPICorrect1", ResourceStrings.Cult());

        public static string rs_VeuillezRecommencerAvecUnNomDeReportCarteCorrect => GetRessource("rs_VeuillezRecommencerAvecUnNomDeReportCarteCorrect", ResourceStrings.Cult());

        public static string rs_VeuillezRecommencerAvecUnNomDeReportCenterCorrect => GetRessource("rs_VeuillezRecommencerAvecUnNomDeReportCenterCorrect", ResourceStrings.Cult());

        public static string rs_VeuillezRecommencerAvecUnNomDeReportListingCorrect => GetRessource("rs_VeuillezRecommencerAvecUnNomDeReportListingCorrect", ResourceStrings.Cult());

        public static string rs_VeuillezRecommencerAvecUnNomDeReportTableauCroiseCorrect => GetRessource("rs_VeuillezRecommencerAvecUnNomDeReportTableauCroiseCorrect", ResourceStrings.Cult());

        public static string rs_VeuillezRecommencerAvecUnNomDeReportTexteCorrect => GetRessource("rs_VeuillezRecommencerAvecUnNomDeReportTexteCorrect", ResourceStrings.Cult());

        public static string rs__de => GetRessource("rs__de", ResourceStrings.Cult());

        public static string rs__fichier => GetRessource("rs__fichier", ResourceStrings.Cult());
    }
}
