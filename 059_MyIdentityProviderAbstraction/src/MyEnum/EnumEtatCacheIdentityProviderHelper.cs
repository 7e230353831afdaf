using MyTranslation.FW;

namespace MyIdentityProvider.Abstraction.MyEnum;

/// <summary>
/// Helper sur les  enumeration d'état du cache du service identity provider
/// </summary>
public static class EnumEtatCacheIdentityProviderHelper
{
    /// <summary>
    /// Obtient le libellé formatté
    /// </summary>
    /// <param name="etatIdentityProvider">Type enumeration</param>
    /// <returns>Libellé formatté</returns>
    public static string GetFormattedLibelle(this EnumEtatCacheIdentityProvider etatIdentityProvider) =>
        etatIdentityProvider switch
        {
            EnumEtatCacheIdentityProvider.NonCharge            => Traduction.rs_CacheIdentityProvider_NonCharge,
            EnumEtatCacheIdentityProvider.EnCoursDeChargement  => Traduction.rs_CacheIdentityProvider_EnCoursDeChargement,
            EnumEtatCacheIdentityProvider.Charge               => Traduction.rs_CacheIdentityProvider_Charge,
            EnumEtatCacheIdentityProvider.EnErreur             => Traduction.rs_CacheIdentityProvider_EnErreur,
            _                                               => throw new ArgumentOutOfRangeException(nameof(etatIdentityProvider), etatIdentityProvider, null)
        };
}
