/*
 * Same pattern as FabriquePersistanceLicence, but the stored delegate takes a
 * ConfigurationServeur, which Fabriquer hands to it unchanged.
 */
using MyKernel.BI.BI.Classe;
using System;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static class FabriquePersistanceLicenceSimple
    {
        private static Func<ConfigurationServeur, IPersistanceLicenceSimple> cour_Constructeur;

        public static void Initialiser(Func<ConfigurationServeur, IPersistanceLicenceSimple> constructeur)
        {
            FabriquePersistanceLicenceSimple.cour_Constructeur = constructeur;
        }

        /// <summary>
        /// Each call runs the delegate again, so whether callers share one instance depends on the
        /// delegate registered through Initialiser.
        /// </summary>
        public static IPersistanceLicenceSimple Fabriquer(ConfigurationServeur configurationServeur)
        {
            return FabriquePersistanceLicenceSimple.cour_Constructeur(configurationServeur);
        }
    }
}
