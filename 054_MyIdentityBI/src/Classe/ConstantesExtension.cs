/*
 * Holds the extension_manager key and the fixed name and secret of the fireextension API resource.
 */
namespace MyIdentity.BI.Classe;

public static class ConstantesExtension
{
    public const string EXTENSION_MANAGER = "extension_manager";

    public static string GetAPIRessourceName()
    {
        return "fireextension";
    }

    public static string GetAPIRessourceSecret()
    {
        return "FIREEXTENSION";
    }
}
