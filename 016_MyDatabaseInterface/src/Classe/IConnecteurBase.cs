/*
 * Adds metadata queries on top of the simple connector: listing tables, with ordinary and system
 * tables chosen separately, reading fields with optional index and description data, fetching
 * descriptions for a set of tables, and listing indexes other than the primary key.
 */
using MyDatabase.Interface.Classe;
using MyException.FW.Classe;
using System;
using System.Collections.Generic;

namespace MyDatabase.Interface.Classe
{
    public interface IConnecteurBase : IConnecteurSimpleBase
    {
        RetourAvecErreur<List<MetaTable>> GetMetaTables(bool withTablesClassique, bool withTablesSystem);
        RetourAvecErreur<List<MetaChamp>> GetMetaChamps(string nomTableOuRequete, bool isRecupererIndex, bool isRecupererDescription);
        RetourAvecErreur<Dictionary<Tuple<string, string>, string>> GetDescriptions(List<string> nomTables);
        RetourAvecErreur<List<InformationIndex>> GetIndexSansClePrimaire(string nomTable);
    }
}
