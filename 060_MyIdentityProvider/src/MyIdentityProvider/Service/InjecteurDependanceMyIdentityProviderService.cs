/*
 * Replaces the identity-provider factory's creation function so every service it builds is an
 * IdentityProviderClient. A configuration passed to Initialiser overrides the one the factory
 * supplies, and the cache-reload argument is ignored.
 */
using MyIdentity.BI.Interface;
using MyIdentity.Service.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Fabrique;
using MyIdentityProvider.Service.Interface;
// ReSharper disable UnusedMember.Global

namespace MyIdentityProvider.Service
{
    public static class InjecteurDependanceMyIdentityProviderService
    {

        /// <summary>
        /// Initialiser l'injecteur de dépendance
        /// </summary>
        /// <param name="configuration">la configuration</param>
        public static void Initialiser(IReadOnlyConfigurationServeur? configuration = null)
        {
            // Surcharge de la fabrique
            FabriqueServiceIdentityProvider.Initialiser(
                (conf, callback, rechargementCache) => CreerService(configuration ?? conf, callback));
        }

        /// <summary>
        /// Creates the client with the chosen configuration and the callback given by the factory.
        /// </summary>
        private static IServiceIdentityProviderSimple CreerService(IReadOnlyConfigurationServeur conf, IServiceIdentityProviderCallBack callback)
        {
            return new IdentityProviderClient(conf, callback);
        }
    }
}
