/*
 * Converts identity-provider settings between typed configuration objects and flat lists of
 * key/value parameter entities, in both directions. Writing dispatches on the runtime
 * configuration type to an iterator that yields one parameter per setting, keyed by the integer
 * value of EnumParametreIdentityProvider. Reading switches on the provider's IdentityProviderType
 * and rebuilds the configuration through lookup helpers that match ParametreIdentityProviderKey
 * against the enum member's name string. Those helpers return the first matching entry and fall
 * back to a default, or throw when a parameter is required.
 */
using MyIdentity.Server.EntityFramework;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.MyEnum;
using MyIdentityProvider.Abstraction.Interface;

namespace MyIdentity.Server.Helper;

/// <summary>
/// Stateless extension methods; every method here builds new objects and changes none of its
/// inputs.
/// </summary>
public static class IdentityProviderEFHelper
{
    /// <summary>
    /// Builds the parameter set for an Active Directory provider from raw values rather than from a
    /// configuration object. It yields only three entries, with no EnregistrerMotDePasse entry, so
    /// reading it back gives that flag its false default. Because it is an iterator, new entities
    /// are created on each enumeration.
    /// </summary>
    public static IEnumerable<ParametreIdentityProviderEF> GetConfigurationActiveDirectory(string domaine, string? identifiant = null, string? motDePasse = null)
    {
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.Domaine, domaine);
        // Null credentials are stored as empty strings, so a domain-only setup still produces all
        // three entries.
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.Identifiant, identifiant ?? string.Empty);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.MotDePasse, motDePasse ?? string.Empty);
    }

    /// <summary>
    /// Type tests run in order: Active Directory, then Azure Active Directory, then Azure B2C. Any
    /// other implementation of the interface gets an empty list, so it persists no parameters.
    /// </summary>
    public static IEnumerable<ParametreIdentityProviderEF> ToParametresIdentityProviderEF(this IConfigurationIdentityProvider configurationIdentityProvider) =>
        configurationIdentityProvider is ConfigurationIdPActiveDirectory configurationIdPActiveDirectory ?
            configurationIdPActiveDirectory.ToParametresActiveDirectory() :
            configurationIdentityProvider is ConfigurationAzureActiveDirectory configurationAzureActiveDirectory ?
                configurationAzureActiveDirectory.ToParametresAzureActiveDirectory() :
                configurationIdentityProvider is ConfigurationAzureB2C configurationAzureB2C ? configurationAzureB2C.ToParametresAzureB2C() : new List<ParametreIdentityProviderEF>();

    /// <summary>
    /// The boolean is stored with bool.ToString(), giving "True" or "False". GetParametreBool
    /// parses these back with bool.TryParse, so the value survives the round trip.
    /// </summary>
    private static IEnumerable<ParametreIdentityProviderEF> ToParametresActiveDirectory(this ConfigurationIdPActiveDirectory configurationIdentityProvider)
    {
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.Domaine, configurationIdentityProvider.Domaine);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.Identifiant, configurationIdentityProvider.Identifiant);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.MotDePasse, configurationIdentityProvider.MotDePasse);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.EnregistrerMotDePasse, configurationIdentityProvider.EnregistrerMotDePasse.ToString());
    }

    /// <summary>
    /// Yields four entries, covering every value that the AzureActiveDirecory branch of
    /// ToConfigurationIdentityProvider reads back.
    /// </summary>
    private static IEnumerable<ParametreIdentityProviderEF> ToParametresAzureActiveDirectory(this ConfigurationAzureActiveDirectory configurationIdentityProvider)
    {
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.TenantId, configurationIdentityProvider.TenantId);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.ClientId, configurationIdentityProvider.ClientId);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.ClientSecrect, configurationIdentityProvider.ClientSecrect);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.Domaine, configurationIdentityProvider.Domaine);
    }

    /// <summary>
    /// The Scopes property is written as one value under the Scope key, and
    /// ToConfigurationIdentityProvider reads it back under the same key.
    /// </summary>
    private static IEnumerable<ParametreIdentityProviderEF> ToParametresAzureB2C(this ConfigurationAzureB2C configurationIdentityProvider)
    {
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.ClientId, configurationIdentityProvider.ClientId);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.Authority, configurationIdentityProvider.Authority);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.ClientSecrect, configurationIdentityProvider.ClientSecrect);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.Scope, configurationIdentityProvider.Scopes);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.SignedOutCallbackPath, configurationIdentityProvider.SignedOutCallbackPath);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.ResetPasswordPolicyId, configurationIdentityProvider.ResetPasswordPolicyId);
        yield return new ParametreIdentityProviderEF((int)EnumParametreIdentityProvider.Domaine, configurationIdentityProvider.Domaine);
    }

    /// <summary>
    /// Only the first entry with a matching key is used, so later duplicates are ignored. If no
    /// entry matches, or the match has a null Value, defaultValue is returned.
    /// </summary>
    internal static string GetParametreValue(this IEnumerable<ParametreIdentityProviderEF> parametresIdentityProviderEf, string keyParametre, string defaultValue) => parametresIdentityProviderEf.FirstOrDefault(i => i.ParametreIdentityProviderKey == keyParametre)?.Value ?? defaultValue;

    internal static bool GetParametreBool(this IEnumerable<ParametreIdentityProviderEF> parametresIdentityProviderEf, string keyParametre, bool defaultValue)
    {
        // A missing entry leaves value null, and bool.TryParse then fails, so the default is used.
        string? value = parametresIdentityProviderEf.FirstOrDefault(i => i.ParametreIdentityProviderKey == keyParametre)?.Value;
        // Parsing ignores case. For example, "False" gives false, while a missing entry or text
        // such as "oui" gives defaultValue.
        return bool.TryParse(value, out bool result) ? result : defaultValue;
    }

    /// <summary>
    /// Unlike GetParametreValue, a missing key is an error. A present entry is returned as is, even
    /// when its Value is empty.
    /// </summary>
    internal static string GetRequiredParametreValue(this IEnumerable<ParametreIdentityProviderEF> parametresIdentityProviderEf, string keyParametre)
    {
        ParametreIdentityProviderEF? parametresIdentityProviderEf2 = parametresIdentityProviderEf.FirstOrDefault(i => i.ParametreIdentityProviderKey == keyParametre);
        if (parametresIdentityProviderEf2 != null)
        {
            return parametresIdentityProviderEf2.Value;
        }

        // The message names the missing key so that the faulty configuration entry can be found.
        throw new Exception("Le paramètre du provider d'identité " + keyParametre + " est absent du fichier de configuration du serveur d'identité service.json");
    }

    /// <summary>
    /// Each setting is looked up by its enum name and defaults to an empty string, or to false for
    /// the password flag, so an incomplete parameter list still yields a configuration object. The
    /// Aucun type needs no parameters. Any other enum value throws NotImplementedException.
    /// </summary>
    public static IConfigurationIdentityProvider ToConfigurationIdentityProvider(this IdentityProviderEF identityProvider) =>
        identityProvider.IdentityProviderType switch
        {
            EnumIdentityProviderType.ActiveDirectory => new ConfigurationIdPActiveDirectory(identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.Domaine.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.Identifiant.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.MotDePasse.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreBool(EnumParametreIdentityProvider.EnregistrerMotDePasse.ToString(), false)),
            EnumIdentityProviderType.AzureActiveDirecory => new ConfigurationAzureActiveDirectory(identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.TenantId.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.ClientId.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.ClientSecrect.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.Domaine.ToString(), string.Empty)),
            EnumIdentityProviderType.AzureB2C => new ConfigurationAzureB2C(identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.ClientId.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.Authority.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.ClientSecrect.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.Scope.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.SignedOutCallbackPath.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.ResetPasswordPolicyId.ToString(), string.Empty),
                identityProvider.Parametres.GetParametreValue(EnumParametreIdentityProvider.Domaine.ToString(), string.Empty)),
            EnumIdentityProviderType.Aucun => new ConfigurationIdentityProviderAucun(),
            _ => throw new NotImplementedException("Le type d'identityProvider n'est pas prit en charge.")
        };
}
