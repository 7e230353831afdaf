/*
 * Holds the settings of one Azure AD B2C application as an immutable value: tenant name and id,
 * application id and secret, a domain name and two policy names. It answers the same provider
 * contract as the Azure Active Directory configuration, with Type set to AzureB2C. Its Authority
 * is built from the tenant name and domain name, not the tenant id. Scope, UserName and Password
 * are initialiser-only extras for a password-grant token request and are left out of equality,
 * hashing and ToString. The interface Equals mostly ignores case, while the typed Equals, the
 * operators and the hash compare the seven stored fields exactly.
 */
namespace MyIdentityProvider.Abstraction.Classe;

public readonly struct ConfigurationAzureB2C : global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProviderGraph, global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider, global::System.IEquatable<ConfigurationAzureB2C>
{
    /// <summary>
    /// All seven fields stay null in a default value, which IsValide then rejects.
    /// </summary>
    private readonly string _tenantName;
    private readonly string _tenantId;
    private readonly string _clientId;
    private readonly string _clientSecret;
    private readonly string _domainName;
    private readonly string _loginPolicy;
    private readonly string _ropcPolicy;
    public ConfigurationAzureB2C(string TenantName, string TenantId, string ClientId, string ClientSecret, string DomainName, string LoginPolicy, string RopcPolicy)
    {
        this._tenantName = TenantName;
        this._tenantId = TenantId;
        this._clientId = ClientId;
        this._clientSecret = ClientSecret;
        this._domainName = DomainName;
        this._loginPolicy = LoginPolicy;
        this._ropcPolicy = RopcPolicy;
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
    public string DomainName
    {
        get
        {
            return this._domainName;
        }
        init
        {
            this._domainName = value;
        }
    }
    public string LoginPolicy
    {
        get
        {
            return this._loginPolicy;
        }
        init
        {
            this._loginPolicy = value;
        }
    }
    public string RopcPolicy
    {
        get
        {
            return this._ropcPolicy;
        }
        init
        {
            this._ropcPolicy = value;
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
    public global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType Type => global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.AzureB2C;
    /// <summary>
    /// Concatenated in this order: the fixed login prefix, TenantName, the fixed tenant-domain
    /// suffix ending in a slash, then DomainName. With TenantName "t1" and DomainName "d1" the tail
    /// reads "t1", the suffix, then "d1". TenantId plays no part here, and null parts become empty.
    /// </summary>
    public string Authority => "https://login.microsoftonline.com/" + TenantName + ".onmicrosoft.com/" + DomainName;
    /// <summary>
    /// Every one of the seven stored fields must be non-blank; the first blank one short-circuits
    /// to false. Scope, UserName and Password are not checked.
    /// </summary>
    public bool IsValide()
    {
        if (!string.IsNullOrWhiteSpace(TenantName) && !string.IsNullOrWhiteSpace(TenantId) && !string.IsNullOrWhiteSpace(ClientId) && !string.IsNullOrWhiteSpace(ClientSecret) && !string.IsNullOrWhiteSpace(DomainName) && !string.IsNullOrWhiteSpace(LoginPolicy))
        {
            return !string.IsNullOrWhiteSpace(RopcPolicy);
        }

        return false;
    }
    public string InfoConfiguration()
    {
        return Authority;
    }
    /// <summary>
    /// Matches only another ConfigurationAzureB2C. All fields compare ignoring case except
    /// ClientSecret, which must match exactly. Each comparison calls Equals on the other value's
    /// string, so a null field on that side throws instead of returning false. The check stops at
    /// the first mismatch, and RopcPolicy is compared last.
    /// </summary>
    public bool Equals(global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider configuration)
    {
        if (configuration is ConfigurationAzureB2C configurationB2C && configurationB2C.TenantName.Equals(TenantName, global::System.StringComparison.OrdinalIgnoreCase) && configurationB2C.TenantId.Equals(TenantId, global::System.StringComparison.OrdinalIgnoreCase) && configurationB2C.ClientId.Equals(ClientId, global::System.StringComparison.OrdinalIgnoreCase) && configurationB2C.ClientSecret.Equals(ClientSecret, global::System.StringComparison.Ordinal) && configurationB2C.DomainName.Equals(DomainName, global::System.StringComparison.OrdinalIgnoreCase) && configurationB2C.LoginPolicy.Equals(LoginPolicy, global::System.StringComparison.OrdinalIgnoreCase))
        {
            return configurationB2C.RopcPolicy.Equals(RopcPolicy, global::System.StringComparison.OrdinalIgnoreCase);
        }

        return false;
    }
    /// <summary>
    /// Masks the secret as three asterisks and appends Type and the computed Authority after the
    /// seven fields, giving text such as "ConfigurationAzureB2C { TenantName = t1, ..., Authority =
    /// ... }". PrintMembers always returns true, so a space always comes before the closing brace.
    /// </summary>
    public override string ToString()
    {
        global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder("ConfigurationAzureB2C");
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
        builder.Append(", DomainName = ");
        builder.Append((object)DomainName);
        builder.Append(", LoginPolicy = ");
        builder.Append((object)LoginPolicy);
        builder.Append(", RopcPolicy = ");
        builder.Append((object)RopcPolicy);
        builder.Append(", Type = ");
        builder.Append(Type.ToString());
        builder.Append(", Authority = ");
        builder.Append((object)Authority);
        return true;
    }
    public static bool operator !=(ConfigurationAzureB2C left, ConfigurationAzureB2C right)
    {
        return !(left == right);
    }
    public static bool operator ==(ConfigurationAzureB2C left, ConfigurationAzureB2C right)
    {
        return left.Equals(right);
    }
    /// <summary>
    /// Combines the seven field hashes in declaration order by repeated multiply-and-add; a null
    /// field contributes 0. It is case-sensitive, matching the typed Equals rather than the
    /// interface overload. Adding a stored field means extending this chain, the typed Equals, the
    /// constructor and Deconstruct together.
    /// </summary>
    public override int GetHashCode()
    {
        return (((((global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_tenantName) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_tenantId)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_clientId)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_clientSecret)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_domainName)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_loginPolicy)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_ropcPolicy);
    }
    public override bool Equals(object obj)
    {
        if (obj is ConfigurationAzureB2C)
        {
            return Equals((ConfigurationAzureB2C)obj);
        }

        return false;
    }
    /// <summary>
    /// Exact, case-sensitive comparison of all seven fields. The ==, != and Equals(object) members
    /// route here, so "T1" and "t1" are unequal here but equal in the interface overload.
    /// </summary>
    public bool Equals(ConfigurationAzureB2C other)
    {
        if (global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_tenantName, other._tenantName) && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_tenantId, other._tenantId) && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_clientId, other._clientId) && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_clientSecret, other._clientSecret) && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_domainName, other._domainName) && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_loginPolicy, other._loginPolicy))
        {
            return global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_ropcPolicy, other._ropcPolicy);
        }

        return false;
    }
    /// <summary>
    /// Outputs the seven fields in constructor parameter order for tuple-style deconstruction.
    /// </summary>
    public void Deconstruct(out string TenantName, out string TenantId, out string ClientId, out string ClientSecret, out string DomainName, out string LoginPolicy, out string RopcPolicy)
    {
        TenantName = this.TenantName;
        TenantId = this.TenantId;
        ClientId = this.ClientId;
        ClientSecret = this.ClientSecret;
        DomainName = this.DomainName;
        LoginPolicy = this.LoginPolicy;
        RopcPolicy = this.RopcPolicy;
    }
}
