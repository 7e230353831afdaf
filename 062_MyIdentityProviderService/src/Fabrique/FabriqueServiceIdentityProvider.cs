/*
 * Holds one process-wide factory delegate that builds the identity-provider service from server
 * configuration, a callback and an optional post-refresh action. Initialiser must run before
 * Fabriquer, because until then the delegate field is null and Fabriquer throws
 * NullReferenceException.
 */
using MyIdentity.BI.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Interface;
using System;

namespace MyIdentityProvider.Service.Fabrique;

public static class FabriqueServiceIdentityProvider
{
    private static Func<IReadOnlyConfigurationServeur, IServiceIdentityProviderCallBack, Action<InfoRechargementCacheIdentityProvider>, IServiceIdentityProviderSimple> constructor;

    public static void Initialiser(Func<IReadOnlyConfigurationServeur, IServiceIdentityProviderCallBack, Action<InfoRechargementCacheIdentityProvider>, IServiceIdentityProviderSimple> constructeur)
    {
        // A later call replaces the delegate for every following Fabriquer call, and passing null
        // brings back the uninitialised state.
        constructor = constructeur;
    }

    public static IServiceIdentityProviderSimple Fabriquer(IReadOnlyConfigurationServeur configurationServeur, IServiceIdentityProviderCallBack callback, Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
    {
        return constructor(configurationServeur, callback, actionApresActualisationCache);
    }
}
