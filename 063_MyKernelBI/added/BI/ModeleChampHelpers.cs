using System.Linq;
using MyKernel.BI.BI.Helper;
using MyKernel.BI.BI.MyEnum;

namespace MyKernel.BI.BI.Classe
{
    /// <summary>
    /// Retrouve un champ d'un modèle par l'alias de sa table et son identifiant.
    /// </summary>
    public static class GestionnaireHelper
    {
        /// <summary>
        /// Le champ d'identifiant idChamp de la table d'alias alias du modèle ; null si l'une ou l'autre manque.
        /// </summary>
        public static Champ RecupererChampParAliasEtIdChampDsMDL(Modele modele, string alias, string idChamp)
        {
            Table table = modele.Tables.FirstOrDefault(t => t.Alias == alias);
            return table?.Champs.OfType<Champ>().FirstOrDefault(c => c.Identifiant == idChamp);
        }
    }

    /// <summary>
    /// Les champs des tables d'un modèle.
    /// </summary>
    public static class BIHelper
    {
        /// <summary>
        /// Une copie du champ d'identifiant idChamp de la table d'alias aliasTable ; null s'il n'y est pas.
        /// </summary>
        public static Champ CloneChampTable(Modele modele, string aliasTable, string idChamp)
        {
            Champ champ = GestionnaireHelper.RecupererChampParAliasEtIdChampDsMDL(modele, aliasTable, idChamp);
            return champ?.Cloner();
        }
    }

    /// <summary>
    /// Le nom SQL des agrégations.
    /// </summary>
    public static class ChampResolver
    {
        public static string GetNomAgregation(EnumAgregation agregation)
        {
            switch (agregation)
            {
                case EnumAgregation.Somme:
                    return "SUM";
                case EnumAgregation.Moyenne:
                    return "AVG";
                case EnumAgregation.Maximum:
                    return "MAX";
                case EnumAgregation.Minimum:
                    return "MIN";
                case EnumAgregation.NombreDe:
                case EnumAgregation.NombreDeSansDoublon:
                    return "COUNT";
                default:
                    return string.Empty;
            }
        }
    }
}
