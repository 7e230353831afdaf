/*
 * Registers the project-authorisation gRPC client with its service factory from a server
 * configuration, keeps that configuration in static state, and can also build a client directly.
 */
using VelmeRex.BI.Service.Interface;
using MyIdentity.BI.Interface;
using System.Net.Http;
using Grpc.Net.Client;
using MyKernel.RPC.Client.Interface;

namespace VelmeRex.RPC.Client
{
    public class InjecteurDependanceCenterAutorisationProjetGrpc
    {
        /// <summary>
        /// The instance constructor does nothing, since all state here is static and shared by
        /// every instance.
        /// </summary>
        public InjecteurDependanceCenterAutorisationProjetGrpc()
        {
        }

        /// <summary>The configuration of the last Initialiser, which the parameterless client constructor takes.</summary>
        internal static IReadOnlyConfigurationServeur Configuration { get; private set; }

        /// <summary>
        /// Follows the same order as the API injector: Configuration is set first, then a lambda
        /// that creates a new ServiceAutorisationProjetGrpc from the captured configuration on
        /// every call.
        /// </summary>
        public static void Initialiser(IReadOnlyConfigurationServeur configuration)
        {
            Configuration = configuration;
            FabriqueServiceCenterAutorisationProjet.Initialiser(() => new ServiceAutorisationProjetGrpc(configuration));
        }

        /// <summary>
        /// Returns a new ServiceAutorisationProjetGrpc from the given configuration, leaving
        /// Configuration and the factory unchanged.
        /// </summary>
        public static ServiceAutorisationProjetGrpc CreerServiceCenterApiGrpc(IReadOnlyConfigurationServeur configuration)
        {
            return new ServiceAutorisationProjetGrpc(configuration);
        }
    }
}
