/// <summary>
/// Lists seventeen database types with explicit values 0 to 16, so each member keeps its number
/// wherever the value is compared or stored.
/// </summary>
internal enum DatabaseType
{
    Access = 0,
    AS400 = 1,
    Firebird = 2,
    MySQL = 3,
    MariaDB = 4,
    Oracle = 5,
    OracleClient = 6,
    HyperFile = 7,
    PostgreSQL = 8,
    SAPHana = 9,
    SQLite = 10,
    SQLServer = 11,
    WebService = 12,
    Generique = 13,
    CDataRest = 14,
    CDataConnectCloud = 15,
    CDataOData = 16,
}
