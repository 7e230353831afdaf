namespace MyTranslation.FW {

    public static partial class Traduction {
        
        public static string rs_AttentionLeTableauDeBord0ContientDesElementsObsoletes {
            get {
                return GetRessource(StateHolder.iih(-2147088489), ResourceStrings.iir());
            }
        }
        
        public static string rs_AttentionVousAllezPerdreVosSurchargesDeFormat {
            get {
                return GetRessource(StateHolder.iih(-2147088428), ResourceStrings.iir());
            }
        }
        
        public static string rs_Attribuer {
            get {
                return GetRessource(StateHolder.iih(-2147088627), ResourceStrings.iir());
            }
        }
        
        public static string rs_AttribuerLicencesNouveauxUtilisateursPublierModificationsServeur {
            get {
                return GetRessource(StateHolder.iih(-2147088610), ResourceStrings.iir());
            }
        }
        
        public static string rs_AttribuesXY {
            get {
                return GetRessource(StateHolder.iih(-2147088544), ResourceStrings.iir());
            }
        }
        
        public static string rs_Attribut {
            get {
                return GetRessource(StateHolder.iih(-2147088513), ResourceStrings.iir());
            }
        }
        
        public static string rs_AttributProvenantDeLExtension0 {
            get {
                return GetRessource(StateHolder.iih(-2147089271), ResourceStrings.iir());
            }
        }
        
        public static string rs_Attributs {
            get {
                return GetRessource(StateHolder.iih(-2147089231), ResourceStrings.iir());
            }
        }
        
        public static string rs_AttributsGroupes {
            get {
                return GetRessource(StateHolder.iih(-2147089214), ResourceStrings.iir());
            }
        }
        
        public static string rs_AttributsUtilisateurs {
            get {
                return GetRessource(StateHolder.iih(-2147089180), ResourceStrings.iir());
            }
        }
        
        public static string rs_Attributx {
            get {
                return GetRessource(StateHolder.iih(-2147089403), ResourceStrings.iir());
            }
        }
        
        public static string rs_Aucun {
            get {
                return GetRessource(StateHolder.iih(-2147089386), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunApercu {
            get {
                return GetRessource(StateHolder.iih(-2147089369), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunCertificatDansMagasin0 {
            get {
                return GetRessource(StateHolder.iih(-2147089358), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunChamp {
            get {
                return GetRessource(StateHolder.iih(-2147089319), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunChampConsolidedSelectionned {
            get {
                return GetRessource(StateHolder.iih(-2147089291), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunChampObsolete {
            get {
                return GetRessource(StateHolder.iih(-2147088993), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunChampPourSelectDansPreparation {
            get {
                return GetRessource(StateHolder.iih(-2147088973), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunChampSelectionned {
            get {
                return GetRessource(StateHolder.iih(-2147088922), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunCompteOneDriveDispo {
            get {
                return GetRessource(StateHolder.iih(-2147089146), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunCompteOneDriveNEstAssocieX {
            get {
                return GetRessource(StateHolder.iih(-2147089120), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunCompteParametredSurServeur {
            get {
                return GetRessource(StateHolder.iih(-2147089077), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunCompteSelectionne {
            get {
                return GetRessource(StateHolder.iih(-2147089038), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunDashboardNEstSelectionned {
            get {
                return GetRessource(StateHolder.iih(-2147089774), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunDestinataire {
            get {
                return GetRessource(StateHolder.iih(-2147089734), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunDestinataireMaisDiffusionAvecDroitDestinataires {
            get {
                return GetRessource(StateHolder.iih(-2147089697), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunDestinataireOuFichierDansDiffusion {
            get {
                return GetRessource(StateHolder.iih(-2147089891), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunDetailErreurDisponible {
            get {
                return GetRessource(StateHolder.iih(-2147089844), ResourceStrings.iir());
            }
        }
        
        public static string rs_Aucune {
            get {
                return GetRessource(StateHolder.iih(-2147089813), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneBordure {
            get {
                return GetRessource(StateHolder.iih(-2147089797), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneClePrimaireNestPresenteDansLeModele {
            get {
                return GetRessource(StateHolder.iih(-2147089520), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneClPrimairePresenteDansChampsDestinations {
            get {
                return GetRessource(StateHolder.iih(-2147089459), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneConfigurationCompatibleGraph {
            get {
                return GetRessource(StateHolder.iih(-2147089659), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneConnexionTrouvee {
            get {
                return GetRessource(StateHolder.iih(-2147089623), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneDescription {
            get {
                return GetRessource(StateHolder.iih(-2147089591), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneDiffusionAExecuter {
            get {
                return GetRessource(StateHolder.iih(-2147089566), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneDiffusionNEstSelectionned {
            get {
                return GetRessource(StateHolder.iih(-2147090292), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneDonneeDisponibleDansJournal {
            get {
                return GetRessource(StateHolder.iih(-2147090249), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneExtensionActiveNeCorrespondALCleProduit {
            get {
                return GetRessource(StateHolder.iih(-2147090216), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneExtensionPourCleProduit {
            get {
                return GetRessource(StateHolder.iih(-2147090415), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneIdentiteValidePourUtilisateur {
            get {
                return GetRessource(StateHolder.iih(-2147090370), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneInfoDisponible {
            get {
                return GetRessource(StateHolder.iih(-2147090323), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneInfoDisponiblePourDateDernierETL {
            get {
                return GetRessource(StateHolder.iih(-2147090045), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneLangueTraductionDefinieDansProjet {
            get {
                return GetRessource(StateHolder.iih(-2147089997), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunElementSelected {
            get {
                return GetRessource(StateHolder.iih(-2147089950), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneLicenceAttribued {
            get {
                return GetRessource(StateHolder.iih(-2147090176), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneLicenceAttribuee {
            get {
                return GetRessource(StateHolder.iih(-2147090144), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneLicenceDisponiblePourLeCompteX {
            get {
                return GetRessource(StateHolder.iih(-2147090112), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneLicenceEstAssocieEmailX {
            get {
                return GetRessource(StateHolder.iih(-2147090058), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneLicenceImpactedParImportGroupes {
            get {
                return GetRessource(StateHolder.iih(-2147058017), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunEmailRenseigned {
            get {
                return GetRessource(StateHolder.iih(-2147057972), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneOperationEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147057950), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneProgrammationAExecuter {
            get {
                return GetRessource(StateHolder.iih(-2147058174), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneSourceDisponible {
            get {
                return GetRessource(StateHolder.iih(-2147058136), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneTableDansPreparation {
            get {
                return GetRessource(StateHolder.iih(-2147058104), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneTableModeleXNeContientChampY {
            get {
                return GetRessource(StateHolder.iih(-2147058060), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunETLAExecuter {
            get {
                return GetRessource(StateHolder.iih(-2147057768), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneValeurNecessairePourCetOperateur {
            get {
                return GetRessource(StateHolder.iih(-2147057731), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneValeurPeutEtreAjoutedLorsqueToutesValeursDejaSelectionned {
            get {
                return GetRessource(StateHolder.iih(-2147057683), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneValeurSelectionnee {
            get {
                return GetRessource(StateHolder.iih(-2147057868), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneValeurSelectionneeInf {
            get {
                return GetRessource(StateHolder.iih(-2147057834), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneValeurSelectionneeSup {
            get {
                return GetRessource(StateHolder.iih(-2147057795), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucuneVersionPourLeMomentEnregistrePourCetteDiffusion {
            get {
                return GetRessource(StateHolder.iih(-2147058536), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunFichierCorrespondAUMasque {
            get {
                return GetRessource(StateHolder.iih(-2147058471), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunFichierDansDiffusion {
            get {
                return GetRessource(StateHolder.iih(-2147058687), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunFichierTrouvePourCetteExecution {
            get {
                return GetRessource(StateHolder.iih(-2147058654), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunFTPConfigured {
            get {
                return GetRessource(StateHolder.iih(-2147058608), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunGroupeLicenceReferencedPourCompteX {
            get {
                return GetRessource(StateHolder.iih(-2147058572), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunIndexClePrimaireSurChampX {
            get {
                return GetRessource(StateHolder.iih(-2147058265), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunIndexClePrimaireSurPlusieursChamps {
            get {
                return GetRessource(StateHolder.iih(-2147058225), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunItemNommed0DansClasseur1 {
            get {
                return GetRessource(StateHolder.iih(-2147058178), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunJournalSelectionned {
            get {
                return GetRessource(StateHolder.iih(-2147058393), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunLoginComWeb {
            get {
                return GetRessource(StateHolder.iih(-2147058367), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunModeleNEstSelectionned {
            get {
                return GetRessource(StateHolder.iih(-2147058341), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunModeleSousJacentExportable {
            get {
                return GetRessource(StateHolder.iih(-2147059066), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunModeleUtiliseCesCles {
            get {
                return GetRessource(StateHolder.iih(-2147059031), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunModeleUtiliseCetteCle {
            get {
                return GetRessource(StateHolder.iih(-2147058998), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunOneDrivePro {
            get {
                return GetRessource(StateHolder.iih(-2147058954), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunPosteConfigured {
            get {
                return GetRessource(StateHolder.iih(-2147059192), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunPosteUtilisCetteLicence {
            get {
                return GetRessource(StateHolder.iih(-2147059154), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunProblemeDetected {
            get {
                return GetRessource(StateHolder.iih(-2147059116), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunProjet {
            get {
                return GetRessource(StateHolder.iih(-2147059083), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunProjetDefini {
            get {
                return GetRessource(StateHolder.iih(-2147058816), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunProjetParametredSurServeur {
            get {
                return GetRessource(StateHolder.iih(-2147058779), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunRapportNEstDetail {
            get {
                return GetRessource(StateHolder.iih(-2147058740), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunRapportPourDiffusion {
            get {
                return GetRessource(StateHolder.iih(-2147058708), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunReportDansSelection {
            get {
                return GetRessource(StateHolder.iih(-2147058935), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunReportMettreAJour {
            get {
                return GetRessource(StateHolder.iih(-2147058901), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunServeurFtpChoisi {
            get {
                return GetRessource(StateHolder.iih(-2147058869), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunServeurParametreAvecNomEtOuCompteDemandes {
            get {
                return GetRessource(StateHolder.iih(-2147058840), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunServeurParametred {
            get {
                return GetRessource(StateHolder.iih(-2147059552), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunServeurProjetParameted {
            get {
                return GetRessource(StateHolder.iih(-2147059520), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunServeurProjetParametedOuProjetACeNom {
            get {
                return GetRessource(StateHolder.iih(-2147059473), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunTokenExistantPourOuvrirConnexionBaseDeDonnees0 {
            get {
                return GetRessource(StateHolder.iih(-2147059688), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunTypeConnexionSelectionned {
            get {
                return GetRessource(StateHolder.iih(-2147059617), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunUtilisateurConnected {
            get {
                return GetRessource(StateHolder.iih(-2147059321), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunUtilisateurLicenceReferencedPourCompteX {
            get {
                return GetRessource(StateHolder.iih(-2147059296), ResourceStrings.iir());
            }
        }
        
        public static string rs_AucunUtilisateurLicenceReferencedPourGroupeX {
            get {
                return GetRessource(StateHolder.iih(-2147059234), ResourceStrings.iir());
            }
        }
        
        public static string rs_AugmenterRetrait {
            get {
                return GetRessource(StateHolder.iih(-2147059436), ResourceStrings.iir());
            }
        }
        
        public static string rs_AugmenterRetraitDetail {
            get {
                return GetRessource(StateHolder.iih(-2147059410), ResourceStrings.iir());
            }
        }
        
        public static string rs_Aujourdhui {
            get {
                return GetRessource(StateHolder.iih(-2147059378), ResourceStrings.iir());
            }
        }
        
        public static string rs_AuLancementSurOrdre {
            get {
                return GetRessource(StateHolder.iih(-2147059366), ResourceStrings.iir());
            }
        }
        
        public static string rs_Australie {
            get {
                return GetRessource(StateHolder.iih(-2147059335), ResourceStrings.iir());
            }
        }
        
        public static string rs_AuthDigest {
            get {
                return GetRessource(StateHolder.iih(-2147060086), ResourceStrings.iir());
            }
        }
        
        public static string rs_Authentification {
            get {
                return GetRessource(StateHolder.iih(-2147060058), ResourceStrings.iir());
            }
        }
        
        public static string rs_AuthentificationCallbackNonInstancieConnexionProjet {
            get {
                return GetRessource(StateHolder.iih(-2147060040), ResourceStrings.iir());
            }
        }
        
        public static string rs_AuthentificationEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147059969), ResourceStrings.iir());
            }
        }
        
        public static string rs_AuthentificationNecessairePourActualiser {
            get {
                return GetRessource(StateHolder.iih(-2147060194), ResourceStrings.iir());
            }
        }
        
        public static string rs_AuthentificationOneDrive {
            get {
                return GetRessource(StateHolder.iih(-2147060152), ResourceStrings.iir());
            }
        }
        
        public static string rs_AuthentificationUtilisateurEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147060118), ResourceStrings.iir());
            }
        }
        
        public static string rs_AuthNTLM {
            get {
                return GetRessource(StateHolder.iih(-2147059810), ResourceStrings.iir());
            }
        }
        
        public static string rs_Authority {
            get {
                return GetRessource(StateHolder.iih(-2147059800), ResourceStrings.iir());
            }
        }
        
        public static string rs_Auto {
            get {
                return GetRessource(StateHolder.iih(-2147059771), ResourceStrings.iir());
            }
        }
        
        public static string rs_Automatique {
            get {
                return GetRessource(StateHolder.iih(-2147059765), ResourceStrings.iir());
            }
        }
        
        public static string rs_Autorisation {
            get {
                return GetRessource(StateHolder.iih(-2147059738), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationDesGoogleDrivePerso {
            get {
                return GetRessource(StateHolder.iih(-2147059716), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationDesOneDrive {
            get {
                return GetRessource(StateHolder.iih(-2147059929), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationExtensionManager {
            get {
                return GetRessource(StateHolder.iih(-2147059898), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationProvenantDeLExtension0 {
            get {
                return GetRessource(StateHolder.iih(-2147059860), ResourceStrings.iir());
            }
        }
        
        public static string rs_Autorisations {
            get {
                return GetRessource(StateHolder.iih(-2147060592), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsDiffusions {
            get {
                return GetRessource(StateHolder.iih(-2147060567), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsEtl {
            get {
                return GetRessource(StateHolder.iih(-2147060536), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsGroupeXNePeuventPasEtreModifiees {
            get {
                return GetRessource(StateHolder.iih(-2147060510), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsModeles {
            get {
                return GetRessource(StateHolder.iih(-2147060709), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsProduits {
            get {
                return GetRessource(StateHolder.iih(-2147060679), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsSelectionUtilisateursGroupes {
            get {
                return GetRessource(StateHolder.iih(-2147060642), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsSurDiffusions {
            get {
                return GetRessource(StateHolder.iih(-2147060341), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsSurETL {
            get {
                return GetRessource(StateHolder.iih(-2147060297), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsSurLesProduits {
            get {
                return GetRessource(StateHolder.iih(-2147060278), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsSurModeles {
            get {
                return GetRessource(StateHolder.iih(-2147060239), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisationsUtilisateurs {
            get {
                return GetRessource(StateHolder.iih(-2147060464), ResourceStrings.iir());
            }
        }
        
        public static string rs_Autorised {
            get {
                return GetRessource(StateHolder.iih(-2147060419), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisedConsommation {
            get {
                return GetRessource(StateHolder.iih(-2147060402), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisedModification {
            get {
                return GetRessource(StateHolder.iih(-2147060369), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserAffichageTableauxBordsIframe {
            get {
                return GetRessource(StateHolder.iih(-2147061108), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserCreationProjetsDistance {
            get {
                return GetRessource(StateHolder.iih(-2147061059), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserDroitGroupeBase {
            get {
                return GetRessource(StateHolder.iih(-2147061017), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserExport {
            get {
                return GetRessource(StateHolder.iih(-2147061247), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserGoogleDrivePerso {
            get {
                return GetRessource(StateHolder.iih(-2147061224), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserInterdireExportRapport {
            get {
                return GetRessource(StateHolder.iih(-2147061179), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserLaConnexionAuFournisseurIdentite {
            get {
                return GetRessource(StateHolder.iih(-2147061140), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserLaCreationDeProjet {
            get {
                return GetRessource(StateHolder.iih(-2147060839), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserOneDrive {
            get {
                return GetRessource(StateHolder.iih(-2147060796), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserOneDrivePerso {
            get {
                return GetRessource(StateHolder.iih(-2147060775), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutoriserUtilisateursViewerToAccederReport {
            get {
                return GetRessource(StateHolder.iih(-2147060743), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutorisezAccesLicencesDisponible0 {
            get {
                return GetRessource(StateHolder.iih(-2147060939), ResourceStrings.iir());
            }
        }
        
        public static string rs_Autre {
            get {
                return GetRessource(StateHolder.iih(-2147060898), ResourceStrings.iir());
            }
        }
        
        public static string rs_AutreActiviteServices {
            get {
                return GetRessource(StateHolder.iih(-2147060881), ResourceStrings.iir());
            }
        }
        
        public static string rs_Autres {
            get {
                return GetRessource(StateHolder.iih(-2147061620), ResourceStrings.iir());
            }
        }
        
        public static string rs_Autriche {
            get {
                return GetRessource(StateHolder.iih(-2147061604), ResourceStrings.iir());
            }
        }
        
        public static string rs_Avancees {
            get {
                return GetRessource(StateHolder.iih(-2147061586), ResourceStrings.iir());
            }
        }
        
        public static string rs_Avant {
            get {
                return GetRessource(StateHolder.iih(-2147061576), ResourceStrings.iir());
            }
        }
        
        public static string rs_AvecBordureParentheses {
            get {
                return GetRessource(StateHolder.iih(-2147061559), ResourceStrings.iir());
            }
        }
        
        public static string rs_AvecCercleParentheses {
            get {
                return GetRessource(StateHolder.iih(-2147061527), ResourceStrings.iir());
            }
        }
        
        public static string rs_AvecChargementProjet {
            get {
                return GetRessource(StateHolder.iih(-2147061746), ResourceStrings.iir());
            }
        }
        
        public static string rs_Avertissement {
            get {
                return GetRessource(StateHolder.iih(-2147061716), ResourceStrings.iir());
            }
        }
        
        public static string rs_AvertissementLeChampXNAcceptePasLaValeurYDansSaPlageDeValeurs {
            get {
                return GetRessource(StateHolder.iih(-2147061691), ResourceStrings.iir());
            }
        }
        
        public static string rs_AvertissementLeChampXNAcceptePasLaValeurYDansSaPlageDeValeursCle {
            get {
                return GetRessource(StateHolder.iih(-2147061374), ResourceStrings.iir());
            }
        }
        
        public static string rs_Avertissements {
            get {
                return GetRessource(StateHolder.iih(-2147061292), ResourceStrings.iir());
            }
        }
        
        public static string rs_AvertissementsParentheses {
            get {
                return GetRessource(StateHolder.iih(-2147061268), ResourceStrings.iir());
            }
        }
        
        public static string rs_AvertissementsRSDModeManuel {
            get {
                return GetRessource(StateHolder.iih(-2147061495), ResourceStrings.iir());
            }
        }
        
        public static string rs_AvertissementSur {
            get {
                return GetRessource(StateHolder.iih(-2147061452), ResourceStrings.iir());
            }
        }
        
        public static string rs_axe {
            get {
                return GetRessource(StateHolder.iih(-2147061426), ResourceStrings.iir());
            }
        }
        
        public static string rs_AxeDesAbscisses {
            get {
                return GetRessource(StateHolder.iih(-2147061411), ResourceStrings.iir());
            }
        }
        
        public static string rs_AxeDesOrdonnees {
            get {
                return GetRessource(StateHolder.iih(-2147061388), ResourceStrings.iir());
            }
        }
        
        public static string rs_AxeSecondaire {
            get {
                return GetRessource(StateHolder.iih(-2147062129), ResourceStrings.iir());
            }
        }
        
        public static string rs_AxeSecondairePourCourbe {
            get {
                return GetRessource(StateHolder.iih(-2147062108), ResourceStrings.iir());
            }
        }
        
        public static string rs_AxeX {
            get {
                return GetRessource(StateHolder.iih(-2147062073), ResourceStrings.iir());
            }
        }
        
        public static string rs_AxeY {
            get {
                return GetRessource(StateHolder.iih(-2147062059), ResourceStrings.iir());
            }
        }
        
        public static string rs_AzureActiveDirectory {
            get {
                return GetRessource(StateHolder.iih(-2147062053), ResourceStrings.iir());
            }
        }
        
        public static string rs_AzureB2C {
            get {
                return GetRessource(StateHolder.iih(-2147062023), ResourceStrings.iir());
            }
        }
        
        public static string rs_Barre {
            get {
                return GetRessource(StateHolder.iih(-2147062261), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreBleuClair {
            get {
                return GetRessource(StateHolder.iih(-2147062248), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreBleuFonce {
            get {
                return GetRessource(StateHolder.iih(-2147062224), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreDeSecteur {
            get {
                return GetRessource(StateHolder.iih(-2147062200), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpile {
            get {
                return GetRessource(StateHolder.iih(-2147062176), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpile100 {
            get {
                return GetRessource(StateHolder.iih(-2147062145), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpile100Cone {
            get {
                return GetRessource(StateHolder.iih(-2147061865), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpile100Cylindre {
            get {
                return GetRessource(StateHolder.iih(-2147061845), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpile100En3D {
            get {
                return GetRessource(StateHolder.iih(-2147061813), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpile100Pyramide {
            get {
                return GetRessource(StateHolder.iih(-2147061777), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpile3D {
            get {
                return GetRessource(StateHolder.iih(-2147062001), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpileCone {
            get {
                return GetRessource(StateHolder.iih(-2147061980), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpileCylindre {
            get {
                return GetRessource(StateHolder.iih(-2147061953), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreEmpilePyramide {
            get {
                return GetRessource(StateHolder.iih(-2147061934), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreGroupe {
            get {
                return GetRessource(StateHolder.iih(-2147061903), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreGroupe3D {
            get {
                return GetRessource(StateHolder.iih(-2147062644), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreGroupeCone {
            get {
                return GetRessource(StateHolder.iih(-2147062619), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreGroupeCylindre {
            get {
                return GetRessource(StateHolder.iih(-2147062596), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreGroupePyramide {
            get {
                return GetRessource(StateHolder.iih(-2147062573), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreJaune {
            get {
                return GetRessource(StateHolder.iih(-2147062538), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreRose {
            get {
                return GetRessource(StateHolder.iih(-2147062782), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreRouge {
            get {
                return GetRessource(StateHolder.iih(-2147062753), ResourceStrings.iir());
            }
        }
        
        public static string rs_Barres {
            get {
                return GetRessource(StateHolder.iih(-2147062741), ResourceStrings.iir());
            }
        }
        
        public static string rs_BarreVert {
            get {
                return GetRessource(StateHolder.iih(-2147062725), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bas {
            get {
                return GetRessource(StateHolder.iih(-2147062700), ResourceStrings.iir());
            }
        }
        
        public static string rs_Base {
            get {
                return GetRessource(StateHolder.iih(-2147062693), ResourceStrings.iir());
            }
        }
        
        public static string rs_BaseComWebInaccessible {
            get {
                return GetRessource(StateHolder.iih(-2147062679), ResourceStrings.iir());
            }
        }
        
        public static string rs_BaseDeDonnees {
            get {
                return GetRessource(StateHolder.iih(-2147062391), ResourceStrings.iir());
            }
        }
        
        public static string rs_BaseDeDonnees0NonTrouveeSurConnexion1 {
            get {
                return GetRessource(StateHolder.iih(-2147062362), ResourceStrings.iir());
            }
        }
        
        public static string rs_BasesDeDonnees {
            get {
                return GetRessource(StateHolder.iih(-2147062313), ResourceStrings.iir());
            }
        }
        
        public static string rs_BasicAuth {
            get {
                return GetRessource(StateHolder.iih(-2147062289), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bdd0Connexion1NonTrouved {
            get {
                return GetRessource(StateHolder.iih(-2147062280), ResourceStrings.iir());
            }
        }
        
        public static string rs_BDDLicencesIntrouvable {
            get {
                return GetRessource(StateHolder.iih(-2147062502), ResourceStrings.iir());
            }
        }
        
        public static string rs_Belgique {
            get {
                return GetRessource(StateHolder.iih(-2147062470), ResourceStrings.iir());
            }
        }
        
        public static string rs_Benin {
            get {
                return GetRessource(StateHolder.iih(-2147062444), ResourceStrings.iir());
            }
        }
        
        public static string rs_BesoinAide {
            get {
                return GetRessource(StateHolder.iih(-2147062427), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bienvenue {
            get {
                return GetRessource(StateHolder.iih(-2147062415), ResourceStrings.iir());
            }
        }
        
        public static string rs_BilanLicencesModified {
            get {
                return GetRessource(StateHolder.iih(-2147063166), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bimestrielle {
            get {
                return GetRessource(StateHolder.iih(-2147063133), ResourceStrings.iir());
            }
        }
        
        public static string rs_Blocage {
            get {
                return GetRessource(StateHolder.iih(-2147063111), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bloqued {
            get {
                return GetRessource(StateHolder.iih(-2147063096), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bloquer {
            get {
                return GetRessource(StateHolder.iih(-2147063077), ResourceStrings.iir());
            }
        }
        
        public static string rs_BloquerLicence {
            get {
                return GetRessource(StateHolder.iih(-2147063062), ResourceStrings.iir());
            }
        }
        
        public static string rs_Body {
            get {
                return GetRessource(StateHolder.iih(-2147063294), ResourceStrings.iir());
            }
        }
        
        public static string rs_Booleen {
            get {
                return GetRessource(StateHolder.iih(-2147063280), ResourceStrings.iir());
            }
        }
        
        public static string rs_BooleenFormuleExcel {
            get {
                return GetRessource(StateHolder.iih(-2147063261), ResourceStrings.iir());
            }
        }
        
        public static string rs_BooleenZone {
            get {
                return GetRessource(StateHolder.iih(-2147063226), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bordure {
            get {
                return GetRessource(StateHolder.iih(-2147063203), ResourceStrings.iir());
            }
        }
        
        public static string rs_BordureDroite {
            get {
                return GetRessource(StateHolder.iih(-2147063188), ResourceStrings.iir());
            }
        }
        
        public static string rs_BordureGauche {
            get {
                return GetRessource(StateHolder.iih(-2147062907), ResourceStrings.iir());
            }
        }
        
        public static string rs_BordureGraphique {
            get {
                return GetRessource(StateHolder.iih(-2147062894), ResourceStrings.iir());
            }
        }
        
        public static string rs_BordureInferieure {
            get {
                return GetRessource(StateHolder.iih(-2147062860), ResourceStrings.iir());
            }
        }
        
        public static string rs_BordureRouge {
            get {
                return GetRessource(StateHolder.iih(-2147062839), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bordures {
            get {
                return GetRessource(StateHolder.iih(-2147062809), ResourceStrings.iir());
            }
        }
        
        public static string rs_BorduresExterieures {
            get {
                return GetRessource(StateHolder.iih(-2147062799), ResourceStrings.iir());
            }
        }
        
        public static string rs_BorduresIntermediairesHorizontales {
            get {
                return GetRessource(StateHolder.iih(-2147063020), ResourceStrings.iir());
            }
        }
        
        public static string rs_BorduresIntermediairesVerticales {
            get {
                return GetRessource(StateHolder.iih(-2147062984), ResourceStrings.iir());
            }
        }
        
        public static string rs_BordureSuperieure {
            get {
                return GetRessource(StateHolder.iih(-2147062942), ResourceStrings.iir());
            }
        }
        
        public static string rs_BorneInferieure {
            get {
                return GetRessource(StateHolder.iih(-2147063673), ResourceStrings.iir());
            }
        }
        
        public static string rs_BorneSuperieure {
            get {
                return GetRessource(StateHolder.iih(-2147063650), ResourceStrings.iir());
            }
        }
        
        public static string rs_Boursier {
            get {
                return GetRessource(StateHolder.iih(-2147063631), ResourceStrings.iir());
            }
        }
        
        public static string rs_BoutonSupprimer {
            get {
                return GetRessource(StateHolder.iih(-2147063613), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bresil {
            get {
                return GetRessource(StateHolder.iih(-2147063590), ResourceStrings.iir());
            }
        }
        
        public static string rs_BridagePlusieursProjetsStarter {
            get {
                return GetRessource(StateHolder.iih(-2147063574), ResourceStrings.iir());
            }
        }
        
        public static string rs_BridageProjetsStarterAvecNomProduitServer {
            get {
                return GetRessource(StateHolder.iih(-2147063790), ResourceStrings.iir());
            }
        }
        
        public static string rs_BuilderPasOuvertEnInterfacePrincipalePourAccepterCetteRequete {
            get {
                return GetRessource(StateHolder.iih(-2147063729), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bulle {
            get {
                return GetRessource(StateHolder.iih(-2147063404), ResourceStrings.iir());
            }
        }
    }
}
