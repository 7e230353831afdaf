namespace MyDatabase.Interface.MyEnum
{
    /// <remarks>
    /// Pour les connecteurs ODBC
    /// https://ourcodeworld.com/articles/read/294/how-to-list-all-the-available-odbc-connectors-installed-in-your-windows-computer-with-csharp
    /// 
    /// 64 bits
    /// HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBCINST.INI\ODBC Drivers
    /// HKEY_LOCAL_MACHINE\SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources
    /// 
    /// 32 bits
    /// HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC\ODBCINST.INI\ODBC Drivers
    /// HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\ODBC\ODBC.INI\ODBC Data Sources
    /// 
    /// Documentation Pilote ODBC
    /// https://learn.microsoft.com/en-us/sql/connect/odbc/dsn/installing-an-odbc-driver
    /// 
    /// Différents pilotes ODBC
    /// https://learn.microsoft.com/en-us/sql/connect/odbc/driver-releases
    /// </remarks>
    public enum EnumConnexion
    {
        /// <summary>
        /// Numeric values follow declaration order, so new members must go at the end or any stored
        /// integer will point to a different kind.
        /// </summary>
        Undefined,

        // Sans installe des drivers
        Fichier,

        // Natif
        AS400Natif,
        /// <summary>
        /// The comment groups above are only labels: the compiler treats every member the same way,
        /// whatever group it sits in.
        /// </summary>
        AS400OleDB,
        Firebird,
        Informix,
        Interbase,
        MySQL,
        MariaDB,
        ODBC,
        OleDB,
        Oracle,
        PostgreSQL,
        SQLServer,
        SQLite,
        SQLiteNatif,

        AccessOleDB,

        // ODBC installer sur la machine
        ODBCFirebird,
        ODBCInterbase,
        ODBCMySQL,
        ODBCMariaDB,
        ODBCOracle,
        ODBCSQLServer,
        ODBCPostgreSQL,
        ODBCAS400,
        ODBCSAPHana,

        HyperFileOleDB,

        OracleClient,

        /// <summary>
        /// Web service connections use a token, described by ITokenWebService.
        /// </summary>
        WebService,

        /// <summary>
        /// The last three members are the CData connector kinds. CDataConnectCloud pairs with the
        /// cloud connector types listed in EnumTypeConnexionConnectCloud.
        /// </summary>
        CDataRest,
        CDataConnectCloud,
        CDataOData,
        // Kinds that MyKernel.BI (063) names, after the members above so their values stay; MySql3..MySql9, MariaDb in that order (ParametreParDefautConnexionBdd tests the ranges).
        AS400Jdbc,
        AS400Odbc,
        AccessJDBC,
        AccessODBC,
        Ado,
        CDataConnectRest,
        CSV,
        CloudConnect,
        ConnexionWebHttp,
        ConnexionWebHttps,
        DB2ODBC,
        Defaut,
        MySql3,
        MySql5,
        MySql9,
        MariaDb,
        Netezza,
        ODATA,
        ODB,
        Odata,
        Odbc,
        OracleNhibernate,
        OracleOdbc,
        OracleOleDB,
        REST,
        REST_OAUTH2_CLOUD,
        SQLServerOLEDB,
        SQLServerOLEDBHighLoad,
        SQLServerOdbc,
        Snowflake,
        Hdv,
        // A folder holding a dynamic connection (read from an extension) works with the logged data storage.
        PourProgramme
    }
}
