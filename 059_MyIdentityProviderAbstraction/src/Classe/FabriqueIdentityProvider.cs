/*
 * Keeps a process-wide registry that maps each provider type to a constructor delegate, so
 * providers are created only through delegates that callers register. Initialiser must register a
 * type before Fabriquer is asked for a configuration of that type.
 */
namespace MyIdentityProvider.Abstraction.Classe;

public static class FabriqueIdentityProvider
{
    /// <summary>
    /// A plain Dictionary with no locking. That type does not support concurrent registration and
    /// lookup, so registration has to finish before concurrent use.
    /// </summary>
    private static readonly global::System.Collections.Generic.IDictionary<Abstraction.MyEnum.EnumIdentityProviderType, global::System.Func<global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider, global::MyIdentityProvider.Abstraction.Interface.IServiceIdentityProviderCallBack, global::System.Action<InfoRechargementCacheIdentityProvider>, global::MyIdentityProvider.Abstraction.Interface.IIdentityProvider>> dico = new global::System.Collections.Generic.Dictionary<Abstraction.MyEnum.EnumIdentityProviderType, global::System.Func<global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider, global::MyIdentityProvider.Abstraction.Interface.IServiceIdentityProviderCallBack, global::System.Action<InfoRechargementCacheIdentityProvider>, global::MyIdentityProvider.Abstraction.Interface.IIdentityProvider>>();
    public static void Initialiser(Abstraction.MyEnum.EnumIdentityProviderType typeIdentityProvider, global::System.Func<global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider, global::MyIdentityProvider.Abstraction.Interface.IServiceIdentityProviderCallBack, global::System.Action<InfoRechargementCacheIdentityProvider>, global::MyIdentityProvider.Abstraction.Interface.IIdentityProvider> constructeur)
    {
        // Indexer assignment replaces any earlier registration for the same type instead of
        // throwing.
        dico[typeIdentityProvider] = constructeur;
    }
    /// <summary>
    /// Dispatches on the configuration's Type and passes the configuration, callback and optional
    /// cache-reload action unchanged to the registered delegate. A null configuration throws when
    /// Type is read, and an unregistered type throws NotImplementedException.
    /// </summary>
    public static global::MyIdentityProvider.Abstraction.Interface.IIdentityProvider Fabriquer(global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider configurationIdentityProvider, global::MyIdentityProvider.Abstraction.Interface.IServiceIdentityProviderCallBack callback, global::System.Action<InfoRechargementCacheIdentityProvider> actionApresActualisationCache = null)
    {
        if (dico.TryGetValue(configurationIdentityProvider.Type, out global::System.Func<global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider, global::MyIdentityProvider.Abstraction.Interface.IServiceIdentityProviderCallBack, global::System.Action<InfoRechargementCacheIdentityProvider>, global::MyIdentityProvider.Abstraction.Interface.IIdentityProvider> value))
        {
            return value(configurationIdentityProvider, callback, actionApresActualisationCache);
        }

        throw new global::System.NotImplementedException("Type d'identity provider inconnu: ");
    }
}
