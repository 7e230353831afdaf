/*
 * Keeps one process-wide constructor delegate, registered through Initialiser, and calls it in
 * Fabriquer to build each persistence object from a server configuration and a callback service.
 */
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using System;

namespace MyKernel.BI.BI.Fabrique
{
    public static class FabriquePersistanceMySystemSimple
    {
        private static Func<ConfigurationServeur, IServicePersistanceMySystemCallBack, IPersistanceMySystemSimple> constructeurPersistance;

        public static void Initialiser(Func<ConfigurationServeur, IServicePersistanceMySystemCallBack, IPersistanceMySystemSimple> constructeur)
        {
            constructeurPersistance = constructeur;
        }

        public static IPersistanceMySystemSimple Fabriquer(ConfigurationServeur configurationServeur, IServicePersistanceMySystemCallBack servicePersistanceMySystemCallBack)
        {
            // Initialiser must have run first: invoking the still-null delegate throws
            // NullReferenceException, and each later Initialiser call replaces the constructor for
            // all following calls.
            return constructeurPersistance(configurationServeur, servicePersistanceMySystemCallBack);
        }
    }
}
