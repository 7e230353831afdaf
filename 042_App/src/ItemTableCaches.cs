using System.Collections.Generic;
using System.Linq;
using MyDatabase.Interface;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Requeteur;

/// <summary>
/// The tables that a connection's databases list, read from the databases and kept on each database (NomTables), where
/// the data explorer and the tables pickers read them.
/// </summary>
internal static class ItemTableCaches
{
    /// <summary>
    /// Reads the tables of the connection's first database, or of all of them, through the server; a database whose
    /// tables cannot be read stops the refresh with its error, the databases read before it keeping their new list.
    /// </summary>
    internal static IRetourAvecErreur RetournerTablesDeLaConnexion(ConnexionBaseDeDonnee connexion, ConfigurationServeur configuration, bool isRecupererSurToutesLesBases)
    {
        using RequeteurClientSQL requeteur = new RequeteurClientSQL(configuration, connexion.TimeOut);
        foreach (BaseDeDonnee baseDeDonnee in isRecupererSurToutesLesBases ? connexion.BaseDeDonnees : connexion.BaseDeDonnees.Take(1))
        {
            RetourAvecErreur<List<MetaTable>> retour = requeteur.GetMetaTables(connexion, baseDeDonnee, true, false);
            if (!retour.IsOperationReussie)
            {
                return retour;
            }
            baseDeDonnee.NomTables.Clear();
            baseDeDonnee.NomTables.AddRange(retour.Retour.Select(table => new ItemTable(table.Nom, table.Schema, false)));
        }
        return RetourAvecErreur.OperationReussie;
    }
}
