/*
 * Process-wide slot for the primary server configuration, null until set. Any code can replace it,
 * with no locking.
 */
namespace MyKernel.BI.Service;

public static class ControleurServeurSecondaire
{
    private static MyKernel.BI.BI.Classe.ConfigurationServeur? _serveurPrincipal;

    public static MyKernel.BI.BI.Classe.ConfigurationServeur? ServeurPrincipal
    {
        get
        {
            return _serveurPrincipal;
        }
        set
        {
            _serveurPrincipal = value;
        }
    }
}
