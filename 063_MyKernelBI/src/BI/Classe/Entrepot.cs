using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using MyDatabase.Interface.Classe;
using MyCore.FW.Helper;
using MyDatabase.Interface.MyEnum;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Execution.Classe;
using MyKernel.BI.Moteur.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Une connexion dont le connecteur copie en masse (047's SortieETLDatawarehouseBase) : celles des connecteurs
    /// d'entrepôt natifs (SQL Server, Oracle, MySQL, MariaDB, PostgreSQL, Firebird) ; ni ODBC ni SQLite, qui n'a pas de chargeur en masse.
    /// </summary>
    public partial class ConnexionBaseDeDonnee
    {
        public bool IsSupporteBulkCopy => ConnexionType.IsIn(EnumConnexion.SQLServer, EnumConnexion.Oracle, EnumConnexion.OracleClient, EnumConnexion.MySQL, EnumConnexion.MariaDB, EnumConnexion.PostgreSQL, EnumConnexion.Firebird);
    }
}

namespace MyKernel.BI.Execution.Classe
{
    /// <summary>
    /// Un champ de l'entrepôt d'un ETL, source et destination à la fois.
    /// </summary>
    public sealed partial class ChampMoteurSQL
    {
        public ChampMoteurSQL(MyKernel.BI.BI.Classe.Champ champ) : this(champ, champ, EnumTypeExecution.ETL)
        {
        }
    }
}

namespace MyKernel.BI.Moteur
{
    public static class EntrepotHelper
    {
        /// <summary>
        /// L'enregistrement de la ligne courante d'un reader : la colonne de chaque nom, dans l'ordre des noms, DBNull lu
        /// null quand demandé.
        /// </summary>
        public static Enregistrement CreerEnregistrement(this IConnecteurDWBase connecteur, IDataReader reader, List<string> nomChamps, bool isDbNullEnNull)
        {
            return new Enregistrement(nomChamps.Select(nom => reader[nom]).Select(valeur => isDbNullEnNull && valeur is DBNull ? null : valeur).ToArray());
        }

        /// <summary>
        /// Le noyau n'écrit pas de filtre dans le texte d'une requête SQL (la suppression d'un cumul par filtre est donc
        /// refusée).
        /// </summary>
        public static bool IsSupporteConversionSQL(this IFiltreExecution filtre) => false;
    }
}
