using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using MyIdentity.BI.MyEditeur;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using GalroVik.FW.MyEnum;
using MyKernel.BI.Service.Requeteur.Interface;
using MyDatabase.Interface;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.MyEnum;
using MyDatabase.Interface.Struct;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.Execution.Classe;
using MyTranslation.FW.Helper;

namespace MyKernel.BI.Service.Requeteur
{
    /// <summary>
    ///     Requeteur SQL
    /// </summary>
    /// <seealso cref="MyKernel.BI.Service.Requeteur.Interface.IRequeteurSQLSimple" />
    public sealed class RequeteurSQL : IRequeteurSQLSimple, IEnumerableSimple
    {
        #region Fields

        /// <summary>
        ///     requêteur
        /// </summary>
        private MyKernel.BI.BI.Classe.RequeteurSQL requeteur;

        /// <summary>
        /// Walks the query's records page by page. Each page carries its records with their own
        /// error lists.
        /// </summary>
        private IEnumerator<Page<RetourAvecListErreur<Enregistrement>>>? enumerator = null;

        #endregion

        #region Constructors

        /// <summary>
        ///     Initialise une nouvelle instance de la classe <see cref="RequeteurSQL"/>.
        /// </summary>
        public RequeteurSQL()
        {
        }

        private readonly DateTime _lancement = DateTime.Now;

        /// <summary>La requête de ce requêteur, dans la liste des opérations en cours du serveur.</summary>
        public TacheEnCours GetTacheEnCours() => new TacheEnCours(null, string.Empty, nameof(RequeteurSQL), _lancement, EnumTypeTache.RequeteSQL, MyKernel.BI.Moteur.MyEnum.EnumEtatProgression.EnCours, 0, string.Empty, string.Empty);

        #endregion

        #region IRequeteurSQLSimple Membres

        /// <summary>
        ///     Retourne la version des logiciels
        /// </summary>
        /// <returns>version des logiciels</returns>
        public string GetVersion()
        {
            // Reports the full version of the publisher's software, not the version of the
            // database.
            return Editeur.VersionComplete;
        }

        /// <summary>
        ///     Initialise la requête.
        /// </summary>
        /// <param name="reqSQL"> request SQL. </param>
        /// <param name="gpBaseDeDonnee"> The database group. </param>
        /// <param name="paramConnexion"> Connection parameters. </param>
        /// <param name="champsNull"> champs null. </param>
        /// <param name="isArreterSiErreur"> is arrêter si erreur. </param>
        /// <returns>
        ///     A resultat.
        /// </returns>
        public RetourAvecErreur InitialiserRequete(string reqSQL, GroupePersistantBinaire gpBaseDeDonnee,
            ParametresConnexion paramConnexion, List<int>? champsNull, bool isArreterSiErreur)
        {
            try
            {
                BaseDeDonnee bd =
                    BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion(string.Empty, paramConnexion.ConnexionType);
                // Restoring from the persisted group must happen before the requeteur is built,
                // because the requeteur receives the configured database object.
                EnregistrableHelper.Charger(bd, gpBaseDeDonnee, EnumEnregistrerArgs.Restaure);
                this.requeteur = new MyKernel.BI.BI.Classe.RequeteurSQL(paramConnexion, bd, reqSQL, champsNull, isArreterSiErreur);
                // Opening the query is the first point that touches the database. Any earlier step
                // that throws is caught below.
                RetourAvecErreur resultat = this.requeteur.OuvrirRequete();

                if (!resultat.IsOperationReussie)
                {
                    EnumLogHelper.Ecrire(EnumJournalDiagnostic.Complet, () => resultat.ToString());

                    // Clears the requeteur and the enumerator so a failed open leaves nothing
                    // half-initialised. The caller receives the open error, not the result of
                    // closing.
                    this.FermerConnexion();
                    return resultat;
                }

                // The enumerator exists only after a successful open. MoveNext and Current depend
                // on it, and Reset does nothing without it.
                this.enumerator = this.requeteur.GetEnregistrements().AsEnumerablePage().GetEnumerator();

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception);
            }
        }

        /// <summary>
        ///     Ferme la connexion.
        /// </summary>
        /// <returns>
        ///     A resultat.
        /// </returns>
        public RetourAvecErreur FermerConnexion()
        {
            try
            {
                EnumLogHelper.Ecrire(EnumJournalDiagnostic.Complet, () => "FermerConnexion");

                // The execution is marked as cancelled before the reference is dropped, so work
                // still tied to the old requeteur can see the cancellation.
                this.requeteur?.SetEtatExecution(EnumEtatExecution.Annule);
                this.requeteur = null;
                // Disposing the enumerator and setting it to null makes a second call harmless.
                // This matters because the finalizer calls this method again after an explicit
                // close.
                if (enumerator != null)
                {
                    enumerator.Dispose();
                    enumerator = null;
                }

                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception);
            }
        }

        /// <summary>
        ///     Compte le nombre de lignes
        /// </summary>
        /// <returns>
        ///     A RetourAvecErreur&lt;int&gt;
        /// </returns>
        public RetourAvecErreur<int> CountValeur()
        {
            try
            {
                // Before InitialiserRequete succeeds, or after FermerConnexion, requeteur is null.
                // The resulting exception is logged and returned as an error result rather than
                // thrown.
                return this.requeteur.CountValeur();
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<int>(exception);
            }
        }

        /// <summary>
        ///     Colonnes.
        /// </summary>
        /// <returns>
        ///     A RetourAvecErreur&lt;List&lt;string&gt;&gt;
        /// </returns>
        public RetourAvecErreur<List<string>> Colonnes()
        {
            try
            {
                // Column headers come from the open requeteur, so the same rule applies: with no
                // open query this returns an error result.
                return RetourAvecErreurHelper.Create(this.requeteur.GetEnTetes());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<List<string>>(exception);
            }
        }

        /// <summary>
        ///     Move next.
        /// </summary>
        /// <returns>
        ///     A RetourAvecErreur&lt;bool&gt;
        /// </returns>
        public RetourAvecErreur<bool> MoveNext()
        {
            try
            {
                // The null-forgiving operator only silences the compiler. Calling this without an
                // open query raises an exception, which is returned as an error result.
                return RetourAvecErreurHelper.Create(enumerator!.MoveNext());
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<bool>(exception);
            }
        }

        public RetourAvecErreur Reset()
        {
            try
            {
                // With no open query this returns success without doing anything.
                enumerator?.Reset();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur(exception);
            }
        }

        public RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>> Current()
        {
            try
            {
                // Returns whatever page the enumerator currently holds. Callers are expected to
                // call MoveNext first and check that it returned true.
                return RetourAvecErreurHelper.Create(enumerator!.Current);
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<Page<RetourAvecListErreur<Enregistrement>>>(exception);
            }
        }

        /// <summary>
        /// Récupère la meta table.
        /// </summary>
        /// <param name="gpBaseDeDonnee">The database group.</param>
        /// <param name="paramConnexion">The connection parameters.</param>
        /// <param name="withTablesClassique">if set to <c>true</c> [with tables classique].</param>
        /// <param name="withTablesSystem">if set to <c>true</c> [with tables system].</param>
        /// <returns>
        /// la table
        /// </returns>
        public RetourAvecErreur<List<MetaTable>> GetMetaTables(GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion paramConnexion, bool withTablesClassique, bool withTablesSystem)
        {
            try
            {
                return ConstruireConnecteur(gpBaseDeDonnee, paramConnexion).GetMetaTables(withTablesClassique, withTablesSystem);
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<List<MetaTable>>(exception);
            }
        }

        /// <summary>
        /// Récupère le descriptif des champs
        /// </summary>
        /// <param name="nomTableOuRequete">Nom de la table ou requete</param>
        /// <param name="isRecupererIndex">Indique si on récupère les index</param>
        /// <param name="isRecupererDescription">Indique si on récupère les descriptions</param>
        /// <param name="gpBaseDeDonnee">The database group.</param>
        /// <param name="paramConnexion">The connection parameters.</param>
        /// <returns>
        /// les champs
        /// </returns>
        public RetourAvecErreur<List<MetaChamp>> GetMetaChamps(string nomTableOuRequete, bool isRecupererIndex, bool isRecupererDescription, GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion paramConnexion)
        {
            try
            {
                return ConstruireConnecteur(gpBaseDeDonnee, paramConnexion).GetMetaChamps(nomTableOuRequete, isRecupererIndex, isRecupererDescription);
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<List<MetaChamp>>(exception);
            }
        }

        /// <summary>
        /// Recupère les descriptions des tables et champs de table
        /// </summary>
        /// <param name="nomTables">Nom des tables</param>
        /// <param name="gpBaseDeDonnee">The database group.</param>
        /// <param name="paramConnexion">The connection parameters.</param>
        /// <returns>
        /// descriptions
        /// </returns>
        public RetourAvecErreur<Dictionary<Tuple<string, string>, string>> GetDescriptions(List<string> nomTables, GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion paramConnexion)
        {
            try
            {
                return ConstruireConnecteur(gpBaseDeDonnee, paramConnexion).GetDescriptions(nomTables);
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
                return new RetourAvecErreur<Dictionary<Tuple<string, string>, string>>(exception);
            }
        }

        #endregion

        public void SupprimerTableDW(string nomTable, GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion paramConnexion)
        {
            try
            {
                ((IConnecteurDWBase)ConstruireConnecteur(gpBaseDeDonnee, paramConnexion)).SupprimerTable(nomTable);
            }
            catch (Exception exception)
            {
                Journal.EcrireException(exception);
            }
        }

        #region Méthodes

        #region Méthodes publiques

        /// <summary>
        /// Tester la connexion
        /// </summary>
        /// <param name="paramConnexion">The connection parameters.</param>
        /// <param name="gpBaseDeDonnee"></param>
        /// <returns>
        /// résultat
        /// </returns>
        public async Task<RetourAvecErreur> TesterConnexion(ParametresConnexion paramConnexion, GroupePersistantBinaire gpBaseDeDonnee)
        {
            try
            {
                // The connector is built before Task.Run, so a failure while restoring the
                // database settings is thrown on the caller's thread and caught below. Only the
                // connection test itself runs on the thread pool.
                var connecteurBase = ConstruireConnecteur(gpBaseDeDonnee, paramConnexion);
                return await Task.Run(() => TesterConnexion(paramConnexion.ConnexionType, connecteurBase));

            }
            catch (Exception exception)
            {
                // This catch does not write to the journal, unlike every other handler in this
                // class. The exception only reaches the caller through the returned result.
                return new RetourAvecErreur(exception);
            }
        }

        /// <summary>
        /// Runs synchronously on the calling thread. The connection opened here stays open until
        /// the method returns, and the using disposes it on every path, including the SQLite
        /// branch.
        /// </summary>
        public static RetourAvecErreur TesterConnexion(EnumConnexion connexionType, IConnecteurBase connecteur)
        {
            using RetourAvecErreurDisposable<DbConnection> retourOuvrirConnexion = connecteur.OuvrirConnexion();
            if (connexionType.IsSQLite())
            {
                // For SQLite the outcome comes from reading the table list over that connection,
                // and the result of opening it is not returned. Both flags are false, so the call
                // carries the least metadata the connector allows.
                return connecteur.GetMetaTables(false, false).ToRetourAvecErreur();
            }

            // For every other connection type, success or failure is exactly the result of opening
            // the connection.
            return retourOuvrirConnexion.ToRetourAvecErreur();
        }

        #endregion

        #region Méthodes privées

        /// <summary>
        /// Constuire Connecteur
        /// </summary>
        /// <param name="gpBaseDeDonnee">The database group.</param>
        /// <param name="paramConnexion">The connection parameters.</param>
        /// <returns>
        /// connecteur
        /// </returns>
        private static IConnecteurBase ConstruireConnecteur(GroupePersistantBinaire gpBaseDeDonnee, ParametresConnexion paramConnexion)
        {
            // The database object is created for the connection type and then restored from the
            // persisted group. Its name and read-only parameters therefore come from the group,
            // and every metadata call rebuilds a fresh connector.
            BaseDeDonnee bd = BaseDeDonneeHelper.CreerBaseDeDonneeSelonTypeConnexion(string.Empty, paramConnexion.ConnexionType);
            EnregistrableHelper.Charger(bd, gpBaseDeDonnee, EnumEnregistrerArgs.Restaure);
            return FabriqueConnecteur.GetConnecteur(paramConnexion, bd.ReadOnlyParametre, bd.Nom);
        }

        #endregion

        #endregion

        #region Finalizers

        /// <summary>
        ///     Ferme la connexion lors de la finalisation.
        /// </summary>
        ~RequeteurSQL()
        {
            EnumLogHelper.Ecrire(EnumJournalDiagnostic.Complet, () => "~RequeteurSQL");

            // FermerConnexion catches every exception itself, so nothing thrown during cleanup can
            // escape the finalizer.
            this.FermerConnexion();
        }

        #endregion
    }
}
