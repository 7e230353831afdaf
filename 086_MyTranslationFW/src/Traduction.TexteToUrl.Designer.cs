namespace MyTranslation.FW {
    public static partial class Traduction {
        
        public static string rs_Texte {
            get {
                return GetRessource("rs_Texte", "");
            }
        }
        
        public static string rs_TexteAlternatif {
            get {
                return GetRessource("rs_TexteAlternatif", "");
            }
        }
        
        public static string rs_TexteContient {
            get {
                return GetRessource("rs_TexteContient", "");
            }
        }
        
        public static string rs_TexteFormuleExcel {
            get {
                return GetRessource("rs_TexteFormuleExcel", "");
            }
        }
        
        public static string rs_TexteFormuleSql {
            get {
                return GetRessource("rs_TexteFormuleSql", "");
            }
        }
        
        public static string rs_TexteIndexationChampsJointures {
            get {
                return GetRessource("rs_TexteIndexationChampsJointures", "");
            }
        }
        
        public static string rs_TexteInutileChamp {
            get {
                return GetRessource("rs_TexteInutileChamp", "");
            }
        }
        
        public static string rs_TexteInutileFonction {
            get {
                return GetRessource("rs_TexteInutileFonction", "");
            }
        }
        
        public static string rs_TexteOriginal {
            get {
                return GetRessource("rs_TexteOriginal", "");
            }
        }
        
        public static string rs_TexteRouge {
            get {
                return GetRessource("rs_TexteRouge", "");
            }
        }
        
        public static string rs_TexteZone {
            get {
                return GetRessource("rs_TexteZone", "");
            }
        }
        
        public static string rs_Thailande {
            get {
                return GetRessource("rs_Thailande", "");
            }
        }
        
        public static string rs_Theme {
            get {
                return GetRessource("rs_Theme", "");
            }
        }
        
        public static string rs_ThermometreHorizontal {
            get {
                return GetRessource("rs_ThermometreHorizontal", "");
            }
        }
        
        public static string rs_ThermometreVertical {
            get {
                return GetRessource("rs_ThermometreVertical", "");
            }
        }
        
        public static string rs_TiretCopie {
            get {
                return GetRessource("rs_TiretCopie", "");
            }
        }
        
        public static string rs_TiretLesSousTotauxDuChamp0 {
            get {
                return GetRessource("rs_TiretLesSousTotauxDuChamp0", "");
            }
        }
        
        public static string rs_TiretLesTotauxDesColonnes {
            get {
                return GetRessource("rs_TiretLesTotauxDesColonnes", "");
            }
        }
        
        public static string rs_TiretLesTotauxDesLignes {
            get {
                return GetRessource("rs_TiretLesTotauxDesLignes", "");
            }
        }
        
        public static string rs_Titre {
            get {
                return GetRessource("rs_Titre", "");
            }
        }
        
        public static string rs_TitreActions {
            get {
                return GetRessource("rs_TitreActions", "");
            }
        }
        
        public static string rs_TitreAdministration {
            get {
                return GetRessource("rs_TitreAdministration", "");
            }
        }
        
        public static string rs_TitreAuDessus {
            get {
                return GetRessource("rs_TitreAuDessus", "");
            }
        }
        
        public static string rs_TitreConfigAccesNommes {
            get {
                return GetRessource("rs_TitreConfigAccesNommes", "");
            }
        }
        
        public static string rs_TitreDesactivation {
            get {
                return GetRessource("rs_TitreDesactivation", "");
            }
        }
        
        public static string rs_TitreGraphique {
            get {
                return GetRessource("rs_TitreGraphique", "");
            }
        }
        
        public static string rs_TitreGraphiqueSuperposeCentre {
            get {
                return GetRessource("rs_TitreGraphiqueSuperposeCentre", "");
            }
        }
        
        public static string rs_TitreJauge {
            get {
                return GetRessource("rs_TitreJauge", "");
            }
        }
        
        public static string rs_TitreMaitreDetail {
            get {
                return GetRessource("rs_TitreMaitreDetail", "");
            }
        }
        
        public static string rs_TitreMajReport {
            get {
                return GetRessource("rs_TitreMajReport", "");
            }
        }
        
        public static string rs_TitreMotDePasse {
            get {
                return GetRessource("rs_TitreMotDePasse", "");
            }
        }
        
        public static string rs_TitreParametrage {
            get {
                return GetRessource("rs_TitreParametrage", "");
            }
        }
        
        public static string rs_TitreProlongation {
            get {
                return GetRessource("rs_TitreProlongation", "");
            }
        }
        
        public static string rs_TitreRapport {
            get {
                return GetRessource("rs_TitreRapport", "");
            }
        }
        
        public static string rs_TitreReport {
            get {
                return GetRessource("rs_TitreReport", "");
            }
        }
        
        public static string rs_TitreSerialisation {
            get {
                return GetRessource("rs_TitreSerialisation", "");
            }
        }
        
        public static string rs_TitreToasterWarning {
            get {
                return GetRessource("rs_TitreToasterWarning", "");
            }
        }
        
        public static string rs_Togo {
            get {
                return GetRessource("rs_Togo", "");
            }
        }
        
        public static string rs_TokenConnexion01CorrectementActualise {
            get {
                return GetRessource("rs_TokenConnexion01CorrectementActualise", "");
            }
        }
        
        public static string rs_TokenConnexion01NePeutPasEncoreEtreActualise {
            get {
                return GetRessource("rs_TokenConnexion01NePeutPasEncoreEtreActualise", "");
            }
        }
        
        public static string rs_TokenDrive0RetourneIdentique {
            get {
                return GetRessource("rs_TokenDrive0RetourneIdentique", "");
            }
        }
        
        public static string rs_TokenDriveMisAJourSucces {
            get {
                return GetRessource("rs_TokenDriveMisAJourSucces", "");
            }
        }
        
        public static string rs_TokensBesoinEtreRegeneres {
            get {
                return GetRessource("rs_TokensBesoinEtreRegeneres", "");
            }
        }
        
        public static string rs_TolererlignesErreurETL {
            get {
                return GetRessource("rs_TolererlignesErreurETL", "");
            }
        }
        
        public static string rs_TooltipConditionNonAJour {
            get {
                return GetRessource("rs_TooltipConditionNonAJour", "");
            }
        }
        
        public static string rs_TooltipFreemiumDemandeCode {
            get {
                return GetRessource("rs_TooltipFreemiumDemandeCode", "");
            }
        }
        
        public static string rs_ToolTipLicenceUserGroupeAD {
            get {
                return GetRessource("rs_ToolTipLicenceUserGroupeAD", "");
            }
        }
        
        public static string rs_tooltipNumUpDown {
            get {
                return GetRessource("rs_tooltipNumUpDown", "");
            }
        }
        
        public static string rs_TooltipProjetsPasAffectedACompte {
            get {
                return GetRessource("rs_TooltipProjetsPasAffectedACompte", "");
            }
        }
        
        public static string rs_ToolTipTagNameRequired {
            get {
                return GetRessource("rs_ToolTipTagNameRequired", "");
            }
        }
        
        public static string rs_Total {
            get {
                return GetRessource("rs_Total", "");
            }
        }
        
        public static string rs_TotalColonne {
            get {
                return GetRessource("rs_TotalColonne", "");
            }
        }
        
        public static string rs_TotalCroise {
            get {
                return GetRessource("rs_TotalCroise", "");
            }
        }
        
        public static string rs_TotalEnBasDuListing {
            get {
                return GetRessource("rs_TotalEnBasDuListing", "");
            }
        }
        
        public static string rs_TotalEnColonne {
            get {
                return GetRessource("rs_TotalEnColonne", "");
            }
        }
        
        public static string rs_TotalEnColonneADroiteDuTableau {
            get {
                return GetRessource("rs_TotalEnColonneADroiteDuTableau", "");
            }
        }
        
        public static string rs_TotalEnColonneAGaucheDuTableau {
            get {
                return GetRessource("rs_TotalEnColonneAGaucheDuTableau", "");
            }
        }
        
        public static string rs_TotalEnHautDuListing {
            get {
                return GetRessource("rs_TotalEnHautDuListing", "");
            }
        }
        
        public static string rs_TotalEnLigne {
            get {
                return GetRessource("rs_TotalEnLigne", "");
            }
        }
        
        public static string rs_TotalEnLigneEnTeteDeTableau {
            get {
                return GetRessource("rs_TotalEnLigneEnTeteDeTableau", "");
            }
        }
        
        public static string rs_TotalEnLignePiedDeTableau {
            get {
                return GetRessource("rs_TotalEnLignePiedDeTableau", "");
            }
        }
        
        public static string rs_TotalGroupesImported {
            get {
                return GetRessource("rs_TotalGroupesImported", "");
            }
        }
        
        public static string rs_TotalLigne {
            get {
                return GetRessource("rs_TotalLigne", "");
            }
        }
        
        public static string rs_TotalListing {
            get {
                return GetRessource("rs_TotalListing", "");
            }
        }
        
        public static string rs_TotalRegroupementEnTCD {
            get {
                return GetRessource("rs_TotalRegroupementEnTCD", "");
            }
        }
        
        public static string rs_TotalSourceEnTCD {
            get {
                return GetRessource("rs_TotalSourceEnTCD", "");
            }
        }
        
        public static string rs_Totaux {
            get {
                return GetRessource("rs_Totaux", "");
            }
        }
        
        public static string rs_TotauxAgregEnTCD {
            get {
                return GetRessource("rs_TotauxAgregEnTCD", "");
            }
        }
        
        public static string rs_TotauxColonnesNonSupprimes {
            get {
                return GetRessource("rs_TotauxColonnesNonSupprimes", "");
            }
        }
        
        public static string rs_TotauxEnColonne {
            get {
                return GetRessource("rs_TotauxEnColonne", "");
            }
        }
        
        public static string rs_TotauxEnLigne {
            get {
                return GetRessource("rs_TotauxEnLigne", "");
            }
        }
        
        public static string rs_TotauxLigneNonSupprimes {
            get {
                return GetRessource("rs_TotauxLigneNonSupprimes", "");
            }
        }
        
        public static string rs_TotauxListingNonSupprimes {
            get {
                return GetRessource("rs_TotauxListingNonSupprimes", "");
            }
        }
        
        public static string rs_Toujours {
            get {
                return GetRessource("rs_Toujours", "");
            }
        }
        
        public static string rs_ToujoursAppliquerPreference {
            get {
                return GetRessource("rs_ToujoursAppliquerPreference", "");
            }
        }
        
        public static string rs_ToujoursRepondreNon {
            get {
                return GetRessource("rs_ToujoursRepondreNon", "");
            }
        }
        
        public static string rs_ToujoursRepondreOui {
            get {
                return GetRessource("rs_ToujoursRepondreOui", "");
            }
        }
        
        public static string rs_Tous {
            get {
                return GetRessource("rs_Tous", "");
            }
        }
        
        public static string rs_TousLes {
            get {
                return GetRessource("rs_TousLes", "");
            }
        }
        
        public static string rs_TousLesChamps {
            get {
                return GetRessource("rs_TousLesChamps", "");
            }
        }
        
        public static string rs_TousLesChampsDuReportUtilisesNeSontPasActifs {
            get {
                return GetRessource("rs_TousLesChampsDuReportUtilisesNeSontPasActifs", "");
            }
        }
        
        public static string rs_TousLesChampsFormuleOntPasEteRetourves {
            get {
                return GetRessource("rs_TousLesChampsFormuleOntPasEteRetourves", "");
            }
        }
        
        public static string rs_TousLesJours {
            get {
                return GetRessource("rs_TousLesJours", "");
            }
        }
        
        public static string rs_TousLesMois {
            get {
                return GetRessource("rs_TousLesMois", "");
            }
        }
        
        public static string rs_TousLesUtilisateurs {
            get {
                return GetRessource("rs_TousLesUtilisateurs", "");
            }
        }
        
        public static string rs_TousLesXJours {
            get {
                return GetRessource("rs_TousLesXJours", "");
            }
        }
        
        public static string rs_TousLesXMois {
            get {
                return GetRessource("rs_TousLesXMois", "");
            }
        }
        
        public static string rs_TousRapportsSontDetails {
            get {
                return GetRessource("rs_TousRapportsSontDetails", "");
            }
        }
        
        public static string rs_Tout {
            get {
                return GetRessource("rs_Tout", "");
            }
        }
        
        public static string rs_ToutCocher {
            get {
                return GetRessource("rs_ToutCocher", "");
            }
        }
        
        public static string rs_ToutDecocher {
            get {
                return GetRessource("rs_ToutDecocher", "");
            }
        }
        
        public static string rs_TouteLesValeursDeXNeSontPasDansY {
            get {
                return GetRessource("rs_TouteLesValeursDeXNeSontPasDansY", "");
            }
        }
        
        public static string rs_Toutes {
            get {
                return GetRessource("rs_Toutes", "");
            }
        }
        
        public static string rs_ToutesDonneesLocalisationPasResolues {
            get {
                return GetRessource("rs_ToutesDonneesLocalisationPasResolues", "");
            }
        }
        
        public static string rs_ToutesLesBordures {
            get {
                return GetRessource("rs_ToutesLesBordures", "");
            }
        }
        
        public static string rs_ToutesLesLicences {
            get {
                return GetRessource("rs_ToutesLesLicences", "");
            }
        }
        
        public static string rs_ToutesLesSemaines {
            get {
                return GetRessource("rs_ToutesLesSemaines", "");
            }
        }
        
        public static string rs_ToutesLesSessionsLicenceOcc {
            get {
                return GetRessource("rs_ToutesLesSessionsLicenceOcc", "");
            }
        }
        
        public static string rs_ToutesLesTablesSontPresentesDansVosConnexions {
            get {
                return GetRessource("rs_ToutesLesTablesSontPresentesDansVosConnexions", "");
            }
        }
        
        public static string rs_ToutesLesValeursDeXNeSontPasUniques {
            get {
                return GetRessource("rs_ToutesLesValeursDeXNeSontPasUniques", "");
            }
        }
        
        public static string rs_ToutesLesValeursDeXSontDansY {
            get {
                return GetRessource("rs_ToutesLesValeursDeXSontDansY", "");
            }
        }
        
        public static string rs_ToutesLesValeursDeXSontUniques {
            get {
                return GetRessource("rs_ToutesLesValeursDeXSontUniques", "");
            }
        }
        
        public static string rs_ToutesLesXSemaines {
            get {
                return GetRessource("rs_ToutesLesXSemaines", "");
            }
        }
        
        public static string rs_ToutFermer {
            get {
                return GetRessource("rs_ToutFermer", "");
            }
        }
        
        public static string rs_ToutLesXAns {
            get {
                return GetRessource("rs_ToutLesXAns", "");
            }
        }
        
        public static string rs_ToutOuvrir {
            get {
                return GetRessource("rs_ToutOuvrir", "");
            }
        }
        
        public static string rs_ToutSupprimer {
            get {
                return GetRessource("rs_ToutSupprimer", "");
            }
        }
        
        public static string rs_Traduction {
            get {
                return GetRessource("rs_Traduction", "");
            }
        }
        
        public static string rs_TraductionLibelle {
            get {
                return GetRessource("rs_TraductionLibelle", "");
            }
        }
        
        public static string rs_TraduireDescription {
            get {
                return GetRessource("rs_TraduireDescription", "");
            }
        }
        
        public static string rs_TraduireDossier {
            get {
                return GetRessource("rs_TraduireDossier", "");
            }
        }
        
        public static string rs_TraduireLibelle {
            get {
                return GetRessource("rs_TraduireLibelle", "");
            }
        }
        
        public static string rs_Traitement {
            get {
                return GetRessource("rs_Traitement", "");
            }
        }
        
        public static string rs_TraitementAnnuled {
            get {
                return GetRessource("rs_TraitementAnnuled", "");
            }
        }
        
        public static string rs_TraitementDeporteXY {
            get {
                return GetRessource("rs_TraitementDeporteXY", "");
            }
        }
        
        public static string rs_TraitementLocal {
            get {
                return GetRessource("rs_TraitementLocal", "");
            }
        }
        
        public static string rs_Transformation {
            get {
                return GetRessource("rs_Transformation", "");
            }
        }
        
        public static string rs_Transformations {
            get {
                return GetRessource("rs_Transformations", "");
            }
        }
        
        public static string rs_Transparent {
            get {
                return GetRessource("rs_Transparent", "");
            }
        }
        
        public static string rs_TransportsEtEntreposage {
            get {
                return GetRessource("rs_TransportsEtEntreposage", "");
            }
        }
        
        public static string rs_TravauxEnCours {
            get {
                return GetRessource("rs_TravauxEnCours", "");
            }
        }
        
        public static string rs_TravauxEnCoursQuestionAttendreFinExecution {
            get {
                return GetRessource("rs_TravauxEnCoursQuestionAttendreFinExecution", "");
            }
        }
        
        public static string rs_TravauxEnCoursSurServeur {
            get {
                return GetRessource("rs_TravauxEnCoursSurServeur", "");
            }
        }
        
        public static string rs_Tri {
            get {
                return GetRessource("rs_Tri", "");
            }
        }
        
        public static string rs_TriCroissant {
            get {
                return GetRessource("rs_TriCroissant", "");
            }
        }
        
        public static string rs_TriDecroissant {
            get {
                return GetRessource("rs_TriDecroissant", "");
            }
        }
        
        public static string rs_TrierLesChamps {
            get {
                return GetRessource("rs_TrierLesChamps", "");
            }
        }
        
        public static string rs_TriFixerDesValeursEnColonne {
            get {
                return GetRessource("rs_TriFixerDesValeursEnColonne", "");
            }
        }
        
        public static string rs_TriFixerDesValeursEnLigne {
            get {
                return GetRessource("rs_TriFixerDesValeursEnLigne", "");
            }
        }
        
        public static string rs_Trimestrielle {
            get {
                return GetRessource("rs_Trimestrielle", "");
            }
        }
        
        public static string rs_TriPersonnalise {
            get {
                return GetRessource("rs_TriPersonnalise", "");
            }
        }
        
        public static string rs_TriPourLaRequete {
            get {
                return GetRessource("rs_TriPourLaRequete", "");
            }
        }
        
        public static string rs_TriPourLeReport {
            get {
                return GetRessource("rs_TriPourLeReport", "");
            }
        }
        
        public static string rs_TriSurChamp {
            get {
                return GetRessource("rs_TriSurChamp", "");
            }
        }
        
        public static string rs_TriSurIndicateur {
            get {
                return GetRessource("rs_TriSurIndicateur", "");
            }
        }
        
        public static string rs_TriSurLaDimensionX {
            get {
                return GetRessource("rs_TriSurLaDimensionX", "");
            }
        }
        
        public static string rs_TriSurLeChamp0 {
            get {
                return GetRessource("rs_TriSurLeChamp0", "");
            }
        }
        
        public static string rs_TriSurZone {
            get {
                return GetRessource("rs_TriSurZone", "");
            }
        }
        
        public static string rs_TriZoneLaZoneXExistePasDansClasseur {
            get {
                return GetRessource("rs_TriZoneLaZoneXExistePasDansClasseur", "");
            }
        }
        
        public static string rs_Troisieme {
            get {
                return GetRessource("rs_Troisieme", "");
            }
        }
        
        public static string rs_TroisiemeEnChiffre {
            get {
                return GetRessource("rs_TroisiemeEnChiffre", "");
            }
        }
        
        public static string rs_Tronquer {
            get {
                return GetRessource("rs_Tronquer", "");
            }
        }
        
        public static string rs_TropDeValeurs {
            get {
                return GetRessource("rs_TropDeValeurs", "");
            }
        }
        
        public static string rs_TropValeurOuvrirSelection {
            get {
                return GetRessource("rs_TropValeurOuvrirSelection", "");
            }
        }
        
        public static string rs_TropValeursRemonteesSelectionX {
            get {
                return GetRessource("rs_TropValeursRemonteesSelectionX", "");
            }
        }
        
        public static string rs_TrouvezUnAutreModele {
            get {
                return GetRessource("rs_TrouvezUnAutreModele", "");
            }
        }
        
        public static string rs_Tunisie {
            get {
                return GetRessource("rs_Tunisie", "");
            }
        }
        
        public static string rs_Turquie {
            get {
                return GetRessource("rs_Turquie", "");
            }
        }
        
        public static string rs_Type {
            get {
                return GetRessource("rs_Type", "");
            }
        }
        
        public static string rs_TypeAlerte {
            get {
                return GetRessource("rs_TypeAlerte", "");
            }
        }
        
        public static string rs_TypeAuthentification {
            get {
                return GetRessource("rs_TypeAuthentification", "");
            }
        }
        
        public static string rs_TypeBddNonGereEnLigneDeCmd {
            get {
                return GetRessource("rs_TypeBddNonGereEnLigneDeCmd", "");
            }
        }
        
        public static string rs_TypeColonnesSAPHanaIndisponibles {
            get {
                return GetRessource("rs_TypeColonnesSAPHanaIndisponibles", "");
            }
        }
        
        public static string rs_TypeConnexionClientServeur {
            get {
                return GetRessource("rs_TypeConnexionClientServeur", "");
            }
        }
        
        public static string rs_TypeDecimalesSymbole {
            get {
                return GetRessource("rs_TypeDecimalesSymbole", "");
            }
        }
        
        public static string rs_TypeDeConnexion {
            get {
                return GetRessource("rs_TypeDeConnexion", "");
            }
        }
        
        public static string rs_TypeDeGraphique {
            get {
                return GetRessource("rs_TypeDeGraphique", "");
            }
        }
        
        public static string rs_TypeDeJauge {
            get {
                return GetRessource("rs_TypeDeJauge", "");
            }
        }
        
        public static string rs_TypeDeJointure {
            get {
                return GetRessource("rs_TypeDeJointure", "");
            }
        }
        
        public static string rs_TypeDeSelection {
            get {
                return GetRessource("rs_TypeDeSelection", "");
            }
        }
        
        public static string rs_TypeDeTri {
            get {
                return GetRessource("rs_TypeDeTri", "");
            }
        }
        
        public static string rs_TypeElement {
            get {
                return GetRessource("rs_TypeElement", "");
            }
        }
        
        public static string rs_TypeGraphiqueAutoriseValeurCibleCompriseEntre0Et1 {
            get {
                return GetRessource("rs_TypeGraphiqueAutoriseValeurCibleCompriseEntre0Et1", "");
            }
        }
        
        public static string rs_TypeJointure {
            get {
                return GetRessource("rs_TypeJointure", "");
            }
        }
        
        public static string rs_TypeLDAPNonSupporte {
            get {
                return GetRessource("rs_TypeLDAPNonSupporte", "");
            }
        }
        
        public static string rs_TypePagination {
            get {
                return GetRessource("rs_TypePagination", "");
            }
        }
        
        public static string rs_TypePaginationAucun {
            get {
                return GetRessource("rs_TypePaginationAucun", "");
            }
        }
        
        public static string rs_TypePaginationNbElements {
            get {
                return GetRessource("rs_TypePaginationNbElements", "");
            }
        }
        
        public static string rs_TypePaginationPage {
            get {
                return GetRessource("rs_TypePaginationPage", "");
            }
        }
        
        public static string rs_TypePaginationUrlSuivante {
            get {
                return GetRessource("rs_TypePaginationUrlSuivante", "");
            }
        }
        
        public static string rs_TypePersonnalised {
            get {
                return GetRessource("rs_TypePersonnalised", "");
            }
        }
        
        public static string rs_TypePostgresPasPrisEnChargeParBE {
            get {
                return GetRessource("rs_TypePostgresPasPrisEnChargeParBE", "");
            }
        }
        
        public static string rs_TypeSeuils {
            get {
                return GetRessource("rs_TypeSeuils", "");
            }
        }
        
        public static string rs_TypeUtilisateur {
            get {
                return GetRessource("rs_TypeUtilisateur", "");
            }
        }
        
        public static string rs_UnChampDoitAvoirSousTotalPourModePlan {
            get {
                return GetRessource("rs_UnChampDoitAvoirSousTotalPourModePlan", "");
            }
        }
        
        public static string rs_UnChampDoitEtreActifPourAjouterSousTotal {
            get {
                return GetRessource("rs_UnChampDoitEtreActifPourAjouterSousTotal", "");
            }
        }
        
        public static string rs_UnChampDoitEtreActifPourModePlan {
            get {
                return GetRessource("rs_UnChampDoitEtreActifPourModePlan", "");
            }
        }
        
        public static string rs_UnChampDoitEtreTriePourAjouterSousTotal {
            get {
                return GetRessource("rs_UnChampDoitEtreTriePourAjouterSousTotal", "");
            }
        }
        
        public static string rs_UnChampDoitEtreVisiblePourModePlan {
            get {
                return GetRessource("rs_UnChampDoitEtreVisiblePourModePlan", "");
            }
        }
        
        public static string rs_UnChampNeDoitPasEtreLeDernierPourSousTotal {
            get {
                return GetRessource("rs_UnChampNeDoitPasEtreLeDernierPourSousTotal", "");
            }
        }
        
        public static string rs_UnCompteAvecLaMemeCleLicenceExisteDeja {
            get {
                return GetRessource("rs_UnCompteAvecLaMemeCleLicenceExisteDeja", "");
            }
        }
        
        public static string rs_UnCompteDoitPasAvoirLicenceEmbeddedPourEtreSupprime {
            get {
                return GetRessource("rs_UnCompteDoitPasAvoirLicenceEmbeddedPourEtreSupprime", "");
            }
        }
        
        public static string rs_UnCompteDoitPasAvoirLicencePourEtreSupprime {
            get {
                return GetRessource("rs_UnCompteDoitPasAvoirLicencePourEtreSupprime", "");
            }
        }
        
        public static string rs_Undefined {
            get {
                return GetRessource("rs_Undefined", "");
            }
        }
        
        public static string rs_UnderscoreDebut {
            get {
                return GetRessource("rs_UnderscoreDebut", "");
            }
        }
        
        public static string rs_UnderscoreFin {
            get {
                return GetRessource("rs_UnderscoreFin", "");
            }
        }
        
        public static string rs_UneErreurAuChargementReportPage {
            get {
                return GetRessource("rs_UneErreurAuChargementReportPage", "");
            }
        }
        
        public static string rs_UneErreurLorsDeLaConnexionAuTableur {
            get {
                return GetRessource("rs_UneErreurLorsDeLaConnexionAuTableur", "");
            }
        }
        
        public static string rs_UneErreurProduiteAuthentification {
            get {
                return GetRessource("rs_UneErreurProduiteAuthentification", "");
            }
        }
        
        public static string rs_UneErreurProduiteConnexionServeurX {
            get {
                return GetRessource("rs_UneErreurProduiteConnexionServeurX", "");
            }
        }
        
        public static string rs_UneErreurProduiteLorsDeLaCreationDeVotreExtension {
            get {
                return GetRessource("rs_UneErreurProduiteLorsDeLaCreationDeVotreExtension", "");
            }
        }
        
        public static string rs_UneErreurProduiteLorsRecuperationEnregistrements {
            get {
                return GetRessource("rs_UneErreurProduiteLorsRecuperationEnregistrements", "");
            }
        }
        
        public static string rs_UneExtensionDoitEtreInactivePourEtreSupprimee {
            get {
                return GetRessource("rs_UneExtensionDoitEtreInactivePourEtreSupprimee", "");
            }
        }
        
        public static string rs_UneIncoherenceDetecteAuthentification {
            get {
                return GetRessource("rs_UneIncoherenceDetecteAuthentification", "");
            }
        }
        
        public static string rs_UneLangueAEteSupprimeeVoulezVousContinuer {
            get {
                return GetRessource("rs_UneLangueAEteSupprimeeVoulezVousContinuer", "");
            }
        }
        
        public static string rs_UneLangueDoitAvoirUnNom {
            get {
                return GetRessource("rs_UneLangueDoitAvoirUnNom", "");
            }
        }
        
        public static string rs_UneLiaisonDoitFaireSurDeuxChamps {
            get {
                return GetRessource("rs_UneLiaisonDoitFaireSurDeuxChamps", "");
            }
        }
        
        public static string rs_UneLicenceDoitEtreInactivePourEtreSupprime {
            get {
                return GetRessource("rs_UneLicenceDoitEtreInactivePourEtreSupprime", "");
            }
        }
        
        public static string rs_UneLicenceEstAssocieEemail {
            get {
                return GetRessource("rs_UneLicenceEstAssocieEemail", "");
            }
        }
        
        public static string rs_UneLicenceEstAssocieLogin {
            get {
                return GetRessource("rs_UneLicenceEstAssocieLogin", "");
            }
        }
        
        public static string rs_UneLicenceNFREstActiveeServeur {
            get {
                return GetRessource("rs_UneLicenceNFREstActiveeServeur", "");
            }
        }
        
        public static string rs_UnEmailDeTestVientEtreEnvoyeA {
            get {
                return GetRessource("rs_UnEmailDeTestVientEtreEnvoyeA", "");
            }
        }
        
        public static string rs_UneSource0EstDejaRefferenceeSurServeur {
            get {
                return GetRessource("rs_UneSource0EstDejaRefferenceeSurServeur", "");
            }
        }
        
        public static string rs_UnETLEstEnCoursVeuillezRenouvelerOperation {
            get {
                return GetRessource("rs_UnETLEstEnCoursVeuillezRenouvelerOperation", "");
            }
        }
        
        public static string rs_UneValeurDefautEtreRenseignee {
            get {
                return GetRessource("rs_UneValeurDefautEtreRenseignee", "");
            }
        }
        
        public static string rs_UneXDoitContenirChampActifVisible {
            get {
                return GetRessource("rs_UneXDoitContenirChampActifVisible", "");
            }
        }
        
        public static string rs_UnFiltreEstObligatoire {
            get {
                return GetRessource("rs_UnFiltreEstObligatoire", "");
            }
        }
        
        public static string rs_UnGraphique3DNePeutPasEtreCombined {
            get {
                return GetRessource("rs_UnGraphique3DNePeutPasEtreCombined", "");
            }
        }
        
        public static string rs_Unicite {
            get {
                return GetRessource("rs_Unicite", "");
            }
        }
        
        public static string rs_UnIndicateurSecondaireKPINecessaireCalculerTendance {
            get {
                return GetRessource("rs_UnIndicateurSecondaireKPINecessaireCalculerTendance", "");
            }
        }
        
        public static string rs_Unique {
            get {
                return GetRessource("rs_Unique", "");
            }
        }
        
        public static string rs_UniquePourDWMysqlPostgre {
            get {
                return GetRessource("rs_UniquePourDWMysqlPostgre", "");
            }
        }
        
        public static string rs_Uniques {
            get {
                return GetRessource("rs_Uniques", "");
            }
        }
        
        public static string rs_UnitedStates {
            get {
                return GetRessource("rs_UnitedStates", "");
            }
        }
        
        public static string rs_UnModeleExportFormatCSVNePeutPasEtrePublie {
            get {
                return GetRessource("rs_UnModeleExportFormatCSVNePeutPasEtrePublie", "");
            }
        }
        
        public static string rs_UnProjetDoitEtreSelectionne {
            get {
                return GetRessource("rs_UnProjetDoitEtreSelectionne", "");
            }
        }
        
        public static string rs_UnRapport {
            get {
                return GetRessource("rs_UnRapport", "");
            }
        }
        
        public static string rs_UnReportAvecTCDdoitZoneTableur {
            get {
                return GetRessource("rs_UnReportAvecTCDdoitZoneTableur", "");
            }
        }
        
        public static string rs_UnReportDeTTypeXDoitEtreOuvertEnTantQueCondition {
            get {
                return GetRessource("rs_UnReportDeTTypeXDoitEtreOuvertEnTantQueCondition", "");
            }
        }
        
        public static string rs_UnReportDeTTypeXNePeutEtreOuvertEnTantQueCondition {
            get {
                return GetRessource("rs_UnReportDeTTypeXNePeutEtreOuvertEnTantQueCondition", "");
            }
        }
        
        public static string rs_UnReportEnRupturePeutPasEtreCopier {
            get {
                return GetRessource("rs_UnReportEnRupturePeutPasEtreCopier", "");
            }
        }
        
        public static string rs_UnServeurDoitEtreRenseigne {
            get {
                return GetRessource("rs_UnServeurDoitEtreRenseigne", "");
            }
        }
        
        public static string rs_UnServeurDoitEtreSelectionned {
            get {
                return GetRessource("rs_UnServeurDoitEtreSelectionned", "");
            }
        }
        
        public static string rs_UnServeurNFRLimitXLicences {
            get {
                return GetRessource("rs_UnServeurNFRLimitXLicences", "");
            }
        }
        
        public static string rs_UnSeulTotalEnColonneTCD {
            get {
                return GetRessource("rs_UnSeulTotalEnColonneTCD", "");
            }
        }
        
        public static string rs_UnSeulTotalEnLigneTCD {
            get {
                return GetRessource("rs_UnSeulTotalEnLigneTCD", "");
            }
        }
        
        public static string rs_UnSeulTypeXDansUnGroupe {
            get {
                return GetRessource("rs_UnSeulTypeXDansUnGroupe", "");
            }
        }
        
        public static string rs_UnTCDListingDoitAfficherLesLibellesDesChamps {
            get {
                return GetRessource("rs_UnTCDListingDoitAfficherLesLibellesDesChamps", "");
            }
        }
        
        public static string rs_UnTypeDeConnexionDoitEtreSpecifie {
            get {
                return GetRessource("rs_UnTypeDeConnexionDoitEtreSpecifie", "");
            }
        }
        
        public static string rs_UpdateCurrentPage {
            get {
                return GetRessource("rs_UpdateCurrentPage", "");
            }
        }
        
        public static string rs_UpdateProject {
            get {
                return GetRessource("rs_UpdateProject", "");
            }
        }
        
        public static string rs_UpdateReporting {
            get {
                return GetRessource("rs_UpdateReporting", "");
            }
        }
        
        public static string rs_URI_Autorite {
            get {
                return GetRessource("rs_URI_Autorite", "");
            }
        }
        
        public static string rs_UriCantBeEmpty {
            get {
                return GetRessource("rs_UriCantBeEmpty", "");
            }
        }
        
        public static string rs_URL {
            get {
                return GetRessource("rs_URL", "");
            }
        }
        
        public static string rs_URLAcceesDonnees {
            get {
                return GetRessource("rs_URLAcceesDonnees", "");
            }
        }
        
        public static string rs_UrlDeConnexion {
            get {
                return GetRessource("rs_UrlDeConnexion", "");
            }
        }
    }
}
