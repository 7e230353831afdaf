using Grpc.Core;
using MyKernel.BI.BI.Classe;
using MyPersistanceCenter.Interface;
using MyServer.Service;

namespace MyServer.RPC
{
    /// <summary>
    /// What a call names: the project (request header <see cref="NOM_PROJET_KEY"/>) and the Center store of that project.
    /// </summary>
    internal static class EntryFilters
    {
        internal const string NOM_PROJET_KEY = "nomprojet";

        internal static string GetNomProjet(ServerCallContext context)
            => context.RequestHeaders.GetValue(NOM_PROJET_KEY) ?? throw new RpcException(new Status(StatusCode.InvalidArgument, NOM_PROJET_KEY));

        internal static IPersistanceCenter GetServicePersistanceCenter(ServerCallContext context)
        {
            var nomProjet = GetNomProjet(context);
            return FabriquePersistanceCenter.Fabriquer(ServiceProjetsServeur.Singleton.Configurations.GetByNomProjet(nomProjet), nomProjet);
        }
    }
}
