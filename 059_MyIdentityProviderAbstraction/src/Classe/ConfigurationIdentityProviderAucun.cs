/*
 * Represents the choice of no identity provider. It is a field-less value whose Type is Aucun,
 * that is always valid, and that shows a translated resource string as its description. Every
 * instance equals every other, through either Equals overload and the operators, and all instances
 * hash to 0.
 */
namespace MyIdentityProvider.Abstraction.Classe;

public readonly struct ConfigurationIdentityProviderAucun : global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider, global::System.IEquatable<ConfigurationIdentityProviderAucun>
{
    public global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType Type => global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.Aucun;
    public bool IsValide()
    {
        return true;
    }
    public string InfoConfiguration()
    {
        return global::MyTranslation.FW.Traduction.rs_Aucun;
    }
    public bool Equals(global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider configuration)
    {
        // Any ConfigurationIdentityProviderAucun matches, boxed or not; any other configuration
        // type fails.
        return configuration is ConfigurationIdentityProviderAucun;
    }
    public override string ToString()
    {
        global::System.Text.StringBuilder stringBuilder = new global::System.Text.StringBuilder("ConfigurationIdentityProviderAucun");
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
        builder.Append("Type = ");
        builder.Append(Type.ToString());
        return true;
    }
    public static bool operator !=(ConfigurationIdentityProviderAucun left, ConfigurationIdentityProviderAucun right)
    {
        return !(left == right);
    }
    public static bool operator ==(ConfigurationIdentityProviderAucun left, ConfigurationIdentityProviderAucun right)
    {
        return left.Equals(right);
    }
    /// <summary>
    /// A constant hash, consistent with the typed Equals returning true for every pair of
    /// instances.
    /// </summary>
    public override int GetHashCode()
    {
        return 0;
    }
    public override bool Equals(object obj)
    {
        if (obj is ConfigurationIdentityProviderAucun)
        {
            return Equals((ConfigurationIdentityProviderAucun)obj);
        }

        return false;
    }
    public bool Equals(ConfigurationIdentityProviderAucun other)
    {
        return true;
    }
}
