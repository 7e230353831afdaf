/*
 * Opens connections and builds commands for a provider whose objects subclasses create with
 * CreerDbConnection and CreerDbCommand, and reads column values from a data reader in a normalised
 * form. OuvrirConnexion and CreerDbCommand wrap their objects in disposable result wrappers and
 * turn exceptions into logged failure results, which ExecuterScalaire checks before going on.
 * GetValeur reads one column, maps DBNull to null, can trim trailing spaces from strings, and then
 * passes the value through ConvertirEnTypeCompatibleTelbeZa. Subclasses must assign
 * _ConnectionStringBuilder before any connection is opened.
 */
using System;
using System.Data;
using System.Data.Common;
using MyDatabase.Interface.Classe;
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using GalroVik.FW.Diagnostics;
using GalroVik.FW.Events;
using GalroVik.FW.Helper;
using MyTranslation.FW;

namespace MyDatabase.Data.Data.Classe
{
    public abstract class ConnecteurSimpleBase : IConnecteurSimpleBase
    {
        /// <summary>
        /// Declared null! and never set here; OuvrirConnexion reads its ConnectionString on every
        /// call.
        /// </summary>
        protected DbConnectionStringBuilder _ConnectionStringBuilder = null!;


        protected abstract DbConnection CreerDbConnection();
        protected abstract DbCommand CreerDbCommand();

        protected ConnecteurSimpleBase()
        {
        }


        /// <summary>
        /// Creates and opens a new connection on each call; the caller disposes it through the
        /// returned wrapper. Failures are logged and returned with only a message and no exception
        /// attached.
        /// </summary>
        public RetourAvecErreurDisposable<DbConnection> OuvrirConnexion()
        {
            try
            {
                var connection = CreerDbConnection();
                connection.ConnectionString = _ConnectionStringBuilder.ConnectionString;
                connection.Open();

                return new RetourAvecErreurDisposable<DbConnection>(connection, true);
            }
            catch (AggregateException ex)
            {
                Journal.EcrireException(ex);
                // Reports the first inner exception's message instead of the aggregate's own
                // message.
                return new RetourAvecErreurDisposable<DbConnection>((Exception?)null, false, ex.InnerExceptions[0].Message);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreurDisposable<DbConnection>((Exception?)null, false, ex.Message);
            }
        }

 
        /// <summary>
        /// Echoes the SQL to ConsoleHelper, lets the subclass prepare the connection, then builds a
        /// command bound to that connection with no timeout.
        /// </summary>
        public RetourAvecErreurDisposable<DbCommand> CreerDbCommand(DbConnection connection, string commandText)
        {
            try
            {
                ConsoleHelper.WriteRequete(commandText);

                // Hook that runs on every command creation, before the command exists; the default
                // does nothing.
                InitialiserCommande(connection);

                DbCommand dbCommand = CreerDbCommand();
                dbCommand.CommandTimeout = 0;
                dbCommand.Connection = connection;
                dbCommand.CommandText = commandText;
                return new RetourAvecErreurDisposable<DbCommand>(dbCommand, true);
            }
            catch (Exception ex)
            {
                Journal.EcrireException(ex);
                return new RetourAvecErreurDisposable<DbCommand>((Exception?)null, false, ex.Message);
            }
        }

        protected virtual void InitialiserCommande(DbConnection connection)
        {

        }


        /// <summary>
        /// The result is the first column of the first row, or null when there are no rows;
        /// exceptions from ExecuteScalar are not caught here.
        /// </summary>
        public RetourAvecErreur<object> ExecuterScalaire(string requete)
        {
            using (RetourAvecErreurDisposable<DbConnection> retourAvecErreurDisposableDbConnection =
                       OuvrirConnexion())
            {
                if (!retourAvecErreurDisposableDbConnection.IsOperationReussie)
                    return retourAvecErreurDisposableDbConnection.ToRetour<object>();
                DbConnection connection = (DbConnection)retourAvecErreurDisposableDbConnection.Retour;
                using (RetourAvecErreurDisposable<DbCommand> retourAvecErreurDisposableDbCommand =
                           CreerDbCommand(connection, requete))
                {
                    if (!retourAvecErreurDisposableDbCommand.IsOperationReussie)
                        return retourAvecErreurDisposableDbCommand.ToRetour<object>();
                    return retourAvecErreurDisposableDbCommand.Retour!.ExecuteScalar()!;
                }
            }
        }
        /// <summary>
        /// Maps provider types onto a smaller set: float becomes double, byte arrays become strings
        /// through BlobHelper, other arrays become their ToString, short, byte and sbyte become
        /// int, and uint becomes double. Any other value is returned unchanged. byte[] is tested
        /// before Array because it is also an Array.
        /// </summary>
        protected virtual object ConvertirEnTypeCompatibleTelbeZa(object value)
        {
            if (value is float)
            {
                float flote = (float)value;
                // Going through decimal keeps the float's short decimal form: 0.1f gives 0.1
                // rather than 0.100000001490116.
                double doublenumber = (double)(decimal)flote;
                return doublenumber;
            }

            if (value is byte[] blob)
            {
                return BlobHelper.ConvertToString(blob);
            }

            if (value is Array array)
            {
                // For an array this gives its type name, such as System.Int32[], not its elements.
                return array.ToString();
            }

            if (value is short smallint)
            {
                int val = smallint;
                return val;
            }
            // uint can exceed int.MaxValue, so it widens to double; for example 4000000000 stays
            // exact.
            if (value is uint uintType)
            {
                double val = uintType;
                return val;
            }
            if (value is byte byteval)
            {
                int val = byteval;
                return val;
            }
            if (value is sbyte sbyteVal)
            {
                int val = sbyteVal;
                return val;
            }

            return value;
        }



        /// <summary>
        /// Subclasses return true to make GetValeur apply TrimEnd to string values.
        /// </summary>
        protected virtual bool HasTrimChar()
        {
            return false;
        }

        public virtual bool VerifierException(Exception ex)
        {
            // Matches InvalidOperationException and its subclasses only.
            if(ex is InvalidOperationException) return true;
            return false;
        }

        /// <summary>
        /// Fallback used when the indexer throws in GetValeur; the default repeats the same read,
        /// so the exception escapes unless a subclass overrides this.
        /// </summary>
        protected virtual object GetValeurGererErreur(IDataReader dataReader, int indexColonne)
        {
            return dataReader[indexColonne];
        }

        public object? GetValeur(IDataReader dataReader, int indexColonne)
        {

            object res;
            try
            {
                res = dataReader[indexColonne];
            }
            catch (Exception )
            {
               res = GetValeurGererErreur(dataReader, indexColonne);
               
            }
          
            // DBNull is turned into null before conversion, so ConvertirEnTypeCompatibleTelbeZa
            // never receives DBNull.
            if (res == DBNull.Value)
            {
                return null;
            }

           
            object valeurEnObject = res;

            if (HasTrimChar() )
            {

                // Example: "ABC  " comes back as "ABC" when HasTrimChar is true; non-string values
                // are left untouched.
                if (valeurEnObject is string sVal )
                {
                    valeurEnObject = sVal.TrimEnd();
                }
            }



            return ConvertirEnTypeCompatibleTelbeZa(valeurEnObject);
        }
    }
}
