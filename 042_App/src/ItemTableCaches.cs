using System.Collections.Generic;
using System.Linq;
using MyDatabase.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Requeteur;
using MyPersistance.FW.Persistance.Classe;

/// <summary>
/// The tables that each database of a connection holds, read again from the databases through the project's server
/// into the connection's list of table names; a database that can't be read ends the reading with its error.
/// </summary>
internal static class ItemTableCaches
{
    internal static IRetourAvecErreur ChargerCache(ConnexionBaseDeDonnee connexion, ConfigurationServeur configuration, bool isAvecTablesSysteme)
    {
        using RequeteurClientSQL requeteur = new RequeteurClientSQL(configuration);
        foreach (BaseDeDonnee baseDeDonnee in connexion.BaseDeDonnees)
        {
            RetourAvecErreur<List<MetaTable>> tables = requeteur.GetMetaTables(connexion, baseDeDonnee, true, isAvecTablesSysteme);
            if (!tables.IsOperationReussie)
            {
                return tables;
            }
            baseDeDonnee.NomTables.Clear();
            baseDeDonnee.NomTables.AddRange(tables.Retour.Select(table => new ItemTable(table.Nom, table.Schema, false)));
        }
        return RetourAvecErreur.OperationReussie;
    }
}
