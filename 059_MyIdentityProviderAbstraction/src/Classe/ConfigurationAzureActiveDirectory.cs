/*
 * Holds the tenant, application id and secret of one Azure Active Directory application as an
 * immutable value and answers the provider contract: a Type, an Authority built from the tenant
 * id, a validity check and a display text. Values come from the constructor or an object
 * initialiser. Scope, UserName and Password are extra initialiser-only inputs for a password-grant
 * token request, and they take no part in equality, hashing or ToString. Two kinds of equality
 * exist side by side. The interface overload compares provider settings loosely, while the typed
 * overload, the operators and the hash compare the four stored fields exactly.
 */
namespace MyIdentityProvider.Abstraction.Classe;

public readonly struct ConfigurationAzureActiveDirectory : global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProviderGraph, global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider, global::System.IEquatable<ConfigurationAzureActiveDirectory>
{
    /// <summary>
    /// The constructor and the init accessors share these backing fields. In a default value all
    /// four are null.
    /// </summary>
    private readonly string _tenantName;
    private readonly string _tenantId;
    private readonly string _clientId;
    private readonly string _clientSecret;
    public const global::System.String BASE_AUTHORITY_AZURE_ACTIVE_DIRECTORY = "https://login.microsoftonline.com/";
    public ConfigurationAzureActiveDirectory(string TenantName, string TenantId, string ClientId, string ClientSecret)
    {
        this._tenantName = TenantName;
        this._tenantId = TenantId;
        this._clientId = ClientId;
        this._clientSecret = ClientSecret;
    }
    public string TenantName
    {
        get
        {
            return this._tenantName;
        }
        init
        {
            this._tenantName = value;
        }
    }
    public string TenantId
    {
        get
        {
            return this._tenantId;
        }
        init
        {
            this._tenantId = value;
        }
    }
    public string ClientId
    {
        get
        {
            return this._clientId;
        }
        init
        {
            this._clientId = value;
        }
    }
    public string ClientSecret
    {
        get
        {
            return this._clientSecret;
        }
        init
        {
            this._clientSecret = value;
        }
    }
    /// <summary>
    /// The application id under the name the token request reads.
    /// </summary>
    public string Client_Id => ClientId;
    /// <summary>
    /// The scope, user name and password of the token request (password grant).
    /// </summary>
    public string Scope { get; init; }
    public string UserName { get; init; }
    public string Password { get; init; }
    public global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType Type => global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.AzureActiveDirectory;
    /// <summary>
    /// Recomputed on each read as the fixed login prefix followed by TenantId, so TenantId "t1"
    /// gives the prefix plus "t1". A null TenantId leaves just the prefix, since concatenation
    /// treats null as empty.
    /// </summary>
    public string Authority => "https://login.microsoftonline.com/" + TenantId;
    /// <summary>
    /// Valid only when TenantId, ClientId and ClientSecret are all non-blank. TenantName is not
    /// checked, and a default value returns false.
    /// </summary>
    public bool IsValide()
    {
        if (!string.IsNullOrWhiteSpace(TenantId) && !string.IsNullOrWhiteSpace(ClientId))
        {
            return !string.IsNullOrWhiteSpace(ClientSecret);
        }

        return false;
    }
    public string InfoConfiguration()
    {
        return Authority;
    }
    /// <summary>
    /// Matches only another ConfigurationAzureActiveDirectory. Tenant and client ids compare
    /// ignoring case, the secret compares case-sensitively, and TenantName is ignored. Equals is
    /// called directly on the other value's strings, so a null TenantId, ClientId or ClientSecret
    /// there throws instead of returning false.
    /// </summary>
    public bool Equals(global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider configuration)
    {
        if (configuration is ConfigurationAzureActiveDirectory configurationAAD && configurationAAD.TenantId.Equals(TenantId, global::System.StringComparison.OrdinalIgnoreCase) && configurationAAD.ClientId.Equals(ClientId, global::System.StringComparison.OrdinalIgnoreCase))
        {
            return configurationAAD.ClientSecret.Equals(ClientSecret, global::System.StringComparison.Ordinal);
        }

        return false;
    }
    /// <summary>
    /// Produces text such as "ConfigurationAzureActiveDirectory { TenantName = t1, ...,
    /// ClientSecret = ***, Type = ..., Authority = ... }" with the secret masked. PrintMembers
    /// always returns true, so a space always comes before the closing brace.
    /// </summary>
    public override string ToString()
    {
        global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder("ConfigurationAzureActiveDirectory");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }

        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }
    private bool PrintMembers(global::System.Text.StringBuilder builder)
    {
        builder.Append("TenantName = ");
        builder.Append((object)TenantName);
        builder.Append(", TenantId = ");
        builder.Append((object)TenantId);
        builder.Append(", ClientId = ");
        builder.Append((object)ClientId);
        builder.Append(", ClientSecret = ");
        builder.Append("***");
        builder.Append(", Type = ");
        builder.Append(Type.ToString());
        builder.Append(", Authority = ");
        builder.Append((object)Authority);
        return true;
    }
    public static bool operator !=(ConfigurationAzureActiveDirectory left, ConfigurationAzureActiveDirectory right)
    {
        return !(left == right);
    }
    public static bool operator ==(ConfigurationAzureActiveDirectory left, ConfigurationAzureActiveDirectory right)
    {
        return left.Equals(right);
    }
    /// <summary>
    /// Folds the hash of each stored field, in field order, by repeated multiply-and-add; null
    /// fields hash to 0. It is case-sensitive, so it agrees with the typed Equals rather than the
    /// interface overload.
    /// </summary>
    public override int GetHashCode()
    {
        return ((global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_tenantName) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_tenantId)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_clientId)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_clientSecret);
    }
    public override bool Equals(object obj)
    {
        if (obj is ConfigurationAzureActiveDirectory)
        {
            return Equals((ConfigurationAzureActiveDirectory)obj);
        }

        return false;
    }
    /// <summary>
    /// Exact, case-sensitive comparison of all four fields, TenantName included. The ==, != and
    /// Equals(object) members all route here, so "T1" and "t1" differ here but match in the
    /// interface overload.
    /// </summary>
    public bool Equals(ConfigurationAzureActiveDirectory other)
    {
        if (global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_tenantName, other._tenantName) && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_tenantId, other._tenantId) && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_clientId, other._clientId))
        {
            return global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_clientSecret, other._clientSecret);
        }

        return false;
    }
    /// <summary>
    /// Supports tuple-style deconstruction in constructor parameter order; the password-grant
    /// extras are not included.
    /// </summary>
    public void Deconstruct(out string TenantName, out string TenantId, out string ClientId, out string ClientSecret)
    {
        TenantName = this.TenantName;
        TenantId = this.TenantId;
        ClientId = this.ClientId;
        ClientSecret = this.ClientSecret;
    }
}
