/*
 * Describes an on-premises Active Directory source as an immutable value: a domain, an optional
 * account name and password, and an IsOnlyFirstLevel flag that is stored and compared but not
 * interpreted here. Only the domain is needed for the configuration to count as valid, and the
 * domain also serves as the display text. The constructor replaces null account and password
 * values with empty strings, so values built through it or the factory carry no nulls there. The
 * init accessors, by contrast, store whatever they receive.
 */
namespace MyIdentityProvider.Abstraction.Classe;

public readonly struct ConfigurationIdPActiveDirectory : global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider, global::System.IEquatable<ConfigurationIdPActiveDirectory>
{
    private readonly string _Domaine;
    private readonly bool _IsOnlyFirstLevel;
    private readonly string _Identifiant;
    private readonly string _MotDePasse;
    /// <summary>
    /// Identifiant and MotDePasse default to empty strings and IsOnlyFirstLevel defaults to false,
    /// so a call with just the domain gives a configuration with no account.
    /// </summary>
    public ConfigurationIdPActiveDirectory(string Domaine, string Identifiant = "", string MotDePasse = "", bool IsOnlyFirstLevel = false)
    {
        this._Domaine = Domaine;
        this._IsOnlyFirstLevel = IsOnlyFirstLevel;
        this._Identifiant = Identifiant ?? string.Empty;
        this._MotDePasse = MotDePasse ?? string.Empty;
    }
    public string Domaine
    {
        get
        {
            return this._Domaine;
        }
        init
        {
            this._Domaine = value;
        }
    }
    public bool IsOnlyFirstLevel
    {
        get
        {
            return this._IsOnlyFirstLevel;
        }
        init
        {
            this._IsOnlyFirstLevel = value;
        }
    }
    public global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType Type => global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.ActiveDirectory;
    public string Identifiant
    {
        get
        {
            return this._Identifiant;
        }
        init
        {
            this._Identifiant = value;
        }
    }
    public string MotDePasse
    {
        get
        {
            return this._MotDePasse;
        }
        init
        {
            this._MotDePasse = value;
        }
    }
    /// <summary>
    /// Checks the domain alone; an empty account or password still passes.
    /// </summary>
    public bool IsValide()
    {
        return !string.IsNullOrWhiteSpace(Domaine);
    }
    public string InfoConfiguration()
    {
        return Domaine;
    }
    /// <summary>
    /// The domain compares null-safely and ignoring case. Then the other value's Identifiant
    /// compares ignoring case, MotDePasse compares exactly, and finally the flag is checked. If the
    /// other value's Identifiant or MotDePasse is null, the null-conditional yields no value and
    /// the method returns false, even when both sides are null.
    /// </summary>
    public bool Equals(global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider configuration)
    {
        if (configuration is ConfigurationIdPActiveDirectory configurationAD && string.Equals(configurationAD.Domaine, Domaine, global::System.StringComparison.OrdinalIgnoreCase))
        {
            bool? flag = configurationAD.Identifiant?.Equals(Identifiant, global::System.StringComparison.OrdinalIgnoreCase);
            if (!flag.HasValue)
            {
                return false;
            }

            if (flag.GetValueOrDefault())
            {
                flag = configurationAD.MotDePasse?.Equals(MotDePasse, global::System.StringComparison.Ordinal);
                if (!flag.HasValue)
                {
                    return false;
                }

                if (flag.GetValueOrDefault())
                {
                    return configurationAD.IsOnlyFirstLevel == IsOnlyFirstLevel;
                }
            }
        }

        return false;
    }
    public override string ToString()
    {
        // The printed prefix is "ConfigurationIdentityProviderActiveDirectory", not the struct
        // name, and the password is masked as three asterisks.
        global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder("ConfigurationIdentityProviderActiveDirectory");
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
        builder.Append("Domaine = ");
        builder.Append((object)Domaine);
        builder.Append(", IsOnlyFirstLevel = ");
        builder.Append(IsOnlyFirstLevel.ToString());
        builder.Append(", Type = ");
        builder.Append(Type.ToString());
        builder.Append(", Identifiant = ");
        builder.Append((object)Identifiant);
        builder.Append(", MotDePasse = ");
        builder.Append("***");
        return true;
    }
    public static bool operator !=(ConfigurationIdPActiveDirectory left, ConfigurationIdPActiveDirectory right)
    {
        return !(left == right);
    }
    public static bool operator ==(ConfigurationIdPActiveDirectory left, ConfigurationIdPActiveDirectory right)
    {
        return left.Equals(right);
    }
    /// <summary>
    /// Hashes the domain, flag, account and password, in that order, by multiply-and-add. Null
    /// strings contribute 0.
    /// </summary>
    public override int GetHashCode()
    {
        return ((global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_Domaine) * -1521134295 + global::System.Collections.Generic.EqualityComparer<bool>.Default.GetHashCode(_IsOnlyFirstLevel)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_Identifiant)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<string>.Default.GetHashCode(_MotDePasse);
    }
    public override bool Equals(object obj)
    {
        if (obj is ConfigurationIdPActiveDirectory)
        {
            return Equals((ConfigurationIdPActiveDirectory)obj);
        }

        return false;
    }
    /// <summary>
    /// Exact, case-sensitive check of all four fields, used by ==, != and Equals(object). Domains
    /// that differ only by case are unequal here but equal in the interface overload.
    /// </summary>
    public bool Equals(ConfigurationIdPActiveDirectory other)
    {
        if (global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_Domaine, other._Domaine) && global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(_IsOnlyFirstLevel, other._IsOnlyFirstLevel) && global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_Identifiant, other._Identifiant))
        {
            return global::System.Collections.Generic.EqualityComparer<string>.Default.Equals(_MotDePasse, other._MotDePasse);
        }

        return false;
    }
    /// <summary>
    /// Outputs in constructor parameter order (Domaine, Identifiant, MotDePasse, IsOnlyFirstLevel),
    /// which differs from the field order.
    /// </summary>
    public void Deconstruct(out string Domaine, out string Identifiant, out string MotDePasse, out bool IsOnlyFirstLevel)
    {
        Domaine = this.Domaine;
        Identifiant = this.Identifiant;
        MotDePasse = this.MotDePasse;
        IsOnlyFirstLevel = this.IsOnlyFirstLevel;
    }
}
