using System;
using System.Collections.Generic;
using System.Data.Common;

using MyDatabase.Data.Config;
using MyDatabase.Data.Data.Classe;
using MyDatabase.Interface;
using MyException.FW.Classe;

/// <summary>
/// The SQLite fields of a table or query, read from the reader's schema (ConnecteurBase.GetMetaChamps
/// sends SQLite here, since the connector has no data adapter).
/// </summary>
internal sealed partial class SqliteConnector
{
    internal RetourAvecErreur<List<MetaChamp>> GetMetaChampBase(DbConnection connexion, string nomTableOuRequete, bool isRecupererIndex, bool isRecupererDescription)
    {
        bool isTable = !nomTableOuRequete.StartsWith(Constantes.SELECT, StringComparison.OrdinalIgnoreCase);
        using RetourAvecErreurDisposable<DbCommand> retourCommand = CreerDbCommand(connexion, isTable ? Constantes.SELECT_ALL_FROM + nomTableOuRequete : nomTableOuRequete);
        if (!retourCommand.IsOperationReussie) return retourCommand.ToRetour<List<MetaChamp>>();

        var parametres = new ParametresExecuteReaderToMetaChamps(nomTableOuRequete, retourCommand.Retour!, [], null!, false, [], []);
        ExecuteReaderToMetaChamps(parametres);
        return RetourAvecErreurHelper.Create(parametres.MetaChamps);
    }
}
