namespace MyTranslation.FW {
    public static partial class Traduction {
        
        public static string rs_Bulle3D {
            get {
                return GetRessource(StateHolder.iih(-2147063387), ResourceStrings.iir());
            }
        }
        
        public static string rs_BulleDoitContenirIndicateurTailleActifVisible {
            get {
                return GetRessource(StateHolder.iih(-2147063372), ResourceStrings.iir());
            }
        }
        
        public static string rs_Bulles {
            get {
                return GetRessource(StateHolder.iih(-2147063315), ResourceStrings.iir());
            }
        }
        
        public static string rs_BurkinaFaso {
            get {
                return GetRessource(StateHolder.iih(-2147063299), ResourceStrings.iir());
            }
        }
        
        public static string rs_ButtonChoixActiverProduit {
            get {
                return GetRessource(StateHolder.iih(-2147063544), ResourceStrings.iir());
            }
        }
        
        public static string rs_ButtonChoixConfigAccesNommes {
            get {
                return GetRessource(StateHolder.iih(-2147063499), ResourceStrings.iir());
            }
        }
        
        public static string rs_ButtonChoixDesactiverProduit {
            get {
                return GetRessource(StateHolder.iih(-2147063469), ResourceStrings.iir());
            }
        }
        
        public static string rs_ButtonChoixProlongation {
            get {
                return GetRessource(StateHolder.iih(-2147063431), ResourceStrings.iir());
            }
        }
        
        public static string rs_ButtonDesactivation {
            get {
                return GetRessource(StateHolder.iih(-2147064168), ResourceStrings.iir());
            }
        }
        
        public static string rs_ButtonDesactivationAuto {
            get {
                return GetRessource(StateHolder.iih(-2147064129), ResourceStrings.iir());
            }
        }
        
        public static string rs_ButtonEnregistrement {
            get {
                return GetRessource(StateHolder.iih(-2147064098), ResourceStrings.iir());
            }
        }
        
        public static string rs_ButtonEnregistrementAuto {
            get {
                return GetRessource(StateHolder.iih(-2147064068), ResourceStrings.iir());
            }
        }
        
        public static string rs_CacheIdentityProvider {
            get {
                return GetRessource(StateHolder.iih(-2147064290), ResourceStrings.iir());
            }
        }
        
        public static string rs_CacheIdentityProvider_Charge {
            get {
                return GetRessource(StateHolder.iih(-2147064257), ResourceStrings.iir());
            }
        }
        
        public static string rs_CacheIdentityProvider_ChargementDomaine0EnErreur {
            get {
                return GetRessource(StateHolder.iih(-2147064219), ResourceStrings.iir());
            }
        }
        
        public static string rs_CacheIdentityProvider_DejaEnCoursDActualisation {
            get {
                return GetRessource(StateHolder.iih(-2147063905), ResourceStrings.iir());
            }
        }
        
        public static string rs_CacheIdentityProvider_EnCoursDeChargement {
            get {
                return GetRessource(StateHolder.iih(-2147063850), ResourceStrings.iir());
            }
        }
        
        public static string rs_CacheIdentityProvider_EnErreur {
            get {
                return GetRessource(StateHolder.iih(-2147064061), ResourceStrings.iir());
            }
        }
        
        public static string rs_CacheIdentityProvider_NonCharge {
            get {
                return GetRessource(StateHolder.iih(-2147064021), ResourceStrings.iir());
            }
        }
        
        public static string rs_CacheIdentityProvider_NonChargePourDomaine0 {
            get {
                return GetRessource(StateHolder.iih(-2147063982), ResourceStrings.iir());
            }
        }
        
        public static string rs_Calcul {
            get {
                return GetRessource(StateHolder.iih(-2147064695), ResourceStrings.iir());
            }
        }
        
        public static string rs_CalculAutomatique {
            get {
                return GetRessource(StateHolder.iih(-2147064679), ResourceStrings.iir());
            }
        }
        
        public static string rs_CalculAutoValeursSeuils {
            get {
                return GetRessource(StateHolder.iih(-2147064654), ResourceStrings.iir());
            }
        }
        
        public static string rs_CalculChampReport {
            get {
                return GetRessource(StateHolder.iih(-2147064611), ResourceStrings.iir());
            }
        }
        
        public static string rs_CalculEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147064586), ResourceStrings.iir());
            }
        }
        
        public static string rs_CalculSurChampAggreg0 {
            get {
                return GetRessource(StateHolder.iih(-2147064817), ResourceStrings.iir());
            }
        }
        
        public static string rs_CalculSurIndic0 {
            get {
                return GetRessource(StateHolder.iih(-2147064788), ResourceStrings.iir());
            }
        }
        
        public static string rs_CalculTailleChamp0 {
            get {
                return GetRessource(StateHolder.iih(-2147064761), ResourceStrings.iir());
            }
        }
        
        public static string rs_CalculTendance {
            get {
                return GetRessource(StateHolder.iih(-2147064741), ResourceStrings.iir());
            }
        }
        
        public static string rs_Camembert {
            get {
                return GetRessource(StateHolder.iih(-2147064717), ResourceStrings.iir());
            }
        }
        
        public static string rs_Camemberts {
            get {
                return GetRessource(StateHolder.iih(-2147064436), ResourceStrings.iir());
            }
        }
        
        public static string rs_Cameroun {
            get {
                return GetRessource(StateHolder.iih(-2147064424), ResourceStrings.iir());
            }
        }
        
        public static string rs_Canada {
            get {
                return GetRessource(StateHolder.iih(-2147064406), ResourceStrings.iir());
            }
        }
        
        public static string rs_Caractere {
            get {
                return GetRessource(StateHolder.iih(-2147064390), ResourceStrings.iir());
            }
        }
        
        public static string rs_CaractereEchappement {
            get {
                return GetRessource(StateHolder.iih(-2147064361), ResourceStrings.iir());
            }
        }
        
        public static string rs_CaractereEchappementNonRenseigned {
            get {
                return GetRessource(StateHolder.iih(-2147064331), ResourceStrings.iir());
            }
        }
        
        public static string rs_caracteres {
            get {
                return GetRessource(StateHolder.iih(-2147064546), ResourceStrings.iir());
            }
        }
        
        public static string rs_CaracteresXonX {
            get {
                return GetRessource(StateHolder.iih(-2147064534), ResourceStrings.iir());
            }
        }
        
        public static string rs_Carte {
            get {
                return GetRessource(StateHolder.iih(-2147064510), ResourceStrings.iir());
            }
        }
        
        public static string rs_CarteDoitContenirIndicateurActifVisible {
            get {
                return GetRessource(StateHolder.iih(-2147064493), ResourceStrings.iir());
            }
        }
        
        public static string rs_CarteDoitContenirLocalisationActifVisible {
            get {
                return GetRessource(StateHolder.iih(-2147065214), ResourceStrings.iir());
            }
        }
        
        public static string rs_CasNonPrevu {
            get {
                return GetRessource(StateHolder.iih(-2147065153), ResourceStrings.iir());
            }
        }
        
        public static string rs_CasseAuto {
            get {
                return GetRessource(StateHolder.iih(-2147065142), ResourceStrings.iir());
            }
        }
        
        public static string rs_CasseMaj {
            get {
                return GetRessource(StateHolder.iih(-2147065113), ResourceStrings.iir());
            }
        }
        
        public static string rs_CasseMin {
            get {
                return GetRessource(StateHolder.iih(-2147065103), ResourceStrings.iir());
            }
        }
        
        public static string rs_CasSuivantNonPrevu {
            get {
                return GetRessource(StateHolder.iih(-2147065341), ResourceStrings.iir());
            }
        }
        
        public static string rs_Categorie {
            get {
                return GetRessource(StateHolder.iih(-2147065305), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_Charset_Description {
            get {
                return GetRessource(StateHolder.iih(-2147065296), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_Charset_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147065251), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_ClientCulture_Description {
            get {
                return GetRessource(StateHolder.iih(-2147065229), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_ClientCulture_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147064934), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_CustomHeaders_Description {
            get {
                return GetRessource(StateHolder.iih(-2147064890), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_CustomHeaders_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147064855), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_CustomUrlParams_Description {
            get {
                return GetRessource(StateHolder.iih(-2147065067), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_CustomUrlParams_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147065026), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_DataModel_Description {
            get {
                return GetRessource(StateHolder.iih(-2147064988), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_DataModel_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147065725), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_JSONFormat_Description {
            get {
                return GetRessource(StateHolder.iih(-2147065693), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_JSONFormat_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147065655), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_LogFile_Description {
            get {
                return GetRessource(StateHolder.iih(-2147065624), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_LogFile_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147065835), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_Timeout_Description {
            get {
                return GetRessource(StateHolder.iih(-2147065813), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_Timeout_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147065772), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_Verbosity_Description {
            get {
                return GetRessource(StateHolder.iih(-2147065750), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_Verbosity_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147065455), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_XPath_Description {
            get {
                return GetRessource(StateHolder.iih(-2147065423), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDATA_XPath_Detail {
            get {
                return GetRessource(StateHolder.iih(-2147065392), ResourceStrings.iir());
            }
        }
        
        public static string rs_CDataConnectCloud {
            get {
                return GetRessource(StateHolder.iih(-2147065356), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeChampEstObsolete {
            get {
                return GetRessource(StateHolder.iih(-2147065591), ResourceStrings.iir());
            }
        }
        
        public static string rs_Cellule {
            get {
                return GetRessource(StateHolder.iih(-2147065555), ResourceStrings.iir());
            }
        }
        
        public static string rs_CelluleActiveContientCommentaireSelectAutreOuSuppr {
            get {
                return GetRessource(StateHolder.iih(-2147065540), ResourceStrings.iir());
            }
        }
        
        public static string rs_CelluleActiveNonReport {
            get {
                return GetRessource(StateHolder.iih(-2147065488), ResourceStrings.iir());
            }
        }
        
        public static string rs_CelluleDoitContenirChampActif {
            get {
                return GetRessource(StateHolder.iih(-2147066224), ResourceStrings.iir());
            }
        }
        
        public static string rs_CelluleNonVide {
            get {
                return GetRessource(StateHolder.iih(-2147066183), ResourceStrings.iir());
            }
        }
        
        public static string rs_CellulesEntreDeuxReportsEnColonne {
            get {
                return GetRessource(StateHolder.iih(-2147066159), ResourceStrings.iir());
            }
        }
        
        public static string rs_CellulesEntreDeuxReportsEnLigne {
            get {
                return GetRessource(StateHolder.iih(-2147066118), ResourceStrings.iir());
            }
        }
        
        public static string rs_CelluleVide {
            get {
                return GetRessource(StateHolder.iih(-2147066323), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeMailDejaUtilisedParAutreUtilisateur {
            get {
                return GetRessource(StateHolder.iih(-2147066312), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeMois {
            get {
                return GetRessource(StateHolder.iih(-2147066263), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeNomDeReportEstDejaUtilised {
            get {
                return GetRessource(StateHolder.iih(-2147066247), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeNomEstDejaUtilised {
            get {
                return GetRessource(StateHolder.iih(-2147065945), ResourceStrings.iir());
            }
        }
        
        public static string rs_CenterAdministration {
            get {
                return GetRessource(StateHolder.iih(-2147065915), ResourceStrings.iir());
            }
        }
        
        public static string rs_Centrage {
            get {
                return GetRessource(StateHolder.iih(-2147065893), ResourceStrings.iir());
            }
        }
        
        public static string rs_Centre {
            get {
                return GetRessource(StateHolder.iih(-2147065867), ResourceStrings.iir());
            }
        }
        
        public static string rs_Centred {
            get {
                return GetRessource(StateHolder.iih(-2147066107), ResourceStrings.iir());
            }
        }
        
        public static string rs_Centrer {
            get {
                return GetRessource(StateHolder.iih(-2147066092), ResourceStrings.iir());
            }
        }
        
        public static string rs_CentrerContenuPage {
            get {
                return GetRessource(StateHolder.iih(-2147066073), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeProjetNePublieAucuneProgrammation {
            get {
                return GetRessource(StateHolder.iih(-2147066053), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeReportContient0ElementsObsoletes {
            get {
                return GetRessource(StateHolder.iih(-2147066002), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeReportContientUnElementObsolete {
            get {
                return GetRessource(StateHolder.iih(-2147066734), ResourceStrings.iir());
            }
        }
        
        public static string rs_CertainsUtilisateursGroupeXPasPuEtreAjouted {
            get {
                return GetRessource(StateHolder.iih(-2147066681), ResourceStrings.iir());
            }
        }
        
        public static string rs_CertificatExpiredDepuis0 {
            get {
                return GetRessource(StateHolder.iih(-2147066638), ResourceStrings.iir());
            }
        }
        
        public static string rs_CertificatInconnu {
            get {
                return GetRessource(StateHolder.iih(-2147066852), ResourceStrings.iir());
            }
        }
        
        public static string rs_CertificatInconnuVoulezVousFaireConfiance {
            get {
                return GetRessource(StateHolder.iih(-2147066831), ResourceStrings.iir());
            }
        }
        
        public static string rs_CertificatSSL0EstPasUtilisableSansClePriveeAssociee {
            get {
                return GetRessource(StateHolder.iih(-2147066782), ResourceStrings.iir());
            }
        }
        
        public static string rs_CertificatSSLPasRetrouveSelectionnezDeNouveauPourAfficher {
            get {
                return GetRessource(StateHolder.iih(-2147066463), ResourceStrings.iir());
            }
        }
        
        public static string rs_CertificatSSLSelectionneAExpireOuPlusValide {
            get {
                return GetRessource(StateHolder.iih(-2147066398), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeTableauDeBordContientElementsObsoletes {
            get {
                return GetRessource(StateHolder.iih(-2147066599), ResourceStrings.iir());
            }
        }
        
        public static string rs_CeTableauDeBordContientUnElementObsolete {
            get {
                return GetRessource(StateHolder.iih(-2147066549), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetElementVaEtreMisAJour {
            get {
                return GetRessource(StateHolder.iih(-2147067259), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetElementVaEtreSupprimed {
            get {
                return GetRessource(StateHolder.iih(-2147067225), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetOngletContientElementsObsoletes {
            get {
                return GetRessource(StateHolder.iih(-2147067200), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetOngletContientUnElementObsolete {
            get {
                return GetRessource(StateHolder.iih(-2147067148), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetteActionEntraineraRemieZeroTableDW {
            get {
                return GetRessource(StateHolder.iih(-2147067368), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetteActionPeutPrendreQuelquesMinutes {
            get {
                return GetRessource(StateHolder.iih(-2147067319), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetteCleTraitementPasValide {
            get {
                return GetRessource(StateHolder.iih(-2147067266), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetteCommandeNecessiteDeFournirAuMoinsUnParametre {
            get {
                return GetRessource(StateHolder.iih(-2147066971), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetteDiffusionNeContientAucuneVersion {
            get {
                return GetRessource(StateHolder.iih(-2147066914), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetteJointureExisteDeja {
            get {
                return GetRessource(StateHolder.iih(-2147067121), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetteLicenceEstUtiliseeNombreMaximalAutorisees {
            get {
                return GetRessource(StateHolder.iih(-2147067090), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetteSemaine {
            get {
                return GetRessource(StateHolder.iih(-2147067034), ResourceStrings.iir());
            }
        }
        
        public static string rs_CetUtilisateurEstBloqued {
            get {
                return GetRessource(StateHolder.iih(-2147067012), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChaineDeConnexion {
            get {
                return GetRessource(StateHolder.iih(-2147067746), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ {
            get {
                return GetRessource(StateHolder.iih(-2147067725), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0AMemeIdentifiantChamp1 {
            get {
                return GetRessource(StateHolder.iih(-2147067712), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0AppartientPasAuxBasesSuivantes {
            get {
                return GetRessource(StateHolder.iih(-2147067666), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0Date1Intraduisible {
            get {
                return GetRessource(StateHolder.iih(-2147067876), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0Date1Invalide {
            get {
                return GetRessource(StateHolder.iih(-2147067842), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0IncompatibleExcelFormuleExcelX {
            get {
                return GetRessource(StateHolder.iih(-2147067811), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0IncompatibleSQLFormuleSQLX {
            get {
                return GetRessource(StateHolder.iih(-2147067517), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0Invalide {
            get {
                return GetRessource(StateHolder.iih(-2147067467), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0NaPasIdentifiant {
            get {
                return GetRessource(StateHolder.iih(-2147067443), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0PasDeValeurImpossibleCalculerTaille {
            get {
                return GetRessource(StateHolder.iih(-2147067411), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0ProtegedParExtension1 {
            get {
                return GetRessource(StateHolder.iih(-2147067618), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0UtiliseChampSourceMasqued {
            get {
                return GetRessource(StateHolder.iih(-2147067579), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0UtiliseDesChampsObsoletes {
            get {
                return GetRessource(StateHolder.iih(-2147067540), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ0UtiliseUnOuPlusieursChampsObsoletes {
            get {
                return GetRessource(StateHolder.iih(-2147068265), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ1 {
            get {
                return GetRessource(StateHolder.iih(-2147068224), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champ2 {
            get {
                return GetRessource(StateHolder.iih(-2147068208), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampAgregedX {
            get {
                return GetRessource(StateHolder.iih(-2147068192), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampAgregeSQLNonCalculableSQL {
            get {
                return GetRessource(StateHolder.iih(-2147068167), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampAgregeSQLNonCalculableSQL2 {
            get {
                return GetRessource(StateHolder.iih(-2147068383), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampAppartientPasToutesBases {
            get {
                return GetRessource(StateHolder.iih(-2147068344), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampCalculed {
            get {
                return GetRessource(StateHolder.iih(-2147068303), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampCalculedRequetesDifferentes {
            get {
                return GetRessource(StateHolder.iih(-2147068018), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampClePrimaireValeurNonNulle {
            get {
                return GetRessource(StateHolder.iih(-2147067984), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampDeJointure {
            get {
                return GetRessource(StateHolder.iih(-2147067944), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampDestination {
            get {
                return GetRessource(StateHolder.iih(-2147067917), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampDoitAvoirAuMoinsUnChampSource {
            get {
                return GetRessource(StateHolder.iih(-2147068139), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampDoitPasAvoirAggregation {
            get {
                return GetRessource(StateHolder.iih(-2147068103), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampDoitPasChangerType {
            get {
                return GetRessource(StateHolder.iih(-2147068057), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampFiltred {
            get {
                return GetRessource(StateHolder.iih(-2147068794), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampInitiaux {
            get {
                return GetRessource(StateHolder.iih(-2147068772), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampInterne0UtiliseChampExcel {
            get {
                return GetRessource(StateHolder.iih(-2147068747), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampNeValidePasUnicite {
            get {
                return GetRessource(StateHolder.iih(-2147068707), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampNeValidePasUniciteCle {
            get {
                return GetRessource(StateHolder.iih(-2147068676), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampObsoleteRenduInvisible {
            get {
                return GetRessource(StateHolder.iih(-2147068904), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampPasTypeLocalisation {
            get {
                return GetRessource(StateHolder.iih(-2147068857), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampPasTypeNumerique {
            get {
                return GetRessource(StateHolder.iih(-2147068831), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampReference {
            get {
                return GetRessource(StateHolder.iih(-2147068538), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampRemplacement {
            get {
                return GetRessource(StateHolder.iih(-2147068514), ResourceStrings.iir());
            }
        }
        
        public static string rs_Champs {
            get {
                return GetRessource(StateHolder.iih(-2147068493), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsDeConsolidation {
            get {
                return GetRessource(StateHolder.iih(-2147068477), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsDeLiaison {
            get {
                return GetRessource(StateHolder.iih(-2147068448), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsDestination {
            get {
                return GetRessource(StateHolder.iih(-2147068421), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsDisponibles {
            get {
                return GetRessource(StateHolder.iih(-2147068644), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampSelectionnedParenthese {
            get {
                return GetRessource(StateHolder.iih(-2147068623), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampSeraRenduInvisibleProchaineSynchronisation {
            get {
                return GetRessource(StateHolder.iih(-2147068580), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsEtOuFiltresPresent {
            get {
                return GetRessource(StateHolder.iih(-2147069289), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsInterditFormuleLibelles {
            get {
                return GetRessource(StateHolder.iih(-2147069263), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsInvalides {
            get {
                return GetRessource(StateHolder.iih(-2147069218), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsJointureTypeDifferent {
            get {
                return GetRessource(StateHolder.iih(-2147069199), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampSourceDuChamp0EstObsolete {
            get {
                return GetRessource(StateHolder.iih(-2147069412), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampSQL0UtiliseChampIncompatible {
            get {
                return GetRessource(StateHolder.iih(-2147069372), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsRougePasCorrectementRenseignes {
            get {
                return GetRessource(StateHolder.iih(-2147069335), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsSelectProtegedParExtension0 {
            get {
                return GetRessource(StateHolder.iih(-2147069025), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsSources {
            get {
                return GetRessource(StateHolder.iih(-2147068992), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampsSourcesUtilisedDansTablesModeleConsolided {
            get {
                return GetRessource(StateHolder.iih(-2147068967), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampSubstitutionFacultatif {
            get {
                return GetRessource(StateHolder.iih(-2147069168), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampTableurVisualisationImpossible {
            get {
                return GetRessource(StateHolder.iih(-2147069121), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampTransformed {
            get {
                return GetRessource(StateHolder.iih(-2147069086), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampVerrouillePourETL {
            get {
                return GetRessource(StateHolder.iih(-2147069820), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampXDoitEtreBooleenLigneY {
            get {
                return GetRessource(StateHolder.iih(-2147069788), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampXInexistantDansTableY {
            get {
                return GetRessource(StateHolder.iih(-2147069757), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampXPeutPasEtreVide {
            get {
                return GetRessource(StateHolder.iih(-2147069713), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChampXPeutPasEtreVideLigneY {
            get {
                return GetRessource(StateHolder.iih(-2147069940), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementCheminCenter {
            get {
                return GetRessource(StateHolder.iih(-2147069909), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementChoixRecurenceHeure {
            get {
                return GetRessource(StateHolder.iih(-2147069877), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementCouleurIconeDashboard {
            get {
                return GetRessource(StateHolder.iih(-2147069840), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementDateDebut {
            get {
                return GetRessource(StateHolder.iih(-2147069541), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementDateFin {
            get {
                return GetRessource(StateHolder.iih(-2147069506), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementDAxe {
            get {
                return GetRessource(StateHolder.iih(-2147069485), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementDecalage {
            get {
                return GetRessource(StateHolder.iih(-2147069461), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementDomaineAD {
            get {
                return GetRessource(StateHolder.iih(-2147069681), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementFrequence {
            get {
                return GetRessource(StateHolder.iih(-2147069662), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementJourDuMois {
            get {
                return GetRessource(StateHolder.iih(-2147069631), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementLangueAppliquedApresRedemarage {
            get {
                return GetRessource(StateHolder.iih(-2147069593), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementModeDeSelection {
            get {
                return GetRessource(StateHolder.iih(-2147070319), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementModePlanChampX {
            get {
                return GetRessource(StateHolder.iih(-2147070286), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementOperateurPerteSelection {
            get {
                return GetRessource(StateHolder.iih(-2147070244), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementRecurrence {
            get {
                return GetRessource(StateHolder.iih(-2147070463), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementRecurrenceMois {
            get {
                return GetRessource(StateHolder.iih(-2147070425), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangementRequeteModeleX {
            get {
                return GetRessource(StateHolder.iih(-2147070399), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerBanniere {
            get {
                return GetRessource(StateHolder.iih(-2147070365), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerChampSourceChampConso {
            get {
                return GetRessource(StateHolder.iih(-2147070342), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerChampsSources {
            get {
                return GetRessource(StateHolder.iih(-2147070048), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerChampSupprimeSelection {
            get {
                return GetRessource(StateHolder.iih(-2147070010), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerDeCompte {
            get {
                return GetRessource(StateHolder.iih(-2147069969), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerDUtilisateur {
            get {
                return GetRessource(StateHolder.iih(-2147070202), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerExpediteurDiffusionX {
            get {
                return GetRessource(StateHolder.iih(-2147070171), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerImageBody {
            get {
                return GetRessource(StateHolder.iih(-2147070144), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerImagePage {
            get {
                return GetRessource(StateHolder.iih(-2147070118), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerLaSourceDeLaTable {
            get {
                return GetRessource(StateHolder.iih(-2147070084), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerLaSourcePourChamp0 {
            get {
                return GetRessource(StateHolder.iih(-2147070818), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerLeChampSource {
            get {
                return GetRessource(StateHolder.iih(-2147070789), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerLogo {
            get {
                return GetRessource(StateHolder.iih(-2147070759), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerMasqueAffichage {
            get {
                return GetRessource(StateHolder.iih(-2147070732), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerMasqueAffichagePlusieursChamps {
            get {
                return GetRessource(StateHolder.iih(-2147070956), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerOperateurANDOR {
            get {
                return GetRessource(StateHolder.iih(-2147070907), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerQualification {
            get {
                return GetRessource(StateHolder.iih(-2147070886), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerQualificationChamps {
            get {
                return GetRessource(StateHolder.iih(-2147070856), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerSource {
            get {
                return GetRessource(StateHolder.iih(-2147070556), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerSourceDuChamp {
            get {
                return GetRessource(StateHolder.iih(-2147070531), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerTableXenY {
            get {
                return GetRessource(StateHolder.iih(-2147070509), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerTaillePolice {
            get {
                return GetRessource(StateHolder.iih(-2147070475), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerTri {
            get {
                return GetRessource(StateHolder.iih(-2147070712), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerTypeChamp {
            get {
                return GetRessource(StateHolder.iih(-2147070684), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerTypePlusieursChamps {
            get {
                return GetRessource(StateHolder.iih(-2147070658), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangerTypeReport {
            get {
                return GetRessource(StateHolder.iih(-2147070630), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChangezCompte {
            get {
                return GetRessource(StateHolder.iih(-2147070593), ResourceStrings.iir());
            }
        }
        
        public static string rs_Chaque {
            get {
                return GetRessource(StateHolder.iih(-2147071340), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChaqueLiaisonDoitAvoirNomUnique {
            get {
                return GetRessource(StateHolder.iih(-2147071324), ResourceStrings.iir());
            }
        }
        
        public static string rs_Chargement {
            get {
                return GetRessource(StateHolder.iih(-2147071281), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementAnnuleParUtilisateur {
            get {
                return GetRessource(StateHolder.iih(-2147071269), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementApercuEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147071485), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementClasseurEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147071454), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementCompteEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147071409), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementDonneesEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147071378), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementDroitsAcces {
            get {
                return GetRessource(StateHolder.iih(-2147071096), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147071063), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementFluxRSS {
            get {
                return GetRessource(StateHolder.iih(-2147071038), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementGestionUtilisateurs {
            get {
                return GetRessource(StateHolder.iih(-2147071001), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementHistoriqueEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147071220), ResourceStrings.iir());
            }
        }
        
        public static string rs_ChargementInformationsADEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147071189), ResourceStrings.iir());
            }
        }
    }
}
