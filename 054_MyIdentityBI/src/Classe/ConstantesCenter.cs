/*
 * Supplies the fixed name and secret of the firecenter API resource.
 */
namespace MyIdentity.BI.Classe;

public static class ConstantesCenter
{
    public static string GetAPIRessourceName()
    {
        return "firecenter";
    }

    public static string GetAPIRessourceSecret()
    {
        return "FIRECENTER";
    }
}
