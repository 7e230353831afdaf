/*
 * Supplies the cloud connection kinds that are offered for selection, and a translated label for
 * any kind. GetTypesConnexionsVM walks every value of EnumTypeConnexionConnectCloud and drops
 * three of them, while GetLibelle maps a single value to a Traduction string through one switch.
 * Both methods read only the enum and Traduction, keep no state and can be called in any order. A
 * new enum member appears in the list as soon as it is added, but GetLibelle throws for it until a
 * matching arm is written, so the two methods must be updated together.
 */
using MyTranslation.FW;
using System;
using System.Collections.Generic;

namespace MyDatabase.Interface.MyEnum
{
    public static partial class TypeConnexionConnectCloudVMHelper
    {

        /// <summary>
        /// This is a lazy iterator: nothing runs until the sequence is enumerated, and each new
        /// enumeration calls Enum.GetValues again. The order is the one Enum.GetValues returns,
        /// which follows the members' underlying values and not the order of the switch in
        /// GetLibelle. For example, if the enum held only Undefined, ADP and ActCRM, the sequence
        /// would contain ADP alone.
        /// </summary>
        public static IEnumerable<EnumTypeConnexionConnectCloud> GetTypesConnexionsVM()
        {
            // Enum.GetValues returns an untyped Array. The typed foreach variable casts each
            // element back to EnumTypeConnexionConnectCloud, which succeeds because every element
            // is of that enum type.
            foreach (EnumTypeConnexionConnectCloud typeConnexion in Enum.GetValues(typeof(EnumTypeConnexionConnectCloud)))
            {
                // Excludes Undefined, ActiveDirectory and ActCRM. Equals compares by value here,
                // just as == would. All three still have arms in GetLibelle, so a value that was
                // stored earlier can still be shown even though it is no longer offered. Excluding
                // another kind means adding a clause to this condition.
                if(EnumTypeConnexionConnectCloud.Undefined.Equals(typeConnexion) || 
                    EnumTypeConnexionConnectCloud.ActiveDirectory.Equals(typeConnexion) ||
                    EnumTypeConnexionConnectCloud.ActCRM.Equals(typeConnexion) )
                {
                    // An excluded value is skipped outright; no placeholder takes its place in the
                    // sequence.
                    continue;
                }

                // Values are handed back one at a time. A caller that stops early, for example
                // with First(), leaves the remaining values unvisited.
                yield return typeConnexion;
            }
        }

        /// <summary>
        /// An extension method, called as value.GetLibelle(). Each arm reads its Traduction
        /// property at call time, and nothing is cached here. Several resource names do not mirror
        /// the member name, for example Couchbase maps to rs_EnumConnectCloud_CouchBase, Workday to
        /// rs_EnumConnectCloud_WorkDay and ActiveDirectory to
        /// rs_EnumConnectCloud_ConnexionActiveDirectory, so the mapping cannot be derived from
        /// member names and has to be kept by hand.
        /// </summary>
        public static string GetLibelle(this EnumTypeConnexionConnectCloud typeConnexion)
        {
            // Each arm is a constant pattern, so the arms can sit in any order, and a second arm
            // for the same member is rejected at compile time. Undefined gets its own label rather
            // than falling through. A member with no arm, or an integer cast to the enum that
            // matches no listed member, reaches the discard and raises
            // ArgumentOutOfRangeException. That exception carries the parameter name and the
            // offending value, with a null message.
            return typeConnexion switch
            {
                EnumTypeConnexionConnectCloud.Undefined => Traduction.rs_Undefined,
                EnumTypeConnexionConnectCloud.ADP => Traduction.rs_EnumConnectCloud_ADP,
                EnumTypeConnexionConnectCloud.ActCRM => Traduction.rs_EnumConnectCloud_ActCRM,
                EnumTypeConnexionConnectCloud.ActiveDirectory => Traduction.rs_EnumConnectCloud_ConnexionActiveDirectory,
                EnumTypeConnexionConnectCloud.AcumaticaERP => Traduction.rs_EnumConnectCloud_AcumaticaERP,
                EnumTypeConnexionConnectCloud.AdobeAnalytics => Traduction.rs_EnumConnectCloud_AdobeAnalytics,
                EnumTypeConnexionConnectCloud.Airtable => Traduction.rs_EnumConnectCloud_Airtable,
                EnumTypeConnexionConnectCloud.AmazonAthena => Traduction.rs_EnumConnectCloud_AmazonAthena,
                EnumTypeConnexionConnectCloud.AmazonDynamoDB => Traduction.rs_EnumConnectCloud_AmazonDynamoDB,
                EnumTypeConnexionConnectCloud.AmazonMarketplace => Traduction.rs_EnumConnectCloud_AmazonMarketplace,
                EnumTypeConnexionConnectCloud.AmazonRedshift => Traduction.rs_EnumConnectCloud_AmazonRedshift,
                EnumTypeConnexionConnectCloud.AmazonS3 => Traduction.rs_EnumConnectCloud_AmazonS3,
                EnumTypeConnexionConnectCloud.ApacheCassandra => Traduction.rs_EnumConnectCloud_ApacheCassandra,
                EnumTypeConnexionConnectCloud.ApacheHive => Traduction.rs_EnumConnectCloud_ApacheHive,
                EnumTypeConnexionConnectCloud.ApacheImpala => Traduction.rs_EnumConnectCloud_ApacheImpala,
                EnumTypeConnexionConnectCloud.ApacheKafka => Traduction.rs_EnumConnectCloud_ApacheKafka,
                EnumTypeConnexionConnectCloud.ApacheSparkSQL => Traduction.rs_EnumConnectCloud_ApacheSparkSQL,
                EnumTypeConnexionConnectCloud.Asana => Traduction.rs_EnumConnectCloud_Asana,
                EnumTypeConnexionConnectCloud.AtlassianConfluence => Traduction.rs_EnumConnectCloud_AtlassianConfluence,
                EnumTypeConnexionConnectCloud.AtlassianJira => Traduction.rs_EnumConnectCloud_AtlassianJira,
                EnumTypeConnexionConnectCloud.AtlassianJiraServiceDesk => Traduction.rs_EnumConnectCloud_AtlassianJiraServiceDesk,
                EnumTypeConnexionConnectCloud.AzureAnalysisServices => Traduction.rs_EnumConnectCloud_AzureAnalysisServices,
                EnumTypeConnexionConnectCloud.AzureCosmosDB => Traduction.rs_EnumConnectCloud_AzureCosmosDB,
                EnumTypeConnexionConnectCloud.AzureDevOps => Traduction.rs_EnumConnectCloud_AzureDevOps,
                EnumTypeConnexionConnectCloud.AzureSynapse => Traduction.rs_EnumConnectCloud_AzureSynapse,
                EnumTypeConnexionConnectCloud.AzureTableStorage => Traduction.rs_EnumConnectCloud_AzureTableStorage,
                EnumTypeConnexionConnectCloud.Backlog => Traduction.rs_EnumConnectCloud_Backlog,
                EnumTypeConnexionConnectCloud.BigCommerce => Traduction.rs_EnumConnectCloud_BigCommerce,
                EnumTypeConnexionConnectCloud.BingAds => Traduction.rs_EnumConnectCloud_BingAds,
                EnumTypeConnexionConnectCloud.BullhornCRM => Traduction.rs_EnumConnectCloud_BullhornCRM,
                EnumTypeConnexionConnectCloud.CsvTsvFiles => Traduction.rs_EnumConnectCloud_CsvTsvFiles,
                EnumTypeConnexionConnectCloud.CockroachDB => Traduction.rs_EnumConnectCloud_CockroachDB,
                EnumTypeConnexionConnectCloud.Couchbase => Traduction.rs_EnumConnectCloud_CouchBase,
                EnumTypeConnexionConnectCloud.Databricks => Traduction.rs_EnumConnectCloud_Databricks,
                EnumTypeConnexionConnectCloud.Dynamics365BusinessCentral => Traduction.rs_EnumConnectCloud_Dynamics365BusinessCentral,
                EnumTypeConnexionConnectCloud.Elasticsearch => Traduction.rs_EnumConnectCloud_Elasticsearch,
                EnumTypeConnexionConnectCloud.ExactOnline => Traduction.rs_EnumConnectCloud_ExactOnline,
                EnumTypeConnexionConnectCloud.FHIR => Traduction.rs_EnumConnectCloud_FHIR,
                EnumTypeConnexionConnectCloud.Facebook => Traduction.rs_EnumConnectCloud_Facebook,
                EnumTypeConnexionConnectCloud.FacebookAds => Traduction.rs_EnumConnectCloud_FacebookAds,
                EnumTypeConnexionConnectCloud.FreshBooks => Traduction.rs_EnumConnectCloud_FreshBooks,
                EnumTypeConnexionConnectCloud.Freshdesk => Traduction.rs_EnumConnectCloud_Freshdesk,
                EnumTypeConnexionConnectCloud.Gmail => Traduction.rs_EnumConnectCloud_Gmail,
                EnumTypeConnexionConnectCloud.GoogleAds => Traduction.rs_EnumConnectCloud_GoogleAds,
                EnumTypeConnexionConnectCloud.GoogleAlloyDB => Traduction.rs_EnumConnectCloud_GoogleAlloyDB,
                EnumTypeConnexionConnectCloud.GoogleAnalytics => Traduction.rs_EnumConnectCloud_GoogleAnalytics,
                EnumTypeConnexionConnectCloud.GoogleBigQuery => Traduction.rs_EnumConnectCloud_GoogleBigQuery,
                EnumTypeConnexionConnectCloud.GoogleCalendar => Traduction.rs_EnumConnectCloud_GoogleCalendar,
                EnumTypeConnexionConnectCloud.GoogleContacts => Traduction.rs_EnumConnectCloud_GoogleContacts,
                EnumTypeConnexionConnectCloud.GoogleDirectory => Traduction.rs_EnumConnectCloud_GoogleDirectory,
                EnumTypeConnexionConnectCloud.GoogleSheets => Traduction.rs_EnumConnectCloud_GoogleSheets,
                EnumTypeConnexionConnectCloud.GraphQL => Traduction.rs_EnumConnectCloud_GraphQL,
                EnumTypeConnexionConnectCloud.HCLDomino => Traduction.rs_EnumConnectCloud_HCLDomino,
                EnumTypeConnexionConnectCloud.HubSpot => Traduction.rs_EnumConnectCloud_HubSpot,
                EnumTypeConnexionConnectCloud.IBMCloudant => Traduction.rs_EnumConnectCloud_IBMCloudant,
                EnumTypeConnexionConnectCloud.IBMInformix => Traduction.rs_EnumConnectCloud_IBMInformix,
                EnumTypeConnexionConnectCloud.Instagram => Traduction.rs_EnumConnectCloud_Instagram,
                EnumTypeConnexionConnectCloud.Kintone => Traduction.rs_EnumConnectCloud_Kintone,
                EnumTypeConnexionConnectCloud.LinkedIn => Traduction.rs_EnumConnectCloud_LinkedIn,
                EnumTypeConnexionConnectCloud.LinkedInAds => Traduction.rs_EnumConnectCloud_LinkedInAds,
                EnumTypeConnexionConnectCloud.MYOBAccountRight => Traduction.rs_EnumConnectCloud_MYOBAccountRight,
                EnumTypeConnexionConnectCloud.Magento => Traduction.rs_EnumConnectCloud_Magento,
                EnumTypeConnexionConnectCloud.MailChimp => Traduction.rs_EnumConnectCloud_MailChimp,
                EnumTypeConnexionConnectCloud.Marketo => Traduction.rs_EnumConnectCloud_Marketo,
                EnumTypeConnexionConnectCloud.MicrosoftDataverse => Traduction.rs_EnumConnectCloud_MicrosoftDataverse,
                EnumTypeConnexionConnectCloud.MicrosoftDynamics365 => Traduction.rs_EnumConnectCloud_MicrosoftDynamics365,
                EnumTypeConnexionConnectCloud.MicrosoftDynamicsCRM => Traduction.rs_EnumConnectCloud_MicrosoftDynamicsCRM,
                EnumTypeConnexionConnectCloud.MicrosoftExcelOnline => Traduction.rs_EnumConnectCloud_MicrosoftExcelOnline,
                EnumTypeConnexionConnectCloud.MicrosoftExchange => Traduction.rs_EnumConnectCloud_MicrosoftExchange,
                EnumTypeConnexionConnectCloud.MicrosoftOffice365 => Traduction.rs_EnumConnectCloud_MicrosoftOffice365,
                EnumTypeConnexionConnectCloud.MicrosoftOneNote => Traduction.rs_EnumConnectCloud_MicrosoftOneNote,
                EnumTypeConnexionConnectCloud.MicrosoftProject => Traduction.rs_EnumConnectCloud_MicrosoftProject,
                EnumTypeConnexionConnectCloud.MicrosoftSQLServer => Traduction.rs_EnumConnectCloud_MicrosoftSQLServer,
                EnumTypeConnexionConnectCloud.MicrosoftSharePoint => Traduction.rs_EnumConnectCloud_MicrosoftSharePoint,
                EnumTypeConnexionConnectCloud.MicrosoftTeams => Traduction.rs_EnumConnectCloud_MicrosoftTeams,
                EnumTypeConnexionConnectCloud.Monday => Traduction.rs_EnumConnectCloud_Monday,
                EnumTypeConnexionConnectCloud.MoneyForwardExpense => Traduction.rs_EnumConnectCloud_MoneyForwardExpense,
                EnumTypeConnexionConnectCloud.MongoDB => Traduction.rs_EnumConnectCloud_MongoDB,
                EnumTypeConnexionConnectCloud.MySQL => Traduction.rs_EnumConnectCloud_MySQL,
                EnumTypeConnexionConnectCloud.NetSuite => Traduction.rs_EnumConnectCloud_NetSuite,
                EnumTypeConnexionConnectCloud.OData => Traduction.rs_EnumConnectCloud_OData,
                EnumTypeConnexionConnectCloud.Odoo => Traduction.rs_EnumConnectCloud_Odoo,
                EnumTypeConnexionConnectCloud.OracleEloqua => Traduction.rs_EnumConnectCloud_OracleEloqua,
                EnumTypeConnexionConnectCloud.OracleHCMCloud => Traduction.rs_EnumConnectCloud_OracleHCMCloud,
                EnumTypeConnexionConnectCloud.OracleSCM => Traduction.rs_EnumConnectCloud_OracleSCM,
                EnumTypeConnexionConnectCloud.OracleSales => Traduction.rs_EnumConnectCloud_OracleSales,
                EnumTypeConnexionConnectCloud.OracleServiceCloud => Traduction.rs_EnumConnectCloud_OracleServiceCloud,
                EnumTypeConnexionConnectCloud.PCASales => Traduction.rs_EnumConnectCloud_PCASales,
                EnumTypeConnexionConnectCloud.PayPal => Traduction.rs_EnumConnectCloud_PayPal,
                EnumTypeConnexionConnectCloud.Paylocity => Traduction.rs_EnumConnectCloud_Paylocity,
                EnumTypeConnexionConnectCloud.PostgreSQL => Traduction.rs_EnumConnectCloud_PostgreSQL,
                EnumTypeConnexionConnectCloud.PowerBIXMLA => Traduction.rs_EnumConnectCloud_PowerBIXMLA,
                EnumTypeConnexionConnectCloud.Presto => Traduction.rs_EnumConnectCloud_Presto,
                EnumTypeConnexionConnectCloud.QuickBooksOnline => Traduction.rs_EnumConnectCloud_QuickBooksOnline,
                EnumTypeConnexionConnectCloud.Redis => Traduction.rs_EnumConnectCloud_Redis,
                EnumTypeConnexionConnectCloud.SAPBusinessByDesign => Traduction.rs_EnumConnectCloud_SAPBusinessByDesign,
                EnumTypeConnexionConnectCloud.SAPBusinessOne => Traduction.rs_EnumConnectCloud_SAPBusinessOne,
                EnumTypeConnexionConnectCloud.SAPConcur => Traduction.rs_EnumConnectCloud_SAPConcur,
                EnumTypeConnexionConnectCloud.SAPHana => Traduction.rs_EnumConnectCloud_SAPHana,
                EnumTypeConnexionConnectCloud.SAPHybrisC4C => Traduction.rs_EnumConnectCloud_SAPHybrisC4C,
                EnumTypeConnexionConnectCloud.SAPSuccessFactors => Traduction.rs_EnumConnectCloud_SAPSuccessFactors,
                EnumTypeConnexionConnectCloud.SageBusinesCloudAccounting => Traduction.rs_EnumConnectCloud_SageBusinessCloudAccounting,
                EnumTypeConnexionConnectCloud.SageIntacct => Traduction.rs_EnumConnectCloud_SageIntacct,
                EnumTypeConnexionConnectCloud.SalesforceAndForce => Traduction.rs_EnumConnectCloud_SalesForceAndForce,
                EnumTypeConnexionConnectCloud.SalesforceMarketingCloud => Traduction.rs_EnumConnectCloud_SalesforceMarketingCloud,
                EnumTypeConnexionConnectCloud.SalesforcePardot => Traduction.rs_EnumConnectCloud_SalesforcePardot,
                EnumTypeConnexionConnectCloud.SendGrid => Traduction.rs_EnumConnectCloud_SendGrid,
                EnumTypeConnexionConnectCloud.ServiceNow => Traduction.rs_EnumConnectCloud_ServiceNow,
                EnumTypeConnexionConnectCloud.Shopify => Traduction.rs_EnumConnectCloud_Shopify,
                EnumTypeConnexionConnectCloud.SingleStore => Traduction.rs_EnumConnectCloud_SingleStore,
                EnumTypeConnexionConnectCloud.Smaregi => Traduction.rs_EnumConnectCloud_Smaregi,
                EnumTypeConnexionConnectCloud.Smartsheet => Traduction.rs_EnumConnectCloud_Smartsheet,
                EnumTypeConnexionConnectCloud.SnapchatAds => Traduction.rs_EnumConnectCloud_SnapchatAds,
                EnumTypeConnexionConnectCloud.Snowflake => Traduction.rs_EnumConnectCloud_Snowflake,
                EnumTypeConnexionConnectCloud.Splunk => Traduction.rs_EnumConnectCloud_Splunk,
                EnumTypeConnexionConnectCloud.Square => Traduction.rs_EnumConnectCloud_Square,
                EnumTypeConnexionConnectCloud.Stripe => Traduction.rs_EnumConnectCloud_Stripe,
                EnumTypeConnexionConnectCloud.SugarCRM => Traduction.rs_EnumConnectCloud_SugarCRM,
                EnumTypeConnexionConnectCloud.SurveyMonkey => Traduction.rs_EnumConnectCloud_SurveyMonkey,
                EnumTypeConnexionConnectCloud.TableauCRMAnalytics => Traduction.rs_EnumConnectCloud_TableauCRMAnalytics,
                EnumTypeConnexionConnectCloud.Trello => Traduction.rs_EnumConnectCloud_Trello,
                EnumTypeConnexionConnectCloud.Twilio => Traduction.rs_EnumConnectCloud_Twilio,
                EnumTypeConnexionConnectCloud.Twitter => Traduction.rs_EnumConnectCloud_Twitter,
                EnumTypeConnexionConnectCloud.TwitterAds => Traduction.rs_EnumConnectCloud_TwitterAds,
                EnumTypeConnexionConnectCloud.VeevaVault => Traduction.rs_EnumConnectCloud_VeevaVault,
                EnumTypeConnexionConnectCloud.WooCommerce => Traduction.rs_EnumConnectCloud_WooCommerce,
                EnumTypeConnexionConnectCloud.WordPress => Traduction.rs_EnumConnectCloud_WordPress,
                EnumTypeConnexionConnectCloud.Workday => Traduction.rs_EnumConnectCloud_WorkDay,
                EnumTypeConnexionConnectCloud.XeroAccounting => Traduction.rs_EnumConnectCloud_XeroAccounting,
                EnumTypeConnexionConnectCloud.XeroWorkflowMax => Traduction.rs_EnumConnectCloud_XeroWorkflowMax,
                EnumTypeConnexionConnectCloud.Yahoo => Traduction.rs_EnumConnectCloud_Yahoo,
                EnumTypeConnexionConnectCloud.Zendesk => Traduction.rs_EnumConnectCloud_Zendesk,
                EnumTypeConnexionConnectCloud.ZohoBooks => Traduction.rs_EnumConnectCloud_ZohoBooks,
                EnumTypeConnexionConnectCloud.ZohoCRM => Traduction.rs_EnumConnectCloud_ZohoCRM,
                EnumTypeConnexionConnectCloud.Zuora => Traduction.rs_EnumConnectCloud_Zuora,
                _ => throw new ArgumentOutOfRangeException(nameof(typeConnexion), typeConnexion, null)
            };
        }
    }





}
