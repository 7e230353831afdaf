/*
 * Defines a pull-style cursor and four source-specific query interfaces built on it, for Excel,
 * SQL, text and web-service sources. Each cursor step returns a result object that carries errors
 * alongside the value. Each source interface adds an initialisation taking that source's
 * description, column and row-count queries, FermerConnexion and a connection test. The SQL
 * interface differs most: it takes a raw query plus ParametresConnexion, and its metadata calls
 * receive the database group and connection parameters on every call.
 */
using MyDatabase.Interface;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Execution.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.Struct;

namespace MyKernel.BI.Service.Requeteur.Interface;

/// <summary>
/// Shaped like an enumerator, but every step returns a result object, so a caller checks for errors
/// before reading the value.
/// </summary>
public interface IEnumerableSimple
{
    string GetVersion();
    /// <summary>
    /// The bool sits inside a RetourAvecErreur, so the error must be checked first; the bool alone
    /// is meaningful only on success.
    /// </summary>
    RetourAvecErreur<bool> MoveNext();
    RetourAvecErreur Reset();
    /// <summary>
    /// Returns one page of records, each with its own error list, so a bad row can be reported
    /// without failing the whole page.
    /// </summary>
    RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> Current();
}

public interface IRequeteurExcelSimple : IEnumerableSimple
{
    /// <summary>
    /// Takes four persistent groups: the file manager, the model, the connection identifier and the
    /// destination fields.
    /// </summary>
    RetourAvecErreur InitialiserRequete(GroupePersistantBinaire gpGestionnaireFichier,
        GroupePersistantBinaire gpModele, GroupePersistantBinaire gpIdentifiantConnexion, List<GroupePersistantBinaire> champsDestination);

    /// <summary>
    /// Has exactly the same parameters as InitialiserRequete; only the entry point differs.
    /// </summary>
    RetourAvecErreur InitialiserRequetePourConfiguration(GroupePersistantBinaire gpGestionnaireFichier,
        GroupePersistantBinaire gpModele, GroupePersistantBinaire gpIdentifiantConnexion, List<GroupePersistantBinaire> champsDestination);

    /// <summary>
    /// Rows come back as lists of nullable objects, so a null cell is a valid value.
    /// </summary>
    RetourAvecErreur<List<List<object?>>> GetTableauDonneePrecharged();

    RetourAvecErreur FermerConnexion();

    RetourAvecErreur<int> CountValeur();

    RetourAvecErreur<List<string>> Colonnes();
    /// <summary>
    /// isUniquementZone limits the result to zones, leaving out sheets.
    /// </summary>
    RetourAvecErreur<List<Zone>> GetFeuillesEtZones(bool isUniquementZone);
    RetourAvecErreur<List<object>> RecupererValeursZone(string nomZone);

    RetourAvecErreur IsFeuilleExiste(string nomFeuille);

    /// <summary>
    /// Reads data from a cell path, starting at the line number given.
    /// </summary>
    RetourAvecErreur<InfoGetDonneesExcel> GetDonnees(string cheminCellule, int noPremiereLigne);

    RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable);

    RetourAvecErreur<bool> IsFichierSourceIdentique();
    /// <summary>
    /// Asynchronous, and returns the IRetourAvecErreur interface rather than a concrete result
    /// type.
    /// </summary>
    Task<IRetourAvecErreur> TesterConnexion();

}
public interface IRequeteurSQLSimple : IEnumerableSimple
{
        

    /// <summary>
    /// Takes the SQL text directly. champsNull lists field indexes as ints, and isArreterSiErreur
    /// is passed in here, when the query is set up.
    /// </summary>
    RetourAvecErreur InitialiserRequete(
        string reqSQL, GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion paramConnexion, List<int> champsNull, bool isArreterSiErreur);

    RetourAvecErreur FermerConnexion();

    RetourAvecErreur<int> CountValeur();
      
    RetourAvecErreur<List<string>> Colonnes();

    /// <summary>
    /// The two flags independently include ordinary tables and system tables.
    /// </summary>
    RetourAvecErreur<List<MetaTable>> GetMetaTables(GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion paramConnexion, bool withTablesClassique, bool withTablesSystem);

    RetourAvecErreur<List<MetaChamp>> GetMetaChamps(string nomTableOuRequete, bool isRecupererIndex, bool isRecupererDescription, GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion paramConnexion);

    /// <summary>
    /// Returns descriptions keyed by a pair of strings, for the table names given.
    /// </summary>
    RetourAvecErreur<Dictionary<Tuple<string, string>, string>> GetDescriptions(List<string> nomTables, GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion paramConnexion);
        
    /// <summary>
    /// Returns void, so no error result reaches the caller.
    /// </summary>
    void SupprimerTableDW(string nomTable, GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion connexionType);

    /// <summary>
    /// Unlike the file-based sources, this test takes its connection parameters and database group
    /// as arguments.
    /// </summary>
    Task<RetourAvecErreur> TesterConnexion(ParametresConnexion paramConnexion, GroupePersistantBinaire gpBaseDeDonnee);

}

/// <summary>
/// Same setup as the Excel interface, plus raw-line access for previewing text content.
/// </summary>
public interface IRequeteurTexteSimple : IEnumerableSimple
{
    RetourAvecErreur InitialiserRequete(
        GroupePersistantBinaire gpGestionnaireFichier, GroupePersistantBinaire gpModele, GroupePersistantBinaire gpIdentifiantConnexion, List<GroupePersistantBinaire> champsDestination);

    RetourAvecErreur InitialiserRequetePourConfiguration(
        GroupePersistantBinaire gpGestionnaireFichier, GroupePersistantBinaire gpModele, GroupePersistantBinaire gpIdentifiantConnexion, List<GroupePersistantBinaire> champsDestination);

    RetourAvecErreur<List<List<object?>>> GetTableauDonneePrecharged();

    RetourAvecErreur FermerConnexion();

    RetourAvecErreur<int> CountValeur();

    RetourAvecErreur<List<string>> Colonnes();

    /// <summary>
    /// Returns one result per line, so a line that fails to read does not hide the others.
    /// </summary>
    List<RetourAvecErreur<List<string>>> GetLigneBrut(int nbRowsToDisplay);

    /// <summary>
    /// nbRowsToDisplay caps how many rows are returned.
    /// </summary>
    RetourAvecErreur<InfoGetDonnees> GetTableDonnee(int nbRowsToDisplay);

    RetourAvecErreur<bool> IsFichierSourceIdentique();
        
    RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable);

    Task<IRetourAvecErreur> TesterConnexion();

}

/// <summary>
/// Initialises from a model and a connection group only, with no file-manager group.
/// </summary>
public interface IRequeteurWebServiceSimple: IEnumerableSimple
{
    RetourAvecErreur InitialiserRequete(
        GroupePersistantBinaire gpModele, GroupePersistantBinaire gpConnexion,List<GroupePersistantBinaire> champsDestination);

    RetourAvecErreur InitialiserRequetePourConfiguration(
        GroupePersistantBinaire gpModele, GroupePersistantBinaire gpConnexion, List<GroupePersistantBinaire> champsDestination);

    /// <summary>
    /// The only requeteur member that returns an OAuth token.
    /// </summary>
    RetourAvecErreur<TokenOAuth> GetTokensOAuth2();

    RetourAvecErreur<List<List<object?>>> GetTableauDonneePrecharged();

    RetourAvecErreur FermerConnexion();

    RetourAvecErreur<int> CountValeur();

    RetourAvecErreur<List<string>> Colonnes();

    RetourAvecErreur<InfoGetDonnees> GetTableDonnee(int nbRowsToDisplay);
    RetourAvecErreur<bool> IsFichierSourceIdentique();

    RetourAvecErreur<GroupePersistantBinaire> CreerChampsSource(GroupePersistantBinaire gTable);

    /// <summary>
    /// Returns the response text together with a bool, as one Tuple inside the result.
    /// </summary>
    RetourAvecErreur<Tuple<string,bool>> GetTexteRetour();

    Task<IRetourAvecErreur> TesterConnexion();
}
