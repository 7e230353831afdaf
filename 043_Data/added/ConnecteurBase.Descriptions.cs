using System;
using System.Collections.Generic;
using System.Data.Common;

using MyDatabase.Interface.MyEnum;
using MyException.FW.Classe;

namespace MyDatabase.Data.Data.Classe;

/// <summary>
/// The descriptions of tables read in a given database (called by OdbcDatabaseConnector for the tables that name
/// their database): like GetDescriptions(connexion, tables), a connector that does not override it has none.
/// </summary>
public abstract partial class ConnecteurBase
{
    protected virtual RetourAvecErreur<Dictionary<Tuple<string, string>, string>> GetDescriptions(DbConnection connexion, List<string> nomTables, string database)
    {
        return RetourAvecErreurHelper.CreateAvecErreur<Dictionary<Tuple<string, string>, string>>(
            null,
            $"GetDescriptions n'est pas supporté avec le connecteur {_TypeConnexion.GetLibelle()}.");
    }
}
