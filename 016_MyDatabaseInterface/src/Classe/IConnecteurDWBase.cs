/*
 * Extends the metadata connector with write-side operations: renaming and dropping tables, running
 * statements that return an int, adding typed parameters to a command, opening a transaction at
 * the connector's isolation level, bulk copying rows, and checking whether a table exists and what
 * its primary key is.
 */
using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Events;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

namespace MyDatabase.Interface.Classe;
public interface IConnecteurDWBase : IConnecteurBase, IConnecteurSimpleBase
{
    bool IsSupporteRenommage();
    IRetourAvecErreur RenommerTable(string ancienneTable, string nouvelleTable);
    IRetourAvecErreur SupprimerTable(string nomTable);
    RetourAvecErreur<int> ExecuterRequete(string requete, bool isLoguerErreur);
    void AjouterParametre(DbCommand command, string nom, DbType type);
    IsolationLevel GetIsolationLevel();
    RetourAvecErreur OuvrirTransaction(DbConnection dbConnection, DbCommand dbCommand);
    /// <summary>
    /// Copies rows from an IDataReader into the named table over a connection the caller supplies;
    /// handler receives a row count paired with a completion flag, and token lets the caller cancel
    /// the copy.
    /// </summary>
    Task BulkCopy(DbConnection connection, IDataReader reader, string nomTable, List<string> colonnes, EventHandler<EventArgs<(int nombreLignesCopier, bool isCopyCompleted)>> handler, CancellationToken token);
    RetourAvecErreur<bool> IsTableExiste(string nomTable);
    RetourAvecErreur<bool> HasClePrimaire(string nomTable);
    RetourAvecErreur<List<string>> GetChampsClePrimaire(string nomTable);
    IRetourAvecErreur SupprimerClePrimaire(string nomTable);
}
