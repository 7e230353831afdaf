/// <summary>
/// The separator between the SQL Server host and its port in a data source ("host,port").
/// </summary>
internal sealed partial class SqlServerConnector
{
    private const string SEPARATEUR_MDF = ",";
}
