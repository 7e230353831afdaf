/*
 * Keeps one static constructor delegate for web service requeteurs. Initialiser stores it and
 * Fabriquer calls it with a server configuration and an optional timeout, returning an
 * IRequeteurWebServiceSimple without naming a concrete class.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Requeteur.Interface;
using System;
namespace MyKernel.BI.Service.Requeteur.Fabrique
{
    public static class FabriqueRequeteurWebServiceSimple
    {
        private static Func<ConfigurationServeur, TimeSpan?, IRequeteurWebServiceSimple> ConstructeurInterne;

        public static void Initialiser(Func<ConfigurationServeur, TimeSpan?, IRequeteurWebServiceSimple> constructeur)
        {
            // Each call replaces the stored constructor for every caller, since the field is
            // static.
            ConstructeurInterne = constructeur;
        }

        public static IRequeteurWebServiceSimple Fabriquer(ConfigurationServeur configurationServeur, TimeSpan? timeSpan)
        {
            // Initialiser must run first; until then the delegate is null and this call throws.
            return ConstructeurInterne(configurationServeur, timeSpan);
        }
    }
}
