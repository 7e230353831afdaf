namespace MyTranslation.FW {
    public static partial class Traduction {
        public static string rs_EnHaut {
            get {
                return GetRessource(StateHolder.iih(-2147010680), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnHautADroite {
            get {
                return GetRessource(StateHolder.iih(-2147010664), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnHautAGauche {
            get {
                return GetRessource(StateHolder.iih(-2147010639), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnHautAuCentre {
            get {
                return GetRessource(StateHolder.iih(-2147010610), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnLigne {
            get {
                return GetRessource(StateHolder.iih(-2147010586), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnPause {
            get {
                return GetRessource(StateHolder.iih(-2147010575), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrementCondition {
            get {
                return GetRessource(StateHolder.iih(-2147010816), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrementDuFichierPourAnnulerRetablir {
            get {
                return GetRessource(StateHolder.iih(-2147010781), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrementFichier {
            get {
                return GetRessource(StateHolder.iih(-2147010721), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrementFichierCours {
            get {
                return GetRessource(StateHolder.iih(-2147010692), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrementTelbeZaFreemium {
            get {
                return GetRessource(StateHolder.iih(-2147011432), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrementProjetEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147011392), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrementSource {
            get {
                return GetRessource(StateHolder.iih(-2147011345), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrementTermine {
            get {
                return GetRessource(StateHolder.iih(-2147011571), ResourceStrings.iir());
            }
        }
        
        public static string rs_Enregistrer {
            get {
                return GetRessource(StateHolder.iih(-2147011550), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerEnvironnement {
            get {
                return GetRessource(StateHolder.iih(-2147011527), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerEtFermer {
            get {
                return GetRessource(StateHolder.iih(-2147011493), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerFichierProjet {
            get {
                return GetRessource(StateHolder.iih(-2147011458), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerLeProjet {
            get {
                return GetRessource(StateHolder.iih(-2147011176), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerLeProjetCtrlS {
            get {
                return GetRessource(StateHolder.iih(-2147011137), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerLesLogs {
            get {
                return GetRessource(StateHolder.iih(-2147011111), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerModifications {
            get {
                return GetRessource(StateHolder.iih(-2147011075), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerProjetCourant {
            get {
                return GetRessource(StateHolder.iih(-2147011297), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerSous {
            get {
                return GetRessource(StateHolder.iih(-2147011271), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnregistrerTravail {
            get {
                return GetRessource(StateHolder.iih(-2147011248), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnSavoirPlus {
            get {
                return GetRessource(StateHolder.iih(-2147011212), ResourceStrings.iir());
            }
        }
        
        public static string rs_Enseignement {
            get {
                return GetRessource(StateHolder.iih(-2147011966), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnTCDAgregatoinPasPossible {
            get {
                return GetRessource(StateHolder.iih(-2147011944), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnTCDTotalPasAGauche {
            get {
                return GetRessource(StateHolder.iih(-2147011900), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnTCDTotalPasEnHaut {
            get {
                return GetRessource(StateHolder.iih(-2147011878), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnTCDUnTypeDeCalcul {
            get {
                return GetRessource(StateHolder.iih(-2147011847), ResourceStrings.iir());
            }
        }
        
        public static string rs_Entete {
            get {
                return GetRessource(StateHolder.iih(-2147012068), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnteteColonneXYCorrespondPasACleAttendueZ {
            get {
                return GetRessource(StateHolder.iih(-2147012052), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnteteImportIncorrecte {
            get {
                return GetRessource(StateHolder.iih(-2147012007), ResourceStrings.iir());
            }
        }
        
        public static string rs_Entier {
            get {
                return GetRessource(StateHolder.iih(-2147011975), ResourceStrings.iir());
            }
        }
        
        public static string rs_EntierFormuleExcel {
            get {
                return GetRessource(StateHolder.iih(-2147011703), ResourceStrings.iir());
            }
        }
        
        public static string rs_EntierZone {
            get {
                return GetRessource(StateHolder.iih(-2147011667), ResourceStrings.iir());
            }
        }
        
        public static string rs_Entre {
            get {
                return GetRessource(StateHolder.iih(-2147011655), ResourceStrings.iir());
            }
        }
        
        public static string rs_EntrerFiltreDansGroupe {
            get {
                return GetRessource(StateHolder.iih(-2147011634), ResourceStrings.iir());
            }
        }
        
        public static string rs_EntrerFiltreDansGroupeDessous {
            get {
                return GetRessource(StateHolder.iih(-2147011602), ResourceStrings.iir());
            }
        }
        
        public static string rs_EntrerFiltreDansGroupeDessus {
            get {
                return GetRessource(StateHolder.iih(-2147011817), ResourceStrings.iir());
            }
        }
        
        public static string rs_EntrerLogin {
            get {
                return GetRessource(StateHolder.iih(-2147011779), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumActionNonConformeLigneIgnoree {
            get {
                return GetRessource(StateHolder.iih(-2147011768), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ActCRM {
            get {
                return GetRessource(StateHolder.iih(-2147011715), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AcumaticaERP {
            get {
                return GetRessource(StateHolder.iih(-2147012452), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AdobeAnalytics {
            get {
                return GetRessource(StateHolder.iih(-2147012411), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ADP {
            get {
                return GetRessource(StateHolder.iih(-2147012372), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Airtable {
            get {
                return GetRessource(StateHolder.iih(-2147012606), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AmazonAthena {
            get {
                return GetRessource(StateHolder.iih(-2147012561), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AmazonDynamoDB {
            get {
                return GetRessource(StateHolder.iih(-2147012524), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AmazonMarketplace {
            get {
                return GetRessource(StateHolder.iih(-2147012481), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AmazonRedshift {
            get {
                return GetRessource(StateHolder.iih(-2147012189), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AmazonS3 {
            get {
                return GetRessource(StateHolder.iih(-2147012150), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ApacheCassandra {
            get {
                return GetRessource(StateHolder.iih(-2147012105), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ApacheHive {
            get {
                return GetRessource(StateHolder.iih(-2147012327), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ApacheImpala {
            get {
                return GetRessource(StateHolder.iih(-2147012284), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ApacheKafka {
            get {
                return GetRessource(StateHolder.iih(-2147012243), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ApacheSparkSQL {
            get {
                return GetRessource(StateHolder.iih(-2147012981), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Asana {
            get {
                return GetRessource(StateHolder.iih(-2147012942), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AtlassianConfluence {
            get {
                return GetRessource(StateHolder.iih(-2147012910), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AtlassianJira {
            get {
                return GetRessource(StateHolder.iih(-2147013120), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AtlassianJiraServiceDesk {
            get {
                return GetRessource(StateHolder.iih(-2147013080), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AzureAnalysisServices {
            get {
                return GetRessource(StateHolder.iih(-2147013019), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AzureCosmosDB {
            get {
                return GetRessource(StateHolder.iih(-2147012715), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AzureDevOps {
            get {
                return GetRessource(StateHolder.iih(-2147012675), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AzureSynapse {
            get {
                return GetRessource(StateHolder.iih(-2147012645), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_AzureTableStorage {
            get {
                return GetRessource(StateHolder.iih(-2147012864), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Backlog {
            get {
                return GetRessource(StateHolder.iih(-2147012812), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_BigCommerce {
            get {
                return GetRessource(StateHolder.iih(-2147012778), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_BingAds {
            get {
                return GetRessource(StateHolder.iih(-2147012740), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_BullhornCRM {
            get {
                return GetRessource(StateHolder.iih(-2147013474), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_CockroachDB {
            get {
                return GetRessource(StateHolder.iih(-2147013436), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ConnexionActiveDirectory {
            get {
                return GetRessource(StateHolder.iih(-2147013406), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_CouchBase {
            get {
                return GetRessource(StateHolder.iih(-2147013601), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_CsvTsvFiles {
            get {
                return GetRessource(StateHolder.iih(-2147013573), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Databricks {
            get {
                return GetRessource(StateHolder.iih(-2147013535), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Dynamics365BusinessCentral {
            get {
                return GetRessource(StateHolder.iih(-2147013236), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Elasticsearch {
            get {
                return GetRessource(StateHolder.iih(-2147013189), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ExactOnline {
            get {
                return GetRessource(StateHolder.iih(-2147013149), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Facebook {
            get {
                return GetRessource(StateHolder.iih(-2147013367), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_FacebookAds {
            get {
                return GetRessource(StateHolder.iih(-2147013334), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_FHIR {
            get {
                return GetRessource(StateHolder.iih(-2147013296), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_FreshBooks {
            get {
                return GetRessource(StateHolder.iih(-2147013263), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Freshdesk {
            get {
                return GetRessource(StateHolder.iih(-2147013988), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Gmail {
            get {
                return GetRessource(StateHolder.iih(-2147013960), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_GoogleAds {
            get {
                return GetRessource(StateHolder.iih(-2147013928), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_GoogleAlloyDB {
            get {
                return GetRessource(StateHolder.iih(-2147014140), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_GoogleAnalytics {
            get {
                return GetRessource(StateHolder.iih(-2147014100), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_GoogleBigQuery {
            get {
                return GetRessource(StateHolder.iih(-2147014058), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_GoogleCalendar {
            get {
                return GetRessource(StateHolder.iih(-2147014023), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_GoogleContacts {
            get {
                return GetRessource(StateHolder.iih(-2147013728), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_GoogleDirectory {
            get {
                return GetRessource(StateHolder.iih(-2147013685), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_GoogleSheets {
            get {
                return GetRessource(StateHolder.iih(-2147013636), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_GraphQL {
            get {
                return GetRessource(StateHolder.iih(-2147013851), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_HCLDomino {
            get {
                return GetRessource(StateHolder.iih(-2147013817), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_HubSpot {
            get {
                return GetRessource(StateHolder.iih(-2147013789), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_IBMCloudant {
            get {
                return GetRessource(StateHolder.iih(-2147014515), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_IBMInformix {
            get {
                return GetRessource(StateHolder.iih(-2147014485), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Instagram {
            get {
                return GetRessource(StateHolder.iih(-2147014447), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Kintone {
            get {
                return GetRessource(StateHolder.iih(-2147014403), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_LinkedIn {
            get {
                return GetRessource(StateHolder.iih(-2147014625), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_LinkedInAds {
            get {
                return GetRessource(StateHolder.iih(-2147014600), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Magento {
            get {
                return GetRessource(StateHolder.iih(-2147014554), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MailChimp {
            get {
                return GetRessource(StateHolder.iih(-2147014272), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Marketo {
            get {
                return GetRessource(StateHolder.iih(-2147014228), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftDataverse {
            get {
                return GetRessource(StateHolder.iih(-2147014194), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftDynamics365 {
            get {
                return GetRessource(StateHolder.iih(-2147014147), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftDynamicsCRM {
            get {
                return GetRessource(StateHolder.iih(-2147014366), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftExcelOnline {
            get {
                return GetRessource(StateHolder.iih(-2147014317), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftExchange {
            get {
                return GetRessource(StateHolder.iih(-2147015040), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftOffice365 {
            get {
                return GetRessource(StateHolder.iih(-2147014988), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftOneNote {
            get {
                return GetRessource(StateHolder.iih(-2147014949), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftProject {
            get {
                return GetRessource(StateHolder.iih(-2147015156), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftSharePoint {
            get {
                return GetRessource(StateHolder.iih(-2147015119), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftSQLServer {
            get {
                return GetRessource(StateHolder.iih(-2147015065), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MicrosoftTeams {
            get {
                return GetRessource(StateHolder.iih(-2147014774), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Monday {
            get {
                return GetRessource(StateHolder.iih(-2147014723), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MoneyForwardExpense {
            get {
                return GetRessource(StateHolder.iih(-2147014692), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MongoDB {
            get {
                return GetRessource(StateHolder.iih(-2147014910), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MYOBAccountRight {
            get {
                return GetRessource(StateHolder.iih(-2147014868), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_MySQL {
            get {
                return GetRessource(StateHolder.iih(-2147014831), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_NetSuite {
            get {
                return GetRessource(StateHolder.iih(-2147014799), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_OData {
            get {
                return GetRessource(StateHolder.iih(-2147015534), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Odoo {
            get {
                return GetRessource(StateHolder.iih(-2147015502), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_OracleEloqua {
            get {
                return GetRessource(StateHolder.iih(-2147015469), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_OracleHCMCloud {
            get {
                return GetRessource(StateHolder.iih(-2147015432), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_OracleSales {
            get {
                return GetRessource(StateHolder.iih(-2147015645), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_OracleSCM {
            get {
                return GetRessource(StateHolder.iih(-2147015607), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_OracleServiceCloud {
            get {
                return GetRessource(StateHolder.iih(-2147015563), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Paylocity {
            get {
                return GetRessource(StateHolder.iih(-2147015272), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_PayPal {
            get {
                return GetRessource(StateHolder.iih(-2147015228), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_PCASales {
            get {
                return GetRessource(StateHolder.iih(-2147015193), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_PostgreSQL {
            get {
                return GetRessource(StateHolder.iih(-2147015424), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_PowerBIXMLA {
            get {
                return GetRessource(StateHolder.iih(-2147015377), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Presto {
            get {
                return GetRessource(StateHolder.iih(-2147015339), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_QuickBooksOnline {
            get {
                return GetRessource(StateHolder.iih(-2147015308), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Redis {
            get {
                return GetRessource(StateHolder.iih(-2147016039), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SageBusinessCloudAccounting {
            get {
                return GetRessource(StateHolder.iih(-2147016007), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SageIntacct {
            get {
                return GetRessource(StateHolder.iih(-2147015945), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SalesForceAndForce {
            get {
                return GetRessource(StateHolder.iih(-2147016163), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SalesforceMarketingCloud {
            get {
                return GetRessource(StateHolder.iih(-2147016128), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SalesforcePardot {
            get {
                return GetRessource(StateHolder.iih(-2147016067), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SAPBusinessByDesign {
            get {
                return GetRessource(StateHolder.iih(-2147015770), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SAPBusinessOne {
            get {
                return GetRessource(StateHolder.iih(-2147015724), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SAPConcur {
            get {
                return GetRessource(StateHolder.iih(-2147015681), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SAPHana {
            get {
                return GetRessource(StateHolder.iih(-2147015909), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SAPHybrisC4C {
            get {
                return GetRessource(StateHolder.iih(-2147015867), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SAPSuccessFactors {
            get {
                return GetRessource(StateHolder.iih(-2147015838), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SendGrid {
            get {
                return GetRessource(StateHolder.iih(-2147016554), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ServiceNow {
            get {
                return GetRessource(StateHolder.iih(-2147016525), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Shopify {
            get {
                return GetRessource(StateHolder.iih(-2147016482), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SingleStore {
            get {
                return GetRessource(StateHolder.iih(-2147016456), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Smaregi {
            get {
                return GetRessource(StateHolder.iih(-2147016666), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Smartsheet {
            get {
                return GetRessource(StateHolder.iih(-2147016640), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SnapchatAds {
            get {
                return GetRessource(StateHolder.iih(-2147016593), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Snowflake {
            get {
                return GetRessource(StateHolder.iih(-2147016299), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Splunk {
            get {
                return GetRessource(StateHolder.iih(-2147016271), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Square {
            get {
                return GetRessource(StateHolder.iih(-2147016240), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Stripe {
            get {
                return GetRessource(StateHolder.iih(-2147016205), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SugarCRM {
            get {
                return GetRessource(StateHolder.iih(-2147016430), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_SurveyMonkey {
            get {
                return GetRessource(StateHolder.iih(-2147016385), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_TableauCRMAnalytics {
            get {
                return GetRessource(StateHolder.iih(-2147016348), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Trello {
            get {
                return GetRessource(StateHolder.iih(-2147017078), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Twilio {
            get {
                return GetRessource(StateHolder.iih(-2147017035), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Twitter {
            get {
                return GetRessource(StateHolder.iih(-2147017004), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_TwitterAds {
            get {
                return GetRessource(StateHolder.iih(-2147016970), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_VeevaVault {
            get {
                return GetRessource(StateHolder.iih(-2147017187), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_WooCommerce {
            get {
                return GetRessource(StateHolder.iih(-2147017160), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_WordPress {
            get {
                return GetRessource(StateHolder.iih(-2147017114), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_WorkDay {
            get {
                return GetRessource(StateHolder.iih(-2147016830), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_XeroAccounting {
            get {
                return GetRessource(StateHolder.iih(-2147016788), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_XeroWorkflowMax {
            get {
                return GetRessource(StateHolder.iih(-2147016745), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Yahoo {
            get {
                return GetRessource(StateHolder.iih(-2147016711), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Zendesk {
            get {
                return GetRessource(StateHolder.iih(-2147016935), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ZohoBooks {
            get {
                return GetRessource(StateHolder.iih(-2147016901), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_ZohoCRM {
            get {
                return GetRessource(StateHolder.iih(-2147016857), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnumConnectCloud_Zuora {
            get {
                return GetRessource(StateHolder.iih(-2147017599), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvironnementBE {
            get {
                return GetRessource(StateHolder.iih(-2147017567), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoiDeLaDiffusion {
            get {
                return GetRessource(StateHolder.iih(-2147017544), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoiDesInformationsAuServeur {
            get {
                return GetRessource(StateHolder.iih(-2147017508), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoieMailLorsValidation {
            get {
                return GetRessource(StateHolder.iih(-2147017723), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoiEmailTest {
            get {
                return GetRessource(StateHolder.iih(-2147017689), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoiEnCours {
            get {
                return GetRessource(StateHolder.iih(-2147017665), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoiFichiersAXOK {
            get {
                return GetRessource(StateHolder.iih(-2147017643), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoiFichierSourceSurServeur {
            get {
                return GetRessource(StateHolder.iih(-2147017618), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoiXY {
            get {
                return GetRessource(StateHolder.iih(-2147017324), ResourceStrings.iir());
            }
        }
        
        public static string rs_Envoyer {
            get {
                return GetRessource(StateHolder.iih(-2147017305), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoyerEmailAuxDestinataires {
            get {
                return GetRessource(StateHolder.iih(-2147017290), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoyerEmailInfoDestinatairesDiffusion {
            get {
                return GetRessource(StateHolder.iih(-2147017252), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoyerEmailSiErreur {
            get {
                return GetRessource(StateHolder.iih(-2147017460), ResourceStrings.iir());
            }
        }
        
        public static string rs_EnvoyerLesDiffusions {
            get {
                return GetRessource(StateHolder.iih(-2147017438), ResourceStrings.iir());
            }
        }
        
        public static string rs_Erreur {
            get {
                return GetRessource(StateHolder.iih(-2147017408), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurAcquisitionDuTokenSilencieusement {
            get {
                return GetRessource(StateHolder.iih(-2147017392), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurActualisationTokenDeLaConnexion0 {
            get {
                return GetRessource(StateHolder.iih(-2147018109), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurADDomaine {
            get {
                return GetRessource(StateHolder.iih(-2147018061), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurADRecuperationInfo0 {
            get {
                return GetRessource(StateHolder.iih(-2147018038), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurADRecuperationUtilisateurFromGroupe0 {
            get {
                return GetRessource(StateHolder.iih(-2147017993), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurAppelEmbeddedAutorise {
            get {
                return GetRessource(StateHolder.iih(-2147018205), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurAppelEmbeddedEffectue {
            get {
                return GetRessource(StateHolder.iih(-2147018162), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurAuthentificationRafraichissementTokenDuDrive01 {
            get {
                return GetRessource(StateHolder.iih(-2147018123), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurBackupMySystem {
            get {
                return GetRessource(StateHolder.iih(-2147017813), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurCacheMoteur {
            get {
                return GetRessource(StateHolder.iih(-2147017783), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurCertificatSSLConfigureEmpecheDemarrageDuService {
            get {
                return GetRessource(StateHolder.iih(-2147017758), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurChampNeValidePasSaFormuleQualite {
            get {
                return GetRessource(StateHolder.iih(-2147017949), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurChampNeValidePasSaFormuleQualiteCle {
            get {
                return GetRessource(StateHolder.iih(-2147017901), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurCheminOuAuthCDataVeuillezVerifierParams {
            get {
                return GetRessource(StateHolder.iih(-2147018612), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurCommunicationServeurWebAuthentificationUrlCorrecteDetails0 {
            get {
                return GetRessource(StateHolder.iih(-2147018555), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurComuneSSL {
            get {
                return GetRessource(StateHolder.iih(-2147018737), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurConfigurationCsv {
            get {
                return GetRessource(StateHolder.iih(-2147018714), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurConnexionRestCDataGeneric {
            get {
                return GetRessource(StateHolder.iih(-2147018682), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurCreationBaseAudit {
            get {
                return GetRessource(StateHolder.iih(-2147018647), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurCreationBaseDiffusion {
            get {
                return GetRessource(StateHolder.iih(-2147018360), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurCumul {
            get {
                return GetRessource(StateHolder.iih(-2147018313), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurDeCommunicationProduiteAvecPortailRO {
            get {
                return GetRessource(StateHolder.iih(-2147018302), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurDeConnexion {
            get {
                return GetRessource(StateHolder.iih(-2147018242), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurDecryptageTokenCorrompuAuthentifiezPourCorrigerCeProbleme {
            get {
                return GetRessource(StateHolder.iih(-2147018477), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurDeLicence {
            get {
                return GetRessource(StateHolder.iih(-2147018406), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurDiffusionFichier {
            get {
                return GetRessource(StateHolder.iih(-2147018371), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurEditerRsdSansComplementURL {
            get {
                return GetRessource(StateHolder.iih(-2147019107), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurEnregistrmentDateExecutionProgrammation {
            get {
                return GetRessource(StateHolder.iih(-2147019065), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurEnvoiEmail {
            get {
                return GetRessource(StateHolder.iih(-2147019012), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurFiltreZone {
            get {
                return GetRessource(StateHolder.iih(-2147019242), ResourceStrings.iir());
            }
        }
        
        public static string rs_ErreurFournisseurIdentiteLorsRecuperationGroupes {
            get {
                return GetRessource(StateHolder.iih(-2147019224), ResourceStrings.iir());
            }
        }
    }
}
