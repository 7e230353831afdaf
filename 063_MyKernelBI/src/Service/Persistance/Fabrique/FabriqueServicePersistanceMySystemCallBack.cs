/*
 * Keeps the delegate that creates the persistence callback object; a host registers it through the
 * public Initialiser, while only this assembly can call CreateCallBack.
 */
using MyKernel.BI.Service.Persistance.Interface;
using System;

namespace MyKernel.BI.Service.Persistance.Fabrique
{
    public static class FabriqueServicePersistanceMySystemCallBack
    {
        private static Func<IServicePersistanceMySystemCallBack> constructeurCallBack;

        public static void Initialiser(
            Func<IServicePersistanceMySystemCallBack> constructeur)
        {
            constructeurCallBack = constructeur;
        }

        internal static IServicePersistanceMySystemCallBack CreateCallBack()
        {
            // Throws NullReferenceException if Initialiser was never called.
            return constructeurCallBack();
        }
    }
}
