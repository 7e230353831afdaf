/*
 * Keeps one static constructor delegate for SQL requeteurs. Initialiser stores it and Fabriquer
 * calls it with a server configuration and an optional timeout, returning an IRequeteurSQLSimple
 * without naming a concrete class.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using System;
namespace MyKernel.BI.Service.Requeteur.Fabrique
{
    public static class FabriqueRequeteurSQLSimple
    {
        private static Func<ConfigurationServeur, TimeSpan?, IRequeteurSQLSimple> ConstructeurInterne;

        public static void Initialiser(Func<ConfigurationServeur, TimeSpan?, IRequeteurSQLSimple> constructeur)
        {
            // Each call replaces the stored constructor for every caller, since the field is
            // static.
            ConstructeurInterne = constructeur;
        }

        public static IRequeteurSQLSimple Fabriquer(ConfigurationServeur configurationServeur, TimeSpan? timeSpan)
        {
            // Initialiser must run first; until then the delegate is null and this call throws.
            return ConstructeurInterne(configurationServeur, timeSpan);
        }
    }
}
