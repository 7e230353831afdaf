namespace MyDatabase.Data.Config;

/// <summary>
/// The keywords that the connectors put into their SQL and read from the connection settings
/// (callers: ConnecteurBase, SqliteConnector).
/// </summary>
public static class Constantes
{
    public const string SELECT = "SELECT";
    public const string SELECT_ALL_FROM = "SELECT * FROM ";
    public const string COLUMNS = "Columns";
    public const string START_BRACKET = "[";
    public const string END_BRACKET = "]";
    public const string DBO = "dbo.";

    /// <summary>The SQLite file setting ("Data Source", as ParametreBaseDeDonneeHelper.IsParametreFileOpen names it).</summary>
    public const string Fichier = "Data Source";
    public const string Mdp = MyDatabase.Interface.ConstanteConnecteur.PASSWORD;
}

/// <summary>
/// Column names of the schema collections that DbConnection.GetSchema() returns.
/// </summary>
public static class TableAttribute
{
    public const string COLLECTION_NAME = "CollectionName";
}

public static class InformationIndexHelper
{
    /// <summary>The indexed column's name (ConnecteurBase compares it with the primary-key columns).</summary>
    public static string VersNomColonne(this MyDatabase.Interface.Classe.InformationIndex index) => index.NomChamp;
}
