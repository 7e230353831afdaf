namespace MyTranslation.FW
{
    public static partial class Traduction
    {
        /// <summary>
        /// Lus par leur nom dans les ressources de traduction (appelés par MyBuilder.BI : l'échec du chargement du projet
        /// d'un report).
        /// </summary>
        public static string rs_ChargementProjetErreur => GetRessource(nameof(rs_ChargementProjetErreur), ResourceStrings.Cult());

        /// <summary>
        /// Lu par son nom (appelé par la persistance des reports de MyBuilder.BI : l'en-tête {0} d'un commentaire qu'elle ne lit pas).
        /// </summary>
        public static string rs_Erreur0 => GetRessource(nameof(rs_Erreur0), ResourceStrings.Cult());

        /// <summary>
        /// Lu par son nom (appelé par le zoom du moteur du Builder : une sélection qui ne désigne aucune ligne).
        /// </summary>
        public static string rs_ZoomSelectionInsuffisante => GetRessource(nameof(rs_ZoomSelectionInsuffisante), ResourceStrings.Cult());

        /// <summary>
        /// Lus par leur nom (appelés par les écrans du Builder : formats de date et d'heure, remplacements et suppressions de champs,
        /// podiums, waterfall et zoom).
        /// </summary>
        public static string mw_AutreFormat => GetRessource(nameof(mw_AutreFormat), ResourceStrings.Cult());
        public static string mw_CourtDateetLongHeure => GetRessource(nameof(mw_CourtDateetLongHeure), ResourceStrings.Cult());
        public static string mw_DateComplete => GetRessource(nameof(mw_DateComplete), ResourceStrings.Cult());
        public static string mw_DateCourte => GetRessource(nameof(mw_DateCourte), ResourceStrings.Cult());
        public static string mw_DateEtHeureComplete => GetRessource(nameof(mw_DateEtHeureComplete), ResourceStrings.Cult());
        public static string mw_DateEtHeureCourte => GetRessource(nameof(mw_DateEtHeureCourte), ResourceStrings.Cult());
        public static string mw_DateMoisEtHeureEA => GetRessource(nameof(mw_DateMoisEtHeureEA), ResourceStrings.Cult());
        public static string mw_DatePersonnalisee => GetRessource(nameof(mw_DatePersonnalisee), ResourceStrings.Cult());
        public static string mw_HeureAMPM => GetRessource(nameof(mw_HeureAMPM), ResourceStrings.Cult());
        public static string mw_HeureCompleteAMPM => GetRessource(nameof(mw_HeureCompleteAMPM), ResourceStrings.Cult());
        public static string mw_HeureCourte => GetRessource(nameof(mw_HeureCourte), ResourceStrings.Cult());
        public static string mw_HeureEA => GetRessource(nameof(mw_HeureEA), ResourceStrings.Cult());
        public static string mw_LongDateetCourtHeure => GetRessource(nameof(mw_LongDateetCourtHeure), ResourceStrings.Cult());
        public static string rs_ChiffresSeuls => GetRessource(nameof(rs_ChiffresSeuls), ResourceStrings.Cult());
        public static string rs_DynamicFormulaCompatibleSource => GetRessource(nameof(rs_DynamicFormulaCompatibleSource), ResourceStrings.Cult());
        public static string rs_Evolution => GetRessource(nameof(rs_Evolution), ResourceStrings.Cult());
        public static string rs_FormatNomChamp => GetRessource(nameof(rs_FormatNomChamp), ResourceStrings.Cult());
        public static string rs_ProblemesImportationZipProjetStarter => GetRessource(nameof(rs_ProblemesImportationZipProjetStarter), ResourceStrings.Cult());
        public static string rs_ProblemesNombreConnexionsProjetEdition => GetRessource(nameof(rs_ProblemesNombreConnexionsProjetEdition), ResourceStrings.Cult());
        public static string rs_TiretLeChampX => GetRessource(nameof(rs_TiretLeChampX), ResourceStrings.Cult());
        public static string rs_VVRemplacerCelluleListingChampAgrege => GetRessource(nameof(rs_VVRemplacerCelluleListingChampAgrege), ResourceStrings.Cult());
        public static string rs_VVRemplacerCelluleTableauIndicateur => GetRessource(nameof(rs_VVRemplacerCelluleTableauIndicateur), ResourceStrings.Cult());
        public static string rs_VVRemplacerCelluleWaterfallIndicateur => GetRessource(nameof(rs_VVRemplacerCelluleWaterfallIndicateur), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampDeroulanteInvite => GetRessource(nameof(rs_VVRemplacerChampDeroulanteInvite), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampInviteDeroulante => GetRessource(nameof(rs_VVRemplacerChampInviteDeroulante), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampListingCarte => GetRessource(nameof(rs_VVRemplacerChampListingCarte), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampListingCellule => GetRessource(nameof(rs_VVRemplacerChampListingCellule), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampListingGraphique => GetRessource(nameof(rs_VVRemplacerChampListingGraphique), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampListingTableau => GetRessource(nameof(rs_VVRemplacerChampListingTableau), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampListingWaterfall => GetRessource(nameof(rs_VVRemplacerChampListingWaterfall), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampMasculinXMasculinY => GetRessource(nameof(rs_VVRemplacerChampMasculinXMasculinY), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampTableauCarte => GetRessource(nameof(rs_VVRemplacerChampTableauCarte), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampTableauCellule => GetRessource(nameof(rs_VVRemplacerChampTableauCellule), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampTableauGraphique => GetRessource(nameof(rs_VVRemplacerChampTableauGraphique), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampTableauListing => GetRessource(nameof(rs_VVRemplacerChampTableauListing), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampTableauWaterfall => GetRessource(nameof(rs_VVRemplacerChampTableauWaterfall), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampWaterfallCarte => GetRessource(nameof(rs_VVRemplacerChampWaterfallCarte), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampWaterfallCellule => GetRessource(nameof(rs_VVRemplacerChampWaterfallCellule), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampWaterfallGraphique => GetRessource(nameof(rs_VVRemplacerChampWaterfallGraphique), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampWaterfallListing => GetRessource(nameof(rs_VVRemplacerChampWaterfallListing), ResourceStrings.Cult());
        public static string rs_VVRemplacerChampWaterfallTableau => GetRessource(nameof(rs_VVRemplacerChampWaterfallTableau), ResourceStrings.Cult());
        public static string rs_VVSupprimerChampConsolidation => GetRessource(nameof(rs_VVSupprimerChampConsolidation), ResourceStrings.Cult());
        public static string rs_VVSupprimerLiaison => GetRessource(nameof(rs_VVSupprimerLiaison), ResourceStrings.Cult());
        public static string rs_VVSupprimerReport => GetRessource(nameof(rs_VVSupprimerReport), ResourceStrings.Cult());
        public static string rs_WarningRuptureGraphique => GetRessource(nameof(rs_WarningRuptureGraphique), ResourceStrings.Cult());
        public static string rs_WaterfallDoitContenirChampColonneActifVisible => GetRessource(nameof(rs_WaterfallDoitContenirChampColonneActifVisible), ResourceStrings.Cult());
        public static string rs_WaterfallDoitContenirIndicateurActifVisible => GetRessource(nameof(rs_WaterfallDoitContenirIndicateurActifVisible), ResourceStrings.Cult());
        public static string rs_WaterfallDoitContenirUnChampLigneActifVisible => GetRessource(nameof(rs_WaterfallDoitContenirUnChampLigneActifVisible), ResourceStrings.Cult());
        public static string rs_Zoom => GetRessource(nameof(rs_Zoom), ResourceStrings.Cult());
        public static string rs_ZoomWaterfallIndisponible => GetRessource(nameof(rs_ZoomWaterfallIndisponible), ResourceStrings.Cult());

        /// <summary>
        /// Le libellé « défaut » sous son autre graphie.
        /// </summary>
        public static string rs_defaut => rs_Defaut;
    }
}
