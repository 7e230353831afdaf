/*
 * Registers with FabriqueETLSimple a factory lambda that builds a ServiceETLGRPC from the server
 * configuration and callback it receives.
 */
using MyKernel.BI.Service.Interface;
using MyKernel.Engine.Fabrique;
using MyKernel.Engine.Moteur.Classe;

namespace MyETL.Service.RPC.Client
{
    public static class InjecteurDependanceMyETLGRPC
    {
        public static void Initialiser()
        {
            FabriqueETLSimple.Initialiser((pConfigurationServeur, pcallBack) =>
                new ServiceETLGRPC(pConfigurationServeur, pcallBack));
        }
    }
}
