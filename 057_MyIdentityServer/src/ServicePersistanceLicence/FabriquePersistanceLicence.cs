/*
 * Stores one delegate given to Initialiser, and Fabriquer calls it to build each licence
 * persistence object, so Initialiser must run before Fabriquer; a later Initialiser replaces the
 * delegate.
 */
using System;

namespace MyIdentity.Server.ServicePersistanceLicence
{
    public static class FabriquePersistanceLicence
    {
        private static Func<IPersistanceLicenceSimple> cour_Constructeur;

        public static void Initialiser(Func<IPersistanceLicenceSimple> constructeur)
        {
            FabriquePersistanceLicence.cour_Constructeur = constructeur;
        }

        public static IPersistanceLicenceSimple Fabriquer()
        {
            return FabriquePersistanceLicence.cour_Constructeur();
        }
    }
}
