/*
 * Adds table-level DDL and schema probing to the connector base: renaming and dropping tables,
 * running arbitrary statements, checking that a table exists and reading its primary key.
 * Statements go through ExecuterRequete, which opens a fresh connection with OuvrirConnexion,
 * builds a command with CreerDbCommand, runs it with no timeout and disposes both, so no
 * connection is kept between calls. Schema queries send SELECT * and let a data adapter from
 * CreerDbDataAdapter fill only the schema, with key information, into a throwaway DataTable. Most
 * failures come back as RetourAvecErreur values, and a static lock serialises CREATE TABLE
 * statements for subclasses that opt in.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MyCore.FW.Helper;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using MyTranslation.FW;

namespace MyDatabase.Data.Data.Classe
{
    /// <summary>
    /// Subclasses supply BulkCopy and CreerDbParameter, and may override GetIsolationLevel and
    /// IsCreateTableEnSerie.
    /// </summary>
    public abstract class ConnecteurDWBase : ConnecteurBase , IConnecteurDWBase
    {

        protected ConnecteurDWBase(EnumConnexion typeConnexion) : base(typeConnexion)
        {
        }

        /// <summary>
        /// Takes its connection from the caller rather than opening one as the other methods here
        /// do; rows come from the reader for the listed columns of nomTable.
        /// </summary>
        public abstract Task BulkCopy(DbConnection connection, IDataReader reader, string nomTable, List<string> colonnes, EventHandler<EventArgs<(int, bool)>> handler, CancellationToken token);


#region Create / Rename / Drop table

        /// <summary>
        /// utilisé lorsque la base ne peut pas faire de create table en même temps => ex Vertica sinon V_CATALOG.SYSTEM_TABLES trop long
        /// </summary>
        private static readonly object _LockCreate = new object();
        /// <summary>
        /// Delegates to the connection type, so callers can check support before calling
        /// RenommerTable.
        /// </summary>
        public bool IsSupporteRenommage()
        {
            return _TypeConnexion.IsSupporteRenommage();
        }

        /// <summary>
        /// Table names are spliced into the text unquoted, so they must already be valid
        /// identifiers for the target database.
        /// </summary>
        private static string RequeteRenommer(EnumConnexion typeConnexion, string ancienneTable, string nouvelleTable)
        {
            if (typeConnexion.IsIn(EnumConnexion.Oracle, EnumConnexion.OleDB))
            {
                return $"ALTER TABLE {ancienneTable} RENAME TO {nouvelleTable}";
            }

            if (typeConnexion.IsIn(EnumConnexion.SQLServer))
            {
                return $"RENAME OBJECT {ancienneTable} TO {nouvelleTable}";
            }

            // This creates nouvelleTable as a copy of ancienneTable's rows and leaves the old
            // table in place.
            if (typeConnexion.IsIn(EnumConnexion.AccessOleDB))
            {
                return $"SELECT * INTO {nouvelleTable} FROM {ancienneTable}";
            }

            if (typeConnexion.IsIn(EnumConnexion.PostgreSQL))
            {
                return $"ALTER TABLE {ancienneTable} RENAME TO {nouvelleTable}";
            }

            if (typeConnexion.IsIn(EnumConnexion.MySQL))
            {
                return $"ALTER TABLE {ancienneTable} RENAME TO {nouvelleTable}";
            }


            // Fallback for any connection type not listed above; it is the same text used for
            // Oracle, OleDB, PostgreSQL and MySQL.
            return $"ALTER TABLE {ancienneTable} RENAME TO {nouvelleTable}";


        }

        /// <summary>
        /// Errors from running the statement come back as the result of ExecuterRequete, with
        /// logging on; the catch wraps any exception that still escapes.
        /// </summary>
        public IRetourAvecErreur RenommerTable(string ancienneTable,string nouvelleTable)
        {
            try
            {
                return ExecuterRequete(RequeteRenommer(_TypeConnexion, ancienneTable,nouvelleTable),true);
            }
            catch (Exception res)
            {
                return new RetourAvecErreur(res, false);
            }
        }


        public IRetourAvecErreur SupprimerTable(string nomTable)
        {
            try
            {
                // Passes false so a failed drop, for example of a table that does not exist, is
                // not written to the journal; the caller still receives the error result.
                return ExecuterRequete($"DROP TABLE {nomTable}",false);
            }
            catch (Exception res)
            {
                // Adds a translated message naming the table to the wrapped exception.
                return new RetourAvecErreur(res, false, string.Format(Traduction.rs_ImpossibleSupprimerTable, nomTable));
            }
        }

        /// <summary>
        /// Only text that begins exactly with CREATE TABLE (any case) is serialised, and only when
        /// IsCreateTableEnSerie returns true; for example " create table t" with a leading space
        /// does not take the lock, and every other statement runs without it.
        /// </summary>
        public RetourAvecErreur<int> ExecuterRequete(string requete, bool isLoguerErreur)
        {

            if (IsCreateTableEnSerie() && requete.StartsWith("CREATE TABLE", StringComparison.OrdinalIgnoreCase))
            {
                // The lock is static, so it serialises across all instances of every subclass in
                // the process.
                lock (_LockCreate)
                {
                    return ExecuterRequeteInnerSeul(requete, isLoguerErreur);
                }
            }

            return ExecuterRequeteInnerSeul(requete, isLoguerErreur);
        }

        /// <summary>
        /// Opens and disposes its own connection and command; the result is the ExecuteNonQuery row
        /// count. Any exception, including one from ExecuteNonQuery, is returned as an error and
        /// written to the journal only when isLoguerErreur is true.
        /// </summary>
        private RetourAvecErreur<int> ExecuterRequeteInnerSeul(string requete, bool isLoguerErreur)
        {
            try
            {
                using (var dbConnection1 = OuvrirConnexion())
                {
                    if (!dbConnection1.IsOperationReussie) return dbConnection1.ToRetour<int>();
                    var dbConnection = dbConnection1.Retour!;
                    using (var creerDbCommand = CreerDbCommand(dbConnection, requete))
                    {
                        if (!creerDbCommand.IsOperationReussie) return creerDbCommand.ToRetour<int>();
                        // Zero removes the command timeout, so long-running DDL is not cut off.
                        creerDbCommand.Retour!.CommandTimeout = 0;
                        return creerDbCommand.Retour.ExecuteNonQuery();
                    }
                }

              
            }
            catch (Exception ex)
            {
                if (isLoguerErreur)
                {
                    Journal.EcrireException(ex);
                }
                return new RetourAvecErreur<int>(ex, true);
            }
         
        }



        /// <summary>
        /// Adds a parameter with only a name and a type and no value; it comes from the
        /// provider-specific CreerDbParameter so that it matches the command's provider.
        /// </summary>
        public void AjouterParametre(DbCommand command, string nom, DbType type)
        {
            DbParameter parameter = CreerDbParameter();
            parameter.ParameterName = nom;
            parameter.DbType = type;
            command.Parameters.Add(parameter);
        }

        protected abstract DbParameter CreerDbParameter();

        /// <summary>
        /// Level used by OuvrirTransaction; subclasses can override it to supply another level.
        /// </summary>
        public virtual IsolationLevel GetIsolationLevel()
        {
            return IsolationLevel.ReadUncommitted;
        }

        /// <summary>
        /// The transaction is not returned: afterwards it is reached through dbCommand.Transaction
        /// for commit or rollback. On failure it logs the exception and returns it as an error.
        /// </summary>
        public RetourAvecErreur OuvrirTransaction(DbConnection dbConnection, DbCommand dbCommand)
        {
            DbTransaction? transaction = null;
            try
            {

                transaction = dbConnection.BeginTransaction(GetIsolationLevel());
                dbCommand.Transaction = transaction;
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                // transaction is still null if BeginTransaction itself threw, so the rollback only
                // runs when the failure came from attaching it to the command.
                transaction?.Rollback();
                return new RetourAvecErreur(ex, true);
            }
        }


        /// <summary>
        /// Read by ExecuterRequete on every call to decide whether CREATE TABLE takes the static
        /// lock.
        /// </summary>
        protected virtual bool IsCreateTableEnSerie()
        {
            return false;
        }

#endregion

#region Gestion cle primaire

        /// <summary>
        /// Tests existence by asking for the schema of SELECT * FROM nomTable. A missing table
        /// makes the probe throw, and the catch turns that into an error result, so a successful
        /// call carries true and absence shows up as a failed operation rather than as false.
        /// </summary>
        public RetourAvecErreur<bool> IsTableExiste(string nomTable)
        {
            try
            {
                using (RetourAvecErreurDisposable<DbConnection> retourAvecErreurDisposableDbConnection = OuvrirConnexion())
                {
                    if (!retourAvecErreurDisposableDbConnection.IsOperationReussie)
                    {
                        // Builds the result explicitly with value false, copying the connection's
                        // message and detail.
                        return new RetourAvecErreur<bool>(false, retourAvecErreurDisposableDbConnection.IsOperationReussie,
                            retourAvecErreurDisposableDbConnection.MessageErreur,
                            retourAvecErreurDisposableDbConnection.DetailErreur,false);
                    }
                    DbConnection connection = retourAvecErreurDisposableDbConnection.Retour!;
                    using (RetourAvecErreurDisposable<DbCommand> retourAvecErreurDisposableDbCommand =
                        CreerDbCommand(connection, "SELECT * FROM " + nomTable))
                    {
                        if (!retourAvecErreurDisposableDbCommand.IsOperationReussie)
                        {
                            return retourAvecErreurDisposableDbCommand.ToRetour<bool>();
                        }
                        using (DbDataAdapter preFlightAdapter = CreerDbDataAdapter())
                        {
                            preFlightAdapter.SelectCommand = retourAvecErreurDisposableDbCommand.Retour!;
                            // AddWithKey makes FillSchema also read key information;
                            // GetChampsClePrimaire and HasClePrimaire depend on this for
                            // PrimaryKey to be filled.
                            preFlightAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                            using (DataTable preFlightSchema = new DataTable())
                            {
                                // The schema is discarded; only whether this call throws matters.
                                preFlightAdapter.FillSchema(preFlightSchema, SchemaType.Source);
                            }
                        }

                        return RetourAvecErreurHelper.Create(true);
                    }
                }
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<bool>(ex, true);
            }
        }

        /// <summary>
        /// Uses the same schema probe as IsTableExiste but has no catch, so an exception from
        /// FillSchema, for example on a missing table, reaches the caller.
        /// </summary>
        public RetourAvecErreur<List<string>> GetChampsClePrimaire(string nomTable)
        {
            using (RetourAvecErreurDisposable<DbConnection> retourAvecErreurDisposableDbConnection =
                OuvrirConnexion())
            {
                if (!retourAvecErreurDisposableDbConnection.IsOperationReussie)
                    return retourAvecErreurDisposableDbConnection.ToRetour<List<string>>();
                DbConnection connection = (DbConnection)retourAvecErreurDisposableDbConnection.Retour;

                using (RetourAvecErreurDisposable<DbCommand> retourAvecErreurDisposableDbCommand =
                    CreerDbCommand(connection, "SELECT * FROM " + nomTable))
                {
                    if (!retourAvecErreurDisposableDbCommand.IsOperationReussie)
                        return retourAvecErreurDisposableDbCommand.ToRetour<List<string>>();
                    using (DbDataAdapter preFlightAdapter = CreerDbDataAdapter())
                    {
                        preFlightAdapter.SelectCommand = retourAvecErreurDisposableDbCommand.Retour!;

                        preFlightAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                        using (DataTable preFlightSchema = new DataTable())
                        {
                            preFlightAdapter.FillSchema(preFlightSchema, SchemaType.Source);
                            // Example: a key on Id and Annee yields a list holding both names; a
                            // table without a key yields an empty list.
                            return preFlightSchema.PrimaryKey.Select((c => c.ColumnName)).ToList();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Uses the same probe as GetChampsClePrimaire, reduced to whether PrimaryKey has any
        /// column; it also has no catch.
        /// </summary>
        public RetourAvecErreur<bool> HasClePrimaire(string nomTable)
        {
            using (RetourAvecErreurDisposable<DbConnection> retourAvecErreurDisposableDbConnection =
                OuvrirConnexion())
            {
                if (!retourAvecErreurDisposableDbConnection.IsOperationReussie)
                    return retourAvecErreurDisposableDbConnection.ToRetour<bool>();
                DbConnection connection = (DbConnection)retourAvecErreurDisposableDbConnection.Retour;
                using (RetourAvecErreurDisposable<DbCommand> retourAvecErreurDisposableDbCommand =
                    CreerDbCommand(connection, "SELECT * FROM " + nomTable))
                {
                    if (!retourAvecErreurDisposableDbCommand.IsOperationReussie)
                        return retourAvecErreurDisposableDbCommand.ToRetour<bool>();
                    using (DbDataAdapter preFlightAdapter = CreerDbDataAdapter())
                    {
                        preFlightAdapter.SelectCommand = retourAvecErreurDisposableDbCommand.Retour!;
                        preFlightAdapter.MissingSchemaAction = MissingSchemaAction.AddWithKey;
                        using (DataTable preFlightSchema = new DataTable())
                        {
                            preFlightAdapter.FillSchema(preFlightSchema, SchemaType.Source);
                            return preFlightSchema.PrimaryKey.Length != 0;
                        }
                    }
                }
            }
        }

        public IRetourAvecErreur SupprimerClePrimaire(string nomTable)
        {
     
            string requete;
            if (_TypeConnexion.IsIn(EnumConnexion.SQLServer))
            {
                requete = "ALTER TABLE " + nomTable + " DROP CONSTRAINT";
                return ExecuterRequete(requete, true);
            }

            // Other connection types look up the constraint name first and return that lookup's
            // failure unchanged, before any ALTER is sent.
            var nomClePrimaire = GetNomClePrimaire(nomTable);
            if (!nomClePrimaire.IsOperationReussie)
                return nomClePrimaire;

            requete = "ALTER TABLE " + nomTable + " DROP CONSTRAINT " + nomClePrimaire.Retour!;


            return ExecuterRequete(requete, true);
        }

#endregion
    }
}
