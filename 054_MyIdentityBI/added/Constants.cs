namespace MyIdentity.BI;

/// <summary>
/// Keys of the proxy configuration rows in the licence store's Parameter table (057 SQLiteLicenceHelper: the online
/// flag, the host address and port, the user name and the encrypted password).
/// </summary>
public static class Constants
{
    public const string KEY_ESTCONNECTE_BOLEAN_TEXT = "EstConnecte";
    public const string KEY_ADRESSE_HOST_TEXT = "AdresseHost";
    public const string KEY_PORT_HOST_TEXT = "PortHost";
    public const string KEY_USERNAME_HOST_TEXT = "UserNameHost";
    public const string KEY_PASSWORD_HOST_TEXT = "PasswordHost";
}

/// <summary>
/// The product key of the kernel's edition version, which StarterHelper sets apart from the commercial keys. Its value
/// is not in the code: the key stays unset, so no commercial key is taken for it.
/// </summary>
public static class MyKernelVersionHelper
{
    public static string EversionType { get; } = null;
}
