namespace MyIdentity.BI.Classe;

/// <summary>
/// Class ConstanteClaims - Contient les valeurs des Claims possibles dans un jeton de sécurité
/// </summary>
public static class ConstanteClaims
{
    /// <summary>
    /// Login
    /// </summary>
    public const string LOGIN = "login";

    /// <summary>
    /// Compte
    /// </summary>
    public const string COMPTE = "account";

    /// <summary>
    /// Is utilisateur AD
    /// </summary>
    public const string IS_AD = "isad";
    
    /// <summary>
    /// Id user licence
    /// </summary>
    public const string ID_USER_LICENCE = "iduserlicence";

    /// <summary>
    /// Has licence ?
    /// </summary>
    public const string HAS_LICENCE = "haslicence";

    /// <summary>
    /// Key Licence
    /// </summary>
    public const string CLAIM_LICENCE = "claimlicence";

    /// <summary>
    /// Nb jours eval
    /// </summary>
    public const string NB_JOURS_EVAL = "numberevaldays";

    /// <summary>
    /// OID claim
    /// </summary>
    public const string CLAIM_OID = "http://schemas.microsoft.com/identity/claims/objectidentifier";

    /// <summary>
    /// Clé Sub jeton
    /// </summary>
    public const string CLAIM_SUB = "sub";

    /// <summary>
    /// Url Extension Api
    /// </summary>
    public const string URL_EXTENSION_API = "urlextensionapi";

    /// <summary>
    /// Nom du compte
    /// </summary>
    public const string ACCOUNT_NAME = "accountname";

    /// <summary>
    /// Miscellaneous data
    /// </summary>
    public const string MISCELLANOUSDATA_KEY = "miscdatakey";
}
