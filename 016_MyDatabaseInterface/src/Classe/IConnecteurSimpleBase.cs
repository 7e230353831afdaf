/*
 * Minimal connector contract, in which commands are created on an existing connection, so
 * OuvrirConnexion comes first and its DbConnection is passed to CreerDbCommand.
 */
using MyException.FW.Classe;
using System;
using System.Data;
using System.Data.Common;

namespace MyDatabase.Interface.Classe;
public interface IConnecteurSimpleBase
{
    RetourAvecErreurDisposable<DbConnection> OuvrirConnexion();
    RetourAvecErreurDisposable<DbCommand> CreerDbCommand(DbConnection connection, string commandText);
    RetourAvecErreur<object> ExecuterScalaire(string requete);
    bool VerifierException(Exception ex);
    object? GetValeur(IDataReader dataReader, int indexColonne);
}
