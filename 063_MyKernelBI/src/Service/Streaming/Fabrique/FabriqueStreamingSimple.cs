/*
 * Holds one factory delegate for IStreamingSimple instances. Initialiser must be called before
 * Fabriquer, otherwise the delegate is null and Fabriquer throws; a later call replaces the
 * delegate.
 */
using System;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Streaming.Interface;

namespace MyKernel.BI.Service.Streaming.Fabrique
{
    public static class FabriqueStreamingSimple
    {
        private static Func<ConfigurationServeur, IStreamingSimple> _constructeur;

        public static void Initialiser(Func<ConfigurationServeur, IStreamingSimple> constructeur)
        {
            _constructeur = constructeur;
        }

        public static IStreamingSimple Fabriquer(ConfigurationServeur configurationServeur)
        {
            return _constructeur(configurationServeur);
        }
    }
}
