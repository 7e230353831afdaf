/*
 * Gives the simple-expedition factory a creation function that builds the gRPC expedition service
 * from a server configuration and a callback, so once Initialiser has run the factory produces the
 * gRPC-backed implementation.
 */
using MyKernel.BI.BI.Classe;
using MyMessenger.BI.Service.Fabrique;
using MyMessenger.BI.Service.Interface;

namespace MyMessenger.RPC.Client
{
    public static class InjecteurDependanceMyMessengerGRPC
    {
        public static void Initialiser()
        {
         FabriqueExpeditionSimple.Initialiser(CreateIExpeditionSimple);
        }

        private static ServiceExpeditionGRPC CreateIExpeditionSimple(ConfigurationServeur serveur, IServiceExpeditionCallBack serviceCallBack)
        {
            return new ServiceExpeditionGRPC(serveur, serviceCallBack);
        }
    }
}
