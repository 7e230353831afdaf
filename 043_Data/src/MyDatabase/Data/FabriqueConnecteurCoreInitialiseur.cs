using MyDatabase.Data.Connecteur;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.MyEnum;

namespace MyDatabase.Data;

/// <summary>
/// Maps each connection kind to a constructor, so the rest of the program can build a connector
/// from its kind alone through the shared factory.
/// </summary>
public static class FabriqueConnecteurCoreInitialiseur
{
    /// <summary>
    /// Must run at startup before any connector is requested, since a kind with no registration
    /// here has no constructor in the factory.
    /// </summary>
    public static void Initialiser(bool isCenter)
    {
        // Every entry forwards the parameters and the base name to its connector's constructor (043's take no time-out).
        FabriqueConnecteur.Add(EnumConnexion.PostgreSQL, (p, s, t) => new PostgresConnector(p, s));
#if CONNECTEURS_AUTRE_VERSION
        FabriqueConnecteur.Add(EnumConnexion.MariaDB, (p, s, t) => new MariaDB(p, s, t));
#endif
        FabriqueConnecteur.Add(EnumConnexion.MySQL, (p, s, t) => new MySqlDatabaseConnector(p, s));
        FabriqueConnecteur.Add(EnumConnexion.Oracle, (p, s, t) => new OracleConnector(p, s));
#if CONNECTEURS_AUTRE_VERSION
        FabriqueConnecteur.Add(EnumConnexion.MemDBLocal, (p, s, t) => new MemDBLocal(p, s, t));
#endif
        FabriqueConnecteur.Add(EnumConnexion.SQLite, (p, s, t) => new SqliteConnector(p, s));
        FabriqueConnecteur.Add(EnumConnexion.SQLServer, (p, s, t) => new SqlServerConnector(p, s));
#if OLEDB_KOBOTOOLBOX
        FabriqueConnecteur.Add(EnumConnexion.OleDB, (p, s, t) => new OleDbConnector(EnumConnexion.OleDB, p, s));
#endif
        FabriqueConnecteur.Add(EnumConnexion.ODBC, (p, s, t) => new OdbcDatabaseConnector(EnumConnexion.ODBC, p, s));
        FabriqueConnecteur.Add(EnumConnexion.Firebird, (p, s, t) => new FirebirdConnector(p, s));
        FabriqueConnecteur.Add(EnumConnexion.REST, (p, s, t) => new RestConnector(p, s));
#if CONNECTEURS_AUTRE_VERSION
        FabriqueConnecteur.Add(EnumConnexion.CData, (p, s, t) => new MyCData(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.MyFile, (p, s, t) => new MyFile(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.ExcelMyOffice, (p, s, t) => new Excel(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.WordMyOffice, (p, s, t) => new Word(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.MyDataPresentation, (p, s, t) => new Presentation(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.MySession, (p, s, t) => new MySession(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.MyDictionary, (p, s, t) => new MyDictionary(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.Json, (p, s, t) => new Json(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.Csv, (p, s, t) => new Csv(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.Rest, (p, s, t) => new MyRest(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.OData, (p, s, t) => new OData(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.DBase, (p, s, t) => new DBase(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.Foxpro, (p, s, t) => new Foxpro(p, s, t));
        FabriqueConnecteur.Add(EnumConnexion.DBF, (p, s, t) => new Dbf(p, s, t));
        // The central-server connector is registered only when isCenter is true, so any other
        // instance has no constructor for that kind.
        if (isCenter)
            FabriqueConnecteur.Add(EnumConnexion.GlobalDataCenter, (p, s, t) => new GlobalDataCenter(p, s, t));
#endif
    }
}
