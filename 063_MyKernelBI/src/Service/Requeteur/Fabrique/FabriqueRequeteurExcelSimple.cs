/*
 * Keeps one static constructor delegate for Excel requeteurs. Initialiser stores it and Fabriquer
 * calls it with a server configuration and an optional timeout, so callers get an
 * IRequeteurExcelSimple without naming a concrete class.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using System;
namespace MyKernel.BI.Service.Requeteur.Fabrique
{
    public static class FabriqueRequeteurExcelSimple
    {
        private static Func<ConfigurationServeur, TimeSpan?, IRequeteurExcelSimple> ConstructeurInterne;

        public static void Initialiser(Func<ConfigurationServeur, TimeSpan?, IRequeteurExcelSimple> constructeur)
        {
            // Each call replaces the stored constructor for every caller, since the field is
            // static.
            ConstructeurInterne = constructeur;
        }

        public static IRequeteurExcelSimple Fabriquer(ConfigurationServeur configurationServeur, TimeSpan? timeSpan)
        {
            // Initialiser must run first; until then the delegate is null and this call throws.
            return ConstructeurInterne(configurationServeur, timeSpan);
        }
    }
}
