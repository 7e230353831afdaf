using System.Windows;
using System.Windows.Data;
using MyDatabase.Interface.MyEnum;

/// <summary>
/// Converts a ConnectionSearchItem into the text naming its cloud connector type. The binding
/// source must be the whole item, not the bare enum value, because a bare enum fails the type test
/// and gives null.
/// </summary>
internal sealed class ConnexionCloudTypeToTextConverter : IValueConverter
{
    #region Methodes

    /// <summary>
    /// The value parameter is the only input used; targetType, parameter and culture are ignored,
    /// so the text is the same in every language.
    /// </summary>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // UnsetValue arrives while the binding source is not yet resolved. Null fails the pattern
        // test as well. In all of these cases the converter returns null, so the target shows
        // nothing instead of throwing.
        if (value == DependencyProperty.UnsetValue || value is not ConnectionSearchItem item)
        {
            return null;
        }

        // Only the item's connector type is read; no other member of the item affects the text.
        var enumVal = item.EnumTypeConnexionConnectCloud;

        // Each text is the member name without the CONNECTCLOUD_ prefix, with case and underscores
        // kept as they are. For example, CONNECTCLOUD_Amazon_S3 gives "Amazon_S3" and
        // CONNECTCLOUD_OData_v2 gives "OData_v2". Near-duplicates such as Odata and OData_v2, or
        // Marketo and Marketo_v1, differ only in case or suffix, so each text must be copied
        // exactly. A member added to the enum without its own line here reaches the discard arm
        // and throws ArgumentOutOfRangeException while binding, so every new connector type needs
        // a line in this list.
        var result = enumVal switch
        {
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_SQLSERVER            => "SQLServer",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Dynamics365          => "Dynamics365",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_DynamicsGP           => "DynamicsGP",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_DynamicsNAV          => "DynamicsNAV",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_DynamicsCRM          => "DynamicsCRM",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_MailChimp            => "MailChimp",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Marketo              => "Marketo",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Pipedrive            => "Pipedrive",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Odata                => "Odata",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_RestServices         => "RestServices",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_BigQuery             => "BigQuery",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_BingAds              => "BingAds",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_BusinessCentral      => "BusinessCentral",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Concur               => "Concur",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_HubspotCrm           => "HubspotCrm",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Intune               => "Intune",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Marketo_v1           => "Marketo_v1",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Oracle               => "Oracle",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_RabbitMqIronMq       => "RabbitMqIronMq",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_SqlAzure             => "SqlAzure",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Teams                => "Teams",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_TelegraphApi         => "TelegraphApi",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_WrikeAccountCentric  => "WrikeAccountCentric",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_WrikeTaskCentric     => "WrikeTaskCentric",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_ADO_NET              => "ADO_NET",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Accumulo             => "Accumulo",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Active_Directory     => "Active_Directory",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Amazon_DynamoDB      => "Amazon_DynamoDB",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Amazon_Marketplace   => "Amazon_Marketplace",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Amazon_S3            => "Amazon_S3",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Asana                => "Asana",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_AutoDesk             => "AutoDesk",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Azure_AD             => "Azure_AD",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Azure_Storage        => "Azure_Storage",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_BigCommerce          => "BigCommerce",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Box                  => "Box",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Cassandra            => "Cassandra",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Cloudant             => "Cloudant",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_CockroachDB          => "CockroachDB",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_CosmosDB             => "CosmosDB",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Couchbase            => "Couchbase",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_CouchDB              => "CouchDB",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_CRM                  => "CRM",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_CSV                  => "CSV",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_DB2                  => "DB2",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_FactSet              => "FactSet",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Firebird             => "Firebird",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_FTP                  => "FTP",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_GitHub               => "GitHub",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Google_Ad_Manager    => "Google_Ad_Manager",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Google_AdSense       => "Google_AdSense",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Google_Analytics     => "Google_Analytics",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Google_Calendar      => "Google_Calendar",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Google_Cloud_Storage => "Google_Cloud_Storage",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Google_Contacts      => "Google_Contacts",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Google_Drive         => "Google_Drive",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Google_Sheets        => "Google_Sheets",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Google_Tasks         => "Google_Tasks",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_HBase                => "HBase",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_HDFS                 => "HDFS",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Hive                 => "Hive",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Informix             => "Informix",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_InterBase            => "InterBase",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Jira                 => "Jira",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_JSON                 => "JSON",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_LDAP                 => "LDAP",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_MailChimp_v1         => "MailChimp_v1",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_MariaDB              => "MariaDB",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_MongoDB              => "MongoDB",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_MySQL                => "MySQL",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_NetSuite             => "NetSuite",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_OData_v2             => "OData_v2",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Office_365_Excel     => "Office_365_Excel",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_OneDrive             => "OneDrive",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_OpenAPI              => "OpenAPI",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_OpenERP              => "OpenERP",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_OpenERP_v2           => "OpenERP_v2",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Oracle_NetSuite      => "Oracle_NetSuite",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Paypal               => "Paypal",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_PDF                  => "PDF",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_PostgreSQL           => "PostgreSQL",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Quickbooks           => "Quickbooks",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Redis                => "Redis",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Sage                 => "Sage",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_SalesForce           => "SalesForce",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_ServiceNow           => "ServiceNow",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_SFTP                 => "SFTP",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_SharePoint           => "SharePoint",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_SQL92                => "SQL92",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Square               => "Square",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_SugarCRM             => "SugarCRM",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_SuiteCRM             => "SuiteCRM",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Sybase               => "Sybase",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Teradata             => "Teradata",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Xero                 => "Xero",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_XML                  => "XML",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_XMLA                 => "XMLA",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_YouTubeAnalytics     => "YouTubeAnalytics",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_YouTubeData          => "YouTubeData",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Zendesk              => "Zendesk",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Zoho_CRM             => "Zoho_CRM",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Zoho_Creator         => "Zoho_Creator",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Zoho_Inventory       => "Zoho_Inventory",
            EnumTypeConnexionConnectCloud.CONNECTCLOUD_Zoho_Projects        => "Zoho_Projects",
            _ => throw new ArgumentOutOfRangeException()
        };

        // Every matched arm returns a non-empty string, so the result is null only through the
        // early return above.
        return result;
    }


    /// <summary>
    /// The conversion is one-way: a TwoWay binding would throw here when the target pushes a value
    /// back. Bind this converter OneWay or OneTime.
    /// </summary>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }

    #endregion


}
