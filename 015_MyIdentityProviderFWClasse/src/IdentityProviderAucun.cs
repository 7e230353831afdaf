/*
 * Provides an identity provider with no backing directory, which the factory can build for the
 * Aucun type once InitialiserAucun has registered it. Its overrides answer with fixed results and
 * contact nothing. Connection tests succeed and password checks fail with the incorrect login
 * message. User and group lookups report not found while flagging the provider as accessible, and
 * cache loading yields an empty cache.
 */
using MyException.FW.Classe;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyTranslation.FW;

namespace MyIdentityProvider.FW.Classe;

public sealed class IdentityProviderAucun : IdentityProviderBase
{
    public static void InitialiserAucun()
    {
        // The callback and reload action are ignored, and the configuration is cast, so passing
        // any other configuration type throws InvalidCastException when the factory builds the
        // provider.
        Func<IConfigurationIdentityProvider, IServiceIdentityProviderCallBack, Action<InfoRechargementCacheIdentityProvider>, IIdentityProvider> construire = (conf, cb, action) => new IdentityProviderAucun((ConfigurationIdentityProviderAucun)conf);
        FabriqueIdentityProvider.Initialiser(MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.Aucun, construire);
    }

    /// <summary>
    /// Private, so instances are only created through the factory registration above.
    /// </summary>
    private IdentityProviderAucun(ConfigurationIdentityProviderAucun configuration) : base(configuration, null, null) { }

    public override RetourAvecErreur TesterConnexion() => RetourAvecErreur.OperationReussie;

    /// <summary>
    /// Login, password, salt and cache are not read, so every credential check is refused.
    /// </summary>
    protected override RetourAvecErreurIdentityProvider<bool> InterneVerifierMotDePasse(string login, string passwordCrypted, string sel, CacheIdentityProvider cache)
        => new(false, false, false, Traduction.rs_LoginMdpIncorrect);

    protected override RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider?> InterneGetInfoUtilisateurBySid(
      string sid, CacheIdentityProvider cache, bool isChargerGroupesParents = false)
        => new(isIdentityProviderAccessible: true, string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, sid));


    protected override RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider?> InterneGetInfoUtilisateurByLogin(
        string login, CacheIdentityProvider cache, bool isChargerGroupesParents = false)
        => new(isIdentityProviderAccessible: true, string.Format(Traduction.rs_UtilisateurPortantIdentifiantXNonRetrouved, login));

    /// <summary>
    /// The domain slot of the message is filled with an empty string.
    /// </summary>
    protected override RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider?> InterneGetInfoGroupeBySid(string sid, CacheIdentityProvider cache)
        => new(isIdentityProviderAccessible: true, string.Format(Traduction.rs_GroupeXPasEteTrouveSurDomaineY, sid, string.Empty));

    /// <summary>
    /// Builds a new empty cache on each call rather than reusing one.
    /// </summary>
    protected override RetourAvecErreurIdentityProvider<CacheIdentityProviderTravail> InterneChargerCacheIdentityProvider()
        => new(new CacheIdentityProviderTravail(), true, true);
}
