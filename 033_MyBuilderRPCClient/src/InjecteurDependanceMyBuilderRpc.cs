/*
 * Registers delegates that make the engine's table-creation and report-comment-cache factories
 * build gRPC client services.
 */
using MyBuilder.Engine.Service;
using MyBuilder.RPC.Client.Client;
using MyKernel.RPC.Client;
using MyKernel.RPC.Client.Interface;

namespace MyBuilder.RPC.Client;

public static class InjecteurDependanceMyBuilderRpc
{
    public static void Initialiser()
    {
        FabriqueCreationTableauSimple.Initialiser((configuration, callback) =>
        {
            var serviceb = new ServiceCreationTableauGRPC(configuration);
            // Listening starts with the caller's callback before the service is returned.
            serviceb.StartListening(callback);

            return serviceb;
        });
        FabriqueCommentaireReportCacheSimple.Initialiser((configuration) => new ServiceCommentaireReportCacheGRPC(configuration));
    }
}
