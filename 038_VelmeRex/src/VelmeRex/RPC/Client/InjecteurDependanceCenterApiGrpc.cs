/*
 * Registers the Center API gRPC client with its service factory from a server configuration, and
 * can also build a client directly.
 */
using System.Net.Http;
using Grpc.Net.Client;
using VelmeRex.RPC.Client;
using VelmeRex.BI.Service.Interface;
using MyIdentity.BI.Interface;
using MyKernel.RPC.Client.Interface;

namespace VelmeRex.RPC.Client
{
    public static class InjecteurDependanceCenterApiGrpc
    {
        /// <summary>The configuration of the last Initialiser, which the parameterless client constructor takes.</summary>
        internal static IReadOnlyConfigurationServeur Configuration { get; private set; }

        /// <summary>
        /// Configuration is stored before the factory is registered. The lambda captures the same
        /// configuration and builds a new client on every call, and a later Initialiser overwrites
        /// Configuration.
        /// </summary>
        public static void Initialiser(IReadOnlyConfigurationServeur configuration)
        {
            Configuration = configuration;
            FabriqueServiceCenterApi.Initialiser(() => new ServiceCenterApiGrpc(configuration));
        }
        
        /// <summary>
        /// Builds a client without touching Configuration or the factory.
        /// </summary>
        public static ServiceCenterApiGrpc CreerServiceCenterApiGrpc(IReadOnlyConfigurationServeur configuration)
        {
            return new ServiceCenterApiGrpc(configuration);
        }
    }
}
