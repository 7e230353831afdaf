/*
 * Holds one process-wide delegate for creating log persistence; Initialiser must run before
 * Fabriquer, which calls the delegate again on every call.
 */
using System;

namespace MyKernel.BI.Service.Log
{
    public static class FabriquePersistanceLog
    {
        private static Func<IPersistanceLogSimple> constructeurPersistanceLog;

        public static void Initialiser(Func<IPersistanceLogSimple> constructeur)
        {
            constructeurPersistanceLog = constructeur;
        }

        public static IPersistanceLogSimple Fabriquer()
        {
            return constructeurPersistanceLog();
        }
    }
}
