/*
 * Implements the startService command. The handler first refuses to run without administrator
 * rights. It then starts the service named by Editeur.NomServiceServer, waits up to ten seconds
 * for it to reach Running, and reports the outcome. DemarrerService is public and returns a
 * RetourAvecErreur instead of throwing, so its result is always a value to test. Exit code 0 means
 * success and 500 any failure.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Local.Server.Commands;

/// <summary>
/// Commande : telbeZa local Server startService
/// </summary>
internal static class StartServiceCommand
{
    /// <summary>
    /// Defini la commande
    /// </summary>
    /// <param name="parent"></param>
    public static void Generer(Command parent)
    {
        Command command = new Command("startService", Traduction.rs_DemarrageService);

        command.SetHandler(Appliquer);

        parent.AddCommand(command);
    }

    /// <summary>
    /// Applique la commande
    /// </summary>
    /// <param name="context"></param>
    /// <returns></returns>
    static Task<int> Appliquer(InvocationContext context)
    {
        // The check runs before the service is touched, so a non-admin run ends with exit code 500
        // and the admin-required message.
        if (!SystemeExploitationHelper.IsAdmin)
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_VeuillezLancerCommandeEnAdmin));
            return Task.FromResult<int>(500);
        }

        var retour = DemarrerService();
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour);
            return Task.FromResult<int>(500);
        }

        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
        return Task.FromResult<int>(0);
    }

    /// <summary>
    /// Démarrer le service local
    /// </summary>
    /// <returns></returns>
    public static RetourAvecErreur DemarrerService()
    {
        try
        {
            String retourEnCasEchec = Traduction.rs_EchecDemarrageService;

            var service = new System.ServiceProcess.ServiceController(Editeur.NomServiceServer);
            service.Start();

            try
            {
                // When Running is not reached within ten seconds, WaitForStatus throws a timeout
                // exception. It is swallowed here so that the status check below decides the
                // result instead of the outer catch.
                service.WaitForStatus(System.ServiceProcess.ServiceControllerStatus.Running, TimeSpan.FromSeconds(10));
            }
            catch { }

            // ServiceController caches Status, so Refresh is needed before reading it; otherwise
            // the check could see a stale value.
            service.Refresh();
            if (service.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                return RetourAvecErreur.OperationReussie;
            else
                return new RetourAvecErreur(false, retourEnCasEchec);
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }
}
