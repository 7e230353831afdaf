/*
 * Implements the requeteur client contract for SQL databases by delegating to an
 * IRequeteurSQLSimple picked in the constructor, either constructed directly or produced by a
 * factory from the server configuration. InitialiserRequete serializes the target database and
 * builds connection parameters from the connection type and query timeout. It turns any failure or
 * exception into an error whose message names the connection. Record enumeration, counting and
 * column listing forward unchanged to the delegate, while the metadata helpers pass their own
 * connection and database on each call. Closing either runs the delegate's close in the
 * background, or closes synchronously and then waits for an optional delay.
 */
namespace MyKernel.BI.Service.Requeteur;

#region Using Directives

using MyException.FW.Classe;
using MyDatabase.Interface;
using MyDatabase.Interface.Struct;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Service.Requeteur.Fabrique;
using MyKernel.BI.Service.Requeteur.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

#endregion Using Directives

/// <summary>
/// Requeteur SQL.
/// </summary>
public sealed partial class RequeteurClientSQL : RequeteurClientBase
{
    #region Fields

    /// <summary>
    /// Optional pause applied after closing; when it is null, as the first constructor leaves it,
    /// FermerConnexion closes in the background.
    /// </summary>
    private readonly TimeSpan? delaiFermeture;
    /// <summary>
    /// Delegate for every database operation; assigned once in the constructor.
    /// </summary>
    private readonly IRequeteurSQLSimple requeteurSql;
    #endregion Fields

    /// <summary>
    /// Constructor pour les fabriques
    /// </summary>
    public RequeteurClientSQL(ConfigurationServeur configuration, TimeSpan? timeOut = null)
    {
        // Without configuration, or when the local query-engine diagnostic switch is on, a
        // RequeteurSQL is constructed directly and timeOut is not used; otherwise the factory
        // receives both.
        if (configuration == null || Diagnostics.IsMoteurRequetageLocal)
            this.requeteurSql = new RequeteurSQL();
        else
            this.requeteurSql = FabriqueRequeteurSQLSimple.Fabriquer(configuration, timeOut);
    }

    /// <summary>
    /// Constructor pour la fermeture de la connexion sur les config excel ( autre type )
    /// </summary>
    public RequeteurClientSQL(ConfigurationServeur configuration, TimeSpan? delaiFermeture, TimeSpan? timeOut = null) : this(configuration, timeOut)
    {
        // Runs after the chained constructor has chosen the delegate, so this variant differs only
        // by the closing delay.
        this.delaiFermeture = delaiFermeture;
    }

    #region Initialiser Requete

    #region Public Methods

    public override RetourAvecErreur InitialiserRequete(IParametreRequeteur parametre)
    {
        // The cast sits before the try block, so a non-SQL parameter throws InvalidCastException
        // instead of being turned into a RetourAvecErreur.
        ParametreRequeteurSQL parametreSQL = (ParametreRequeteurSQL)parametre;
        try
        {
            // Only the selected database is serialized; it travels with the query text, connection
            // parameters built from the connection type and the parameter's timeout, the
            // null-field settings and the stop-on-error flag.
            GroupePersistantBinaire gChamps = parametreSQL.GetBaseDeDonnee().Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance);
            RetourAvecErreur retour = 
                this.requeteurSql.InitialiserRequete(parametreSQL.GetRequete(),
                                            gChamps,
                                            new ParametresConnexion(parametreSQL.GetConnexion().ConnexionType, parametreSQL.GetTimeOut()),
                                            parametreSQL.GetChampsNull(),
                                            parametreSQL.IsArreterSiErreur2());
            // A failed result from the delegate is replaced, not returned, so the caller gets a
            // message that identifies the connection.
            if (retour.IsOperationReussie == false)
            {
                var descriptionMessageConnexion = parametreSQL.GetConnexion().NomComplet;
                // The database name is appended only when the connection holds two or more
                // databases: with one database the text is NomComplet alone, with three it is
                // NomComplet, the resource separator and the selected database's name. The
                // selected database must implement INom or the cast throws.
                if (parametreSQL.GetConnexion().BaseDeDonnees.Count >= 2)
                {
                    descriptionMessageConnexion += StringResources.arw(-2049172910) + ((INom)parametreSQL.GetBaseDeDonnee()).Nom;
                }

                var message = string.Format(MyTranslation.FW.Traduction.rs_ImpossibleDOuvrirLaRequeteSQLSurConnexion0, descriptionMessageConnexion );
                // Detail keeps the delegate's message and detail, then the SQL label and the query
                // text, each on its own line.
                var detail = retour.MessageErreur + Environment.NewLine + retour.DetailErreur + Environment.NewLine + MyTranslation.FW.Traduction.rs_RequeteSQL + Environment.NewLine + parametreSQL.GetRequete();


                return new RetourAvecErreur(false, message, detail);
            }
            return retour;
        }
        catch(Exception ex)
        {
            // The exception is logged before being wrapped, and the message is rebuilt with the
            // same connection-naming rule as the failure branch.
            Journal.EcrireException(ex);
            var descriptionMessageConnexion = parametreSQL.GetConnexion().NomComplet;
            if (parametreSQL.GetConnexion().BaseDeDonnees.Count >= 2)
            {
                descriptionMessageConnexion += StringResources.arw(-2049172910) + ((INom)parametreSQL.GetBaseDeDonnee()).Nom;
            }
            var message = string.Format(MyTranslation.FW.Traduction.rs_ImpossibleDOuvrirLaRequeteSQLSurConnexion0,descriptionMessageConnexion);
            return new RetourAvecErreur(ex, true, message);
        }
    }

    public override RetourAvecErreur InitialiserRequetePourConfiguration(IParametreRequeteur parametre)
    {
        // Configuration and execution share one path, so SQL has no lighter field serialization
        // like the file-based clients.
        return InitialiserRequete(parametre);
    }
    #endregion Public Methods
    #endregion

    #region GetTableauDonnees
    public override RetourAvecErreur<List<List<object>>> GetTableauDonneePrecharged()
    {
        // Always an empty table; this client never supplies preloaded rows.
        return ( new List<List<object>>());
    }
    #endregion GetTableauDonnees

    #region GetEnregistrements
    public override IEnumerable<RetourAvecListErreur<Enregistrement>> EnumererEnregistrement()
    {
        return this.requeteurSql.EnumererEnregistrement();
    }

    public override RetourAvecErreur<int> NombreLignesZoom()
    {
        return this.requeteurSql.CountValeur();
    }
    #endregion GetEnregistrements

    internal override RetourAvecErreur<List<string>> Colonnes()                => this.requeteurSql.Colonnes();

    #region MetaTables
    /// <summary>
    /// Each metadata helper serializes the given database and builds ParametresConnexion from that
    /// connection's type and timeout, independently of what InitialiserRequete received.
    /// </summary>
    public RetourAvecErreur<List<MetaTable>> GetMetaTables(ConnexionBaseDeDonnee connexion, BaseDeDonnee baseDeDonnee,
                                                           bool withTablesClassique, bool withTablesSystem) 
                                                 => this.requeteurSql.GetMetaTables(baseDeDonnee.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance), 
                                                                           new ParametresConnexion(connexion.ConnexionType,
                                                                                                   connexion.TimeOut),
                                                                           withTablesClassique,
                                                                           withTablesSystem);

    public RetourAvecErreur<List<MetaChamp>> GetMetaChamps(string nomTableOuRequete, bool isRecupererIndex,
                                                            bool isRecupererDescription,
                                                            ConnexionBaseDeDonnee connexion, BaseDeDonnee baseDeDonnee) 
                                                        => this.requeteurSql.GetMetaChamps(nomTableOuRequete, isRecupererIndex, isRecupererDescription, 
                                                                             baseDeDonnee.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                                                             new ParametresConnexion(connexion.ConnexionType, connexion.TimeOut));


    public RetourAvecErreur<Dictionary<Tuple<string, string>, string>> GetDescriptions(List<string> nomTables, ConnexionBaseDeDonnee connexion, BaseDeDonnee baseDeDonnee) 
                                                                                                                                                         => this.requeteurSql.GetDescriptions(nomTables,
                                                                                                                                                                                    baseDeDonnee.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance),
                                                                                                                                                                                    new ParametresConnexion(connexion.ConnexionType, connexion.TimeOut));

    public void SupprimerTableDW(string nomTable, ConnexionBaseDeDonnee connexion, BaseDeDonnee baseDeDonnee)
                                                            => this.requeteurSql.SupprimerTableDW(nomTable, baseDeDonnee.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance), 
                                                                                new ParametresConnexion(connexion.ConnexionType, connexion.TimeOut));
    #endregion MetaTables

    #region FERMER CONNEXION

    protected override void FermerConnexion()
    {
        // On vas utiliser le temps d'attente lors de la fermeture pour permettre au serveur de terminer l'opération en cours
        // afin de garantir l'intégrité des réponses sur les futures requetes
        // n'y a pas de await sur le task, fire & forget
        if (this.delaiFermeture == null || this.delaiFermeture == null)
        {
            // Discarding the task means exceptions from the close go unobserved and the method
            // returns before the connection is closed.
            _ = Task.Run(FermerConnexionRequeteur);
        }
        else
        {
            // With a delay set, the close finishes first and the calling thread is then blocked
            // for the whole delay, for example two seconds of Thread.Sleep on every close.
            FermerConnexionRequeteur();
            Thread.Sleep(this.delaiFermeture.Value);
        }
    }

    private RetourAvecErreur FermerConnexionRequeteur()
    {
        // Returns null if there is no delegate; the background caller ignores the result either
        // way.
        return this.requeteurSql?.FermerConnexion();
    }
    #endregion FERMER CONNEXION


    /// <summary>
    /// Always succeeds with true, without consulting the delegate.
    /// </summary>
    public override RetourAvecErreur<bool> IsFichierSourceIdentique()
                                             => RetourAvecErreurHelper.Create(true);

    /// <summary>
    /// Not an override: it takes explicit connection parameters and a database serialized with
    /// identifier and persistence, and returns the delegate's task directly.
    /// </summary>
    public Task<RetourAvecErreur> TesterConnexion(ParametresConnexion paramConnexion, BaseDeDonnee baseDeDonnee)
                                      => this.requeteurSql.TesterConnexion(paramConnexion, baseDeDonnee.Enregistrer(EnumEnregistrerArgs.EnregistrerIdEtPersistance));
}
