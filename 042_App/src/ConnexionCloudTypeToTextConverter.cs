/*
 * Turns a bound connection search item into the short text label of its cloud connector type, for
 * display through a WPF one-way binding. Convert first filters out values that are not connection
 * items and returns null for them. It then reads the item's connector type and maps it to a fixed
 * label through a single switch expression. ConvertBack refuses every call, so the converter only
 * works in the source-to-target direction.
 */
using System.Windows;
using System.Windows.Data;
using MyDatabase.Interface.MyEnum;

/// <summary>
/// Holds no fields, so one shared instance, for example a XAML resource, can serve any number of
/// bindings at once.
/// </summary>
internal sealed class ConnexionCloudTypeToTextConverter : IValueConverter
{
    #region Methodes

    /// <summary>
    /// The result depends only on the value's type and its connector type; targetType, parameter
    /// and culture are ignored. For example, an item whose type is SAPConcur yields "Concur", while
    /// a null value yields null.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // DependencyProperty.UnsetValue arrives while the binding has no resolved source, and the
        // type pattern also rejects null and any object that is not a ConnectionSearchItem. Each
        // of these cases returns null instead of reaching the switch and throwing there.
        if (value == DependencyProperty.UnsetValue || value is not ConnectionSearchItem item)
        {
            // Returning null rather than throwing lets the binding show its TargetNullValue, or
            // nothing, for items it cannot label.
            return null;
        }

        // Only the connector type drives the label; no other member of the item is read.
        var enumVal = item.EnumTypeConnexionConnectCloud;

        // Each text is the connector's short label, with case and underscores kept as they are:
        // AmazonS3 gives "Amazon_S3", OData gives "Odata". A member without its own line here
        // reaches the discard arm and throws ArgumentOutOfRangeException while binding, so every
        // connector type shown through this converter needs a line in this list.
        var result = enumVal switch
        {
            EnumTypeConnexionConnectCloud.MicrosoftSQLServer                => "SQLServer",
            EnumTypeConnexionConnectCloud.MicrosoftDynamics365              => "Dynamics365",
            EnumTypeConnexionConnectCloud.MicrosoftDynamicsCRM              => "DynamicsCRM",
            EnumTypeConnexionConnectCloud.MailChimp                         => "MailChimp",
            EnumTypeConnexionConnectCloud.Marketo                           => "Marketo",
            EnumTypeConnexionConnectCloud.OData                             => "Odata",
            EnumTypeConnexionConnectCloud.GoogleBigQuery                    => "BigQuery",
            EnumTypeConnexionConnectCloud.BingAds                           => "BingAds",
            EnumTypeConnexionConnectCloud.Dynamics365BusinessCentral        => "BusinessCentral",
            EnumTypeConnexionConnectCloud.SAPConcur                         => "Concur",
            EnumTypeConnexionConnectCloud.HubSpot                           => "HubspotCrm",
            EnumTypeConnexionConnectCloud.MicrosoftTeams                    => "Teams",
            EnumTypeConnexionConnectCloud.ActiveDirectory                   => "Active_Directory",
            EnumTypeConnexionConnectCloud.AmazonDynamoDB                    => "Amazon_DynamoDB",
            EnumTypeConnexionConnectCloud.AmazonMarketplace                 => "Amazon_Marketplace",
            EnumTypeConnexionConnectCloud.AmazonS3                          => "Amazon_S3",
            EnumTypeConnexionConnectCloud.Asana                             => "Asana",
            EnumTypeConnexionConnectCloud.BigCommerce                       => "BigCommerce",
            EnumTypeConnexionConnectCloud.ApacheCassandra                   => "Cassandra",
            EnumTypeConnexionConnectCloud.IBMCloudant                       => "Cloudant",
            EnumTypeConnexionConnectCloud.CockroachDB                       => "CockroachDB",
            EnumTypeConnexionConnectCloud.AzureCosmosDB                     => "CosmosDB",
            EnumTypeConnexionConnectCloud.Couchbase                         => "Couchbase",
            EnumTypeConnexionConnectCloud.CsvTsvFiles                       => "CSV",
            EnumTypeConnexionConnectCloud.GoogleAnalytics                   => "Google_Analytics",
            EnumTypeConnexionConnectCloud.GoogleCalendar                    => "Google_Calendar",
            EnumTypeConnexionConnectCloud.GoogleContacts                    => "Google_Contacts",
            EnumTypeConnexionConnectCloud.GoogleSheets                      => "Google_Sheets",
            EnumTypeConnexionConnectCloud.ApacheHive                        => "Hive",
            EnumTypeConnexionConnectCloud.IBMInformix                       => "Informix",
            EnumTypeConnexionConnectCloud.AtlassianJira                     => "Jira",
            EnumTypeConnexionConnectCloud.MongoDB                           => "MongoDB",
            EnumTypeConnexionConnectCloud.MySQL                             => "MySQL",
            EnumTypeConnexionConnectCloud.NetSuite                          => "NetSuite",
            EnumTypeConnexionConnectCloud.MicrosoftExcelOnline              => "Office_365_Excel",
            EnumTypeConnexionConnectCloud.Odoo                              => "OpenERP",
            EnumTypeConnexionConnectCloud.PayPal                            => "Paypal",
            EnumTypeConnexionConnectCloud.PostgreSQL                        => "PostgreSQL",
            EnumTypeConnexionConnectCloud.QuickBooksOnline                  => "Quickbooks",
            EnumTypeConnexionConnectCloud.Redis                             => "Redis",
            EnumTypeConnexionConnectCloud.SalesforceAndForce                => "SalesForce",
            EnumTypeConnexionConnectCloud.ServiceNow                        => "ServiceNow",
            EnumTypeConnexionConnectCloud.MicrosoftSharePoint               => "SharePoint",
            EnumTypeConnexionConnectCloud.Square                            => "Square",
            EnumTypeConnexionConnectCloud.SugarCRM                          => "SugarCRM",
            EnumTypeConnexionConnectCloud.XeroAccounting                    => "Xero",
            EnumTypeConnexionConnectCloud.PowerBIXMLA                       => "XMLA",
            EnumTypeConnexionConnectCloud.Zendesk                           => "Zendesk",
            EnumTypeConnexionConnectCloud.ZohoCRM                           => "Zoho_CRM",
            _ => throw new ArgumentOutOfRangeException()
        };

        // At this point the result is always one of the string literals from the switch, because
        // any unmatched value has already thrown.
        return result;
    }


    /// <summary>
    /// Any TwoWay or OneWayToSource binding that uses this converter fails as soon as the target
    /// tries to write its value back.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // The labels cannot be mapped back to an item, so every reverse conversion is rejected
        // with NotSupportedException.
        throw new NotSupportedException();
    }

    #endregion


}
