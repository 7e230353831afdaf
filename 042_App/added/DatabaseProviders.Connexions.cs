using System.Collections.Generic;
using System.Linq;
using MyDatabase.Interface.MyEnum;

/// <summary>
/// The connection kind (EnumConnexion) of each database kind and driver kind that GetProviderKinds offers, both ways.
/// </summary>
internal static partial class DatabaseProviders
{
    private static readonly (DatabaseType Type, DataProviderKind Fournisseur, EnumConnexion Connexion)[] TypesConnexions =
    [
        (DatabaseType.Access, DataProviderKind.OleDB, EnumConnexion.AccessOleDB),
        (DatabaseType.AS400, DataProviderKind.OleDB, EnumConnexion.AS400OleDB),
        (DatabaseType.AS400, DataProviderKind.ODBC, EnumConnexion.ODBCAS400),
        (DatabaseType.Firebird, DataProviderKind.Natif, EnumConnexion.Firebird),
        (DatabaseType.Firebird, DataProviderKind.ODBC, EnumConnexion.ODBCFirebird),
        (DatabaseType.HyperFile, DataProviderKind.OleDB, EnumConnexion.HyperFileOleDB),
        (DatabaseType.MySQL, DataProviderKind.Natif, EnumConnexion.MySQL),
        (DatabaseType.MySQL, DataProviderKind.ODBC, EnumConnexion.ODBCMySQL),
        (DatabaseType.MariaDB, DataProviderKind.Natif, EnumConnexion.MariaDB),
        (DatabaseType.MariaDB, DataProviderKind.ODBC, EnumConnexion.ODBCMariaDB),
        (DatabaseType.Oracle, DataProviderKind.Natif, EnumConnexion.Oracle),
        (DatabaseType.Oracle, DataProviderKind.ODBC, EnumConnexion.ODBCOracle),
        (DatabaseType.PostgreSQL, DataProviderKind.Natif, EnumConnexion.PostgreSQL),
        (DatabaseType.PostgreSQL, DataProviderKind.ODBC, EnumConnexion.ODBCPostgreSQL),
        (DatabaseType.SAPHana, DataProviderKind.ODBC, EnumConnexion.ODBCSAPHana),
        (DatabaseType.SQLite, DataProviderKind.Cipher, EnumConnexion.SQLite),
        (DatabaseType.SQLite, DataProviderKind.Natif, EnumConnexion.SQLiteNatif),
        (DatabaseType.SQLServer, DataProviderKind.Natif, EnumConnexion.SQLServer),
        (DatabaseType.SQLServer, DataProviderKind.ODBC, EnumConnexion.ODBCSQLServer),
        (DatabaseType.WebService, DataProviderKind.Natif, EnumConnexion.WebService),
        (DatabaseType.Generique, DataProviderKind.ODBC, EnumConnexion.ODBC),
        (DatabaseType.Generique, DataProviderKind.OleDB, EnumConnexion.OleDB),
        (DatabaseType.CDataRest, DataProviderKind.Natif, EnumConnexion.CDataRest),
        (DatabaseType.CDataConnectCloud, DataProviderKind.Natif, EnumConnexion.CDataConnectCloud),
        (DatabaseType.CDataOData, DataProviderKind.Natif, EnumConnexion.CDataOData),
    ];

    /// <summary>Throws for a pair that GetProviderKinds does not offer.</summary>
    public static EnumConnexion ToEnumConnexion(DatabaseType type, DataProviderKind fournisseur)
        => TypesConnexions.First(t => t.Type == type && t.Fournisseur == fournisseur).Connexion;

    /// <summary>Throws for a connection kind that no database kind offers.</summary>
    public static (DatabaseType, DataProviderKind) GetProviderInfo(EnumConnexion connexion)
    {
        var typeConnexion = TypesConnexions.First(t => t.Connexion == connexion);
        return (typeConnexion.Type, typeConnexion.Fournisseur);
    }

    /// <summary>
    /// An existing connection's kind can be changed when the kind dialog offers it: a warehouse connection only among the
    /// warehouse databases, and never to or from a web service.
    /// </summary>
    public static bool IsTypeModifiable(DatabaseType type, bool isDatawarehouse) => GetDatabaseTypes(isDatawarehouse, false).Contains(type);
}
