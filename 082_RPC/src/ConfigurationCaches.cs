using System;
using MyIdentityProvider.Abstraction.Classe;

internal static class ConfigurationCaches
{
    /// <summary>
    /// Variables locales communes à tous les region<para />
    /// </summary>
    private static class CacheInvalidationHub
    {
        /// <summary>
        /// A single static delegate slot: assigning to it replaces any earlier handler, and it is
        /// null until something assigns it.
        /// </summary>
        public static Action<InfoRechargementCacheIdentityProvider> InvalidationAction;
    }
}
