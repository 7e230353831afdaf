/*
 * Yields the EnumTypeConnexionConnectCloud members in a fixed, hand-written order, as a lazy
 * iterator that replays the same 134 values every time it is enumerated. Only the sequence of
 * yield statements sets the order; the enum's numeric values play no part. A member added to the
 * enum does not appear here until a matching line is added, unlike the reflection-style listing
 * EnumConnexionHelper gets from EnumHelper.GetValeurs.
 */
using System.Collections.Generic;

namespace MyDatabase.Interface.MyEnum
{
    public static partial class TypeConnexionConnectCloudVMHelper
    {
        /// <summary>
        /// As an iterator property, nothing runs until enumeration begins and nothing is cached.
        /// Each read starts a fresh pass from the first line, and operators such as First or
        /// Take(n) stop early without running the later yields.
        /// </summary>
        public static IEnumerable<EnumTypeConnexionConnectCloud> GetValeursView
        {
            get
            {
                // The names follow ordinal, case-sensitive order, where uppercase letters (65 to
                // 90) sort before lowercase ones (97 to 122). An all-caps prefix therefore comes
                // ahead of mixed-case names that share its first letter, as at the start of this
                // list.
                yield return EnumTypeConnexionConnectCloud.ADP;
                yield return EnumTypeConnexionConnectCloud.ActCRM;
                yield return EnumTypeConnexionConnectCloud.ActiveDirectory;
                yield return EnumTypeConnexionConnectCloud.AcumaticaERP;
                yield return EnumTypeConnexionConnectCloud.AdobeAnalytics;
                yield return EnumTypeConnexionConnectCloud.Airtable;
                yield return EnumTypeConnexionConnectCloud.AmazonAthena;
                yield return EnumTypeConnexionConnectCloud.AmazonDynamoDB;
                yield return EnumTypeConnexionConnectCloud.AmazonMarketplace;
                yield return EnumTypeConnexionConnectCloud.AmazonRedshift;
                yield return EnumTypeConnexionConnectCloud.AmazonS3;
                yield return EnumTypeConnexionConnectCloud.ApacheCassandra;
                yield return EnumTypeConnexionConnectCloud.ApacheHive;
                yield return EnumTypeConnexionConnectCloud.ApacheImpala;
                yield return EnumTypeConnexionConnectCloud.ApacheKafka;
                yield return EnumTypeConnexionConnectCloud.ApacheSparkSQL;
                yield return EnumTypeConnexionConnectCloud.Asana;
                yield return EnumTypeConnexionConnectCloud.AtlassianConfluence;
                yield return EnumTypeConnexionConnectCloud.AtlassianJira;
                yield return EnumTypeConnexionConnectCloud.AtlassianJiraServiceDesk;
                yield return EnumTypeConnexionConnectCloud.AzureAnalysisServices;
                yield return EnumTypeConnexionConnectCloud.AzureCosmosDB;
                yield return EnumTypeConnexionConnectCloud.AzureDevOps;
                yield return EnumTypeConnexionConnectCloud.AzureSynapse;
                yield return EnumTypeConnexionConnectCloud.AzureTableStorage;
                yield return EnumTypeConnexionConnectCloud.Backlog;
                yield return EnumTypeConnexionConnectCloud.BigCommerce;
                yield return EnumTypeConnexionConnectCloud.BingAds;
                yield return EnumTypeConnexionConnectCloud.BullhornCRM;
                // CsvTsvFiles breaks the ordinal pattern. By character codes it would follow
                // Couchbase ('s' 115 after 'o' 111 and 'u' 117 is not reached), yet it is yielded
                // ahead of CockroachDB and Couchbase. Display order comes from line position, not
                // from a sort.
                yield return EnumTypeConnexionConnectCloud.CsvTsvFiles;
                yield return EnumTypeConnexionConnectCloud.CockroachDB;
                yield return EnumTypeConnexionConnectCloud.Couchbase;
                yield return EnumTypeConnexionConnectCloud.Databricks;
                yield return EnumTypeConnexionConnectCloud.Dynamics365BusinessCentral;
                yield return EnumTypeConnexionConnectCloud.Elasticsearch;
                yield return EnumTypeConnexionConnectCloud.ExactOnline;
                // FHIR precedes Facebook because uppercase 'H' (72) sorts below lowercase 'a' (97)
                // at the second character.
                yield return EnumTypeConnexionConnectCloud.FHIR;
                yield return EnumTypeConnexionConnectCloud.Facebook;
                yield return EnumTypeConnexionConnectCloud.FacebookAds;
                yield return EnumTypeConnexionConnectCloud.FreshBooks;
                yield return EnumTypeConnexionConnectCloud.Freshdesk;
                yield return EnumTypeConnexionConnectCloud.Gmail;
                yield return EnumTypeConnexionConnectCloud.GoogleAds;
                // GoogleAlloyDB comes after GoogleAds because the seventh characters compare 'd'
                // (100) below 'l' (108).
                yield return EnumTypeConnexionConnectCloud.GoogleAlloyDB;
                yield return EnumTypeConnexionConnectCloud.GoogleAnalytics;
                yield return EnumTypeConnexionConnectCloud.GoogleBigQuery;
                yield return EnumTypeConnexionConnectCloud.GoogleCalendar;
                yield return EnumTypeConnexionConnectCloud.GoogleContacts;
                yield return EnumTypeConnexionConnectCloud.GoogleDirectory;
                yield return EnumTypeConnexionConnectCloud.GoogleSheets;
                yield return EnumTypeConnexionConnectCloud.GraphQL;
                yield return EnumTypeConnexionConnectCloud.HCLDomino;
                yield return EnumTypeConnexionConnectCloud.HubSpot;
                yield return EnumTypeConnexionConnectCloud.IBMCloudant;
                yield return EnumTypeConnexionConnectCloud.IBMInformix;
                yield return EnumTypeConnexionConnectCloud.Instagram;
                yield return EnumTypeConnexionConnectCloud.Kintone;
                yield return EnumTypeConnexionConnectCloud.LinkedIn;
                yield return EnumTypeConnexionConnectCloud.LinkedInAds;
                // MYOBAccountRight sits before Magento because 'Y' (89) sorts below 'a' (97). A
                // case-insensitive sort would move it after MailChimp and Marketo.
                yield return EnumTypeConnexionConnectCloud.MYOBAccountRight;
                yield return EnumTypeConnexionConnectCloud.Magento;
                yield return EnumTypeConnexionConnectCloud.MailChimp;
                yield return EnumTypeConnexionConnectCloud.Marketo;
                yield return EnumTypeConnexionConnectCloud.MicrosoftDataverse;
                // MicrosoftDynamics365 precedes MicrosoftDynamicsCRM because the digit '3' (51)
                // sorts below 'C' (67).
                yield return EnumTypeConnexionConnectCloud.MicrosoftDynamics365;
                yield return EnumTypeConnexionConnectCloud.MicrosoftDynamicsCRM;
                yield return EnumTypeConnexionConnectCloud.MicrosoftExcelOnline;
                // MicrosoftExcelOnline and MicrosoftExchange share "MicrosoftExc"; the next
                // characters, 'e' (101) and 'h' (104), decide the order.
                yield return EnumTypeConnexionConnectCloud.MicrosoftExchange;
                yield return EnumTypeConnexionConnectCloud.MicrosoftOffice365;
                yield return EnumTypeConnexionConnectCloud.MicrosoftOneNote;
                yield return EnumTypeConnexionConnectCloud.MicrosoftProject;
                // MicrosoftSQLServer precedes MicrosoftSharePoint because uppercase 'Q' (81) sorts
                // below lowercase 'h' (104).
                yield return EnumTypeConnexionConnectCloud.MicrosoftSQLServer;
                yield return EnumTypeConnexionConnectCloud.MicrosoftSharePoint;
                yield return EnumTypeConnexionConnectCloud.MicrosoftTeams;
                yield return EnumTypeConnexionConnectCloud.Monday;
                yield return EnumTypeConnexionConnectCloud.MoneyForwardExpense;
                yield return EnumTypeConnexionConnectCloud.MongoDB;
                yield return EnumTypeConnexionConnectCloud.MySQL;
                yield return EnumTypeConnexionConnectCloud.NetSuite;
                // OData precedes Odoo because 'D' (68) sorts below 'd' (100), the same
                // uppercase-first rule.
                yield return EnumTypeConnexionConnectCloud.OData;
                yield return EnumTypeConnexionConnectCloud.Odoo;
                yield return EnumTypeConnexionConnectCloud.OracleEloqua;
                yield return EnumTypeConnexionConnectCloud.OracleHCMCloud;
                yield return EnumTypeConnexionConnectCloud.OracleSCM;
                yield return EnumTypeConnexionConnectCloud.OracleSales;
                yield return EnumTypeConnexionConnectCloud.OracleServiceCloud;
                yield return EnumTypeConnexionConnectCloud.PCASales;
                // PayPal precedes Paylocity because, after the shared "Pay", 'P' (80) sorts below
                // 'l' (108). PCASales comes before both because 'C' (67) sorts below 'a' (97).
                yield return EnumTypeConnexionConnectCloud.PayPal;
                yield return EnumTypeConnexionConnectCloud.Paylocity;
                // PostgreSQL comes ahead of PowerBIXMLA ('s' 115 below 'w' 119) and Presto ('o'
                // 111 below 'r' 114).
                yield return EnumTypeConnexionConnectCloud.PostgreSQL;
                yield return EnumTypeConnexionConnectCloud.PowerBIXMLA;
                yield return EnumTypeConnexionConnectCloud.Presto;
                yield return EnumTypeConnexionConnectCloud.QuickBooksOnline;
                yield return EnumTypeConnexionConnectCloud.Redis;
                // The SAP-prefixed members all come before SageBusinesCloudAccounting and
                // SageIntacct because 'A' (65) sorts below 'a' (97) at the second character.
                yield return EnumTypeConnexionConnectCloud.SAPBusinessByDesign;
                yield return EnumTypeConnexionConnectCloud.SAPBusinessOne;
                yield return EnumTypeConnexionConnectCloud.SAPConcur;
                yield return EnumTypeConnexionConnectCloud.SAPHana;
                yield return EnumTypeConnexionConnectCloud.SAPHybrisC4C;
                yield return EnumTypeConnexionConnectCloud.SAPSuccessFactors;
                yield return EnumTypeConnexionConnectCloud.SageBusinesCloudAccounting;
                yield return EnumTypeConnexionConnectCloud.SageIntacct;
                // The three Salesforce-prefixed members are ordered by the first character after
                // the shared prefix: 'A', 'M', then 'P'.
                yield return EnumTypeConnexionConnectCloud.SalesforceAndForce;
                yield return EnumTypeConnexionConnectCloud.SalesforceMarketingCloud;
                yield return EnumTypeConnexionConnectCloud.SalesforcePardot;
                yield return EnumTypeConnexionConnectCloud.SendGrid;
                yield return EnumTypeConnexionConnectCloud.ServiceNow;
                yield return EnumTypeConnexionConnectCloud.Shopify;
                yield return EnumTypeConnexionConnectCloud.SingleStore;
                // Smaregi precedes Smartsheet because the fifth characters compare 'e' (101) below
                // 't' (116).
                yield return EnumTypeConnexionConnectCloud.Smaregi;
                yield return EnumTypeConnexionConnectCloud.Smartsheet;
                yield return EnumTypeConnexionConnectCloud.SnapchatAds;
                yield return EnumTypeConnexionConnectCloud.Snowflake;
                yield return EnumTypeConnexionConnectCloud.Splunk;
                yield return EnumTypeConnexionConnectCloud.Square;
                yield return EnumTypeConnexionConnectCloud.Stripe;
                yield return EnumTypeConnexionConnectCloud.SugarCRM;
                yield return EnumTypeConnexionConnectCloud.SurveyMonkey;
                yield return EnumTypeConnexionConnectCloud.TableauCRMAnalytics;
                yield return EnumTypeConnexionConnectCloud.Trello;
                yield return EnumTypeConnexionConnectCloud.Twilio;
                yield return EnumTypeConnexionConnectCloud.Twitter;
                yield return EnumTypeConnexionConnectCloud.TwitterAds;
                yield return EnumTypeConnexionConnectCloud.VeevaVault;
                yield return EnumTypeConnexionConnectCloud.WooCommerce;
                // WordPress precedes Workday because the fourth characters compare 'd' (100) below
                // 'k' (107).
                yield return EnumTypeConnexionConnectCloud.WordPress;
                yield return EnumTypeConnexionConnectCloud.Workday;
                yield return EnumTypeConnexionConnectCloud.XeroAccounting;
                yield return EnumTypeConnexionConnectCloud.XeroWorkflowMax;
                yield return EnumTypeConnexionConnectCloud.Yahoo;
                yield return EnumTypeConnexionConnectCloud.Zendesk;
                yield return EnumTypeConnexionConnectCloud.ZohoBooks;
                yield return EnumTypeConnexionConnectCloud.ZohoCRM;
                // This is the final yield, so enumeration ends after 134 values. To keep the
                // ordinal pattern, a new member has to be inserted at its place by character codes
                // rather than appended here.
                yield return EnumTypeConnexionConnectCloud.Zuora;
            }
        }
    }
}
