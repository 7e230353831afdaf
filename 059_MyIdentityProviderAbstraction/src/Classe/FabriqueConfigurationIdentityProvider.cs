/*
 * Builds provider configurations through one overload per concrete type, plus one overload that
 * picks the type from an enum value. That enum overload ignores the arguments meant for the other
 * types. The parameterless overload returns the no-provider configuration typed as the interface,
 * so the struct is boxed.
 */
namespace MyIdentityProvider.Abstraction.Classe;

public static class FabriqueConfigurationIdentityProvider
{
    public static global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider Fabriquer()
    {
        return new ConfigurationIdentityProviderAucun();
    }
    /// <summary>
    /// Chosen for one to three string arguments. An omitted account or password arrives as null,
    /// the constructor turns it into an empty string, and IsOnlyFirstLevel stays false. Four
    /// strings select the Azure Active Directory overload instead.
    /// </summary>
    public static ConfigurationIdPActiveDirectory Fabriquer(string domaineActiveDirectory, string identifiantActiveDirectory = null, string motDePasseActiveDirectory = null)
    {
        return new ConfigurationIdPActiveDirectory(domaineActiveDirectory, identifiantActiveDirectory, motDePasseActiveDirectory);
    }
    public static ConfigurationAzureActiveDirectory Fabriquer(string tenantName, string tenantIdAzureAD, string clientIdAzureAD, string clientSecretAzureAD)
    {
        return new ConfigurationAzureActiveDirectory(tenantName, tenantIdAzureAD, clientIdAzureAD, clientSecretAzureAD);
    }
    public static ConfigurationAzureB2C Fabriquer(string tenantName, string tenantId, string clientId, string clientSecret, string domainName, string loginPolicy, string ropcPolicy)
    {
        return new ConfigurationAzureB2C(tenantName, tenantId, clientId, clientSecret, domainName, loginPolicy, ropcPolicy);
    }
    /// <summary>
    /// Azure Active Directory and B2C share the tenant and client arguments, and only B2C reads the
    /// three B2C ones. Each result is boxed as the interface. An enum value without a case throws
    /// NotImplementedException.
    /// </summary>
    public static global::MyIdentityProvider.Abstraction.Interface.IConfigurationIdentityProvider Fabriquer(global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType identityProviderType, string domaineActiveDirectory, string identifiantActiveDirectory, string motDePasseActiveDirectory, bool isOnlyFirstLevelAD, string tenantNameAzure, string tenantIdAzure, string clientIdAzure, string clientSecretAzure, string domainNameB2C, string loginPolicyB2C, string ropcPolicyB2C)
    {
        return identityProviderType switch
        {
            global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.ActiveDirectory => new ConfigurationIdPActiveDirectory(domaineActiveDirectory, identifiantActiveDirectory, motDePasseActiveDirectory, isOnlyFirstLevelAD), 
            global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.AzureActiveDirectory => new ConfigurationAzureActiveDirectory(tenantNameAzure, tenantIdAzure, clientIdAzure, clientSecretAzure), 
            global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.AzureB2C => new ConfigurationAzureB2C(tenantNameAzure, tenantIdAzure, clientIdAzure, clientSecretAzure, domainNameB2C, loginPolicyB2C, ropcPolicyB2C), 
            global::MyIdentityProvider.Abstraction.MyEnum.EnumIdentityProviderType.Aucun => new ConfigurationIdentityProviderAucun(), 
            _ => throw new global::System.NotImplementedException("Type d'identity provider inconnu: "), 
        };
    }
}
