using Microsoft.AspNetCore.Mvc.ViewFeatures;
using MyIdentityProvider.Abstraction.MyEnum;
using System;

namespace ServerIdentity.Helper;

/// <summary>
/// Each key is shared between the code that writes TempData and these readers, so renaming a value
/// breaks values already in flight between requests.
/// </summary>
public static class ConstantesTempData
{
    public const string Erreur = "error";
    public const string ReturnUrl = "returnUrl";
    public const string NomCompte = "nomCompte";
    public const string NomSchema = "nomSchema";
    public const string IsMulticompte = "isMulticompte";
    public const string TypeIdentityProvider = "typeIdentityProvider";
    public const string KeyMessageErrorLogin = Erreur;
    public const string KeyReturnUrl = ReturnUrl;
    public const string KeyNomCompte = NomCompte;
    public const string KeyNomSchema = NomSchema;
    public const string KeyTypeIdentityProvider = TypeIdentityProvider;

    /// <summary>
    /// Permet de récupérer une chaîne de caractère à partir du TempData.
    /// </summary>
    public static string GetStringValue(this ITempDataDictionary tempData, string key, string? fallbackValue = null)
    {
        // Reading through the indexer marks the key for removal at the end of the request, while
        // ContainsKey alone does not. A value of any other type gives the fallback, and a null
        // fallback becomes an empty string, so this never returns null.
        return tempData.ContainsKey(key) && tempData[key] is string returnUrl
            ? returnUrl
            : fallbackValue ?? string.Empty;
    }

    /// <summary>
    /// Permet de récupérer un booléen à partir du TempData.
    /// </summary>
    public static bool GetBoolValue(this ITempDataDictionary tempData, string key, bool fallbackValue = false)
    {
        // Only a stored bool counts. A missing key, or a value of another type such as the string
        // "true", returns the fallback.
        return tempData.ContainsKey(key) && tempData[key] is bool value
            ? value
            : fallbackValue;
    }

    /// <summary>
    /// Permet de récupérer l'ReturnUrl à partir du TempData.
    /// </summary>
    public static string GetReturnUrl(this ITempDataDictionary tempData, string fallbackValue = "~/") =>
        tempData.GetStringValue(ReturnUrl, fallbackValue);

    /// <summary>
    /// Permet de récupérer le nom du compte à partir du TempData.
    /// </summary>
    public static string GetAccountName(this ITempDataDictionary tempData, string fallbackValue = null) =>
        tempData.GetStringValue(NomCompte, fallbackValue);

    /// <summary>
    /// Permet de récupérer le nom du schéma à partir du TempData.
    /// </summary>
    public static string GetSchemeName(this ITempDataDictionary tempData, string fallbackValue = "oidc") =>
    tempData.GetStringValue(NomSchema, fallbackValue);

    /// <summary>
    /// Permet de récupérer une valeur indiquant si le mode multicompte est actif à partir du TempData.
    /// </summary>
    public static bool GetIsMulticompte(this ITempDataDictionary tempData, bool fallbackValue = true) =>
        tempData.GetBoolValue(IsMulticompte, fallbackValue);

    /// <summary>
    /// Permet de récupérer le type du fournisseur d'identité à partir du TempData.
    /// </summary>
    public static EnumIdentityProviderType GetTypeIdentityProvider(this ITempDataDictionary tempData) =>
        tempData.TryGetValue(TypeIdentityProvider, out var typeTempValue) &&
        System.Enum.TryParse(typeTempValue?.ToString(), out EnumIdentityProviderType typeAuthenticationTempValue)
            ? typeAuthenticationTempValue
            : EnumIdentityProviderType.Aucun;
}
