namespace MyIdentity.Server.Helper;

/// <summary>
/// Les clés sous lesquelles IdentityProviderEFHelper range les paramètres d'un fournisseur d'identité
/// (ParametreIdentityProviderEF.Key), écrites de ses appels : chaque clé est le nom du paramètre ; False est la valeur
/// texte d'un booléen faux (bool.FalseString).
/// </summary>
public static class EnumParameterKeys
{
    public const string TenantName = nameof(TenantName);
    public const string TenantId = nameof(TenantId);
    public const string ClientId = nameof(ClientId);
    public const string ClientSecret = nameof(ClientSecret);
    public const string DomainName = nameof(DomainName);
    public const string LoginPolicy = nameof(LoginPolicy);
    public const string RopcPolicy = nameof(RopcPolicy);
    public const string False = "False";
}
