namespace MyIdentity.BI.Classe;

/// <summary>
/// Constantes Apercu
/// </summary>
public static class ConstantesApercu
{
    /// <summary>
    /// Key passée par l'API lors de l'appel vers le center pour personnaliser
    /// </summary>
    public const string ACCOUNT_NAME_KEY = "account_name";

    /// <summary>
    /// Client Id du aperçu
    /// </summary>
    public const string CLIENT_ID = "page_preview";
    /// <summary>
    /// Clé connexion
    /// </summary>
    public const string CLIENT_SECRET = "<client-secret>";
}
