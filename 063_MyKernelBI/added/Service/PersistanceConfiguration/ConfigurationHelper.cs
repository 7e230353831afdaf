using System;
using System.Linq;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;

namespace MyKernel.BI.PersistanceConfiguration.MyEnum
{
    public static class ConfigurationHelper
    {
        /// <summary>
        /// Lit l'ancienne valeur de configuration d'une source, qui réunit la structure et l'accès en un seul nom
        /// (par exemple "ExcelDrive" : structure Excel, accès Drive). Une partie non reconnue vaut null.
        /// </summary>
        public static (EnumStructure? TypeStructure, EnumAcces? Acces) GetConfiguration(GroupePersistantDico groupe, string cle)
        {
            string valeur = groupe.GetPropriete(cle);
            if (string.IsNullOrEmpty(valeur))
                return (null, null);

            EnumStructure? structure = Enum.GetValues<EnumStructure>()
                .Where(s => valeur.StartsWith(s.ToString(), StringComparison.OrdinalIgnoreCase))
                .Select(s => (EnumStructure?)s).FirstOrDefault();
            EnumAcces? acces = Enum.GetValues<EnumAcces>()
                .Where(a => valeur.EndsWith(a.ToString(), StringComparison.OrdinalIgnoreCase))
                .Select(a => (EnumAcces?)a).FirstOrDefault();
            return (structure, acces);
        }
    }
}
