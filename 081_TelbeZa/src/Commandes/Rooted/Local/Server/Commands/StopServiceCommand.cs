/*
 * Implements the stopService command. After the same administrator check as startService, it asks
 * the service named by Editeur.NomServiceServer to stop and maps the outcome to exit code 0 or
 * 500. ArreterService turns any exception into a logged RetourAvecErreur, so callers only test
 * IsOperationReussie.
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
/// Commande : telbeZa local Server stopService
/// </summary>
internal static class StopServiceCommand
{
    /// <summary>
    /// Defini la commande
    /// </summary>
    /// <param name="parent"></param>
    public static void Generer(Command parent)
    {
        Command command = new Command("stopService", Traduction.rs_ArretService);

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
        if (!SystemeExploitationHelper.IsAdmin)
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_VeuillezLancerCommandeEnAdmin));
            return Task.FromResult<int>(500);
        }

        var retour = ArreterService();
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour);
            return Task.FromResult<int>(500);
        }

        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
        return Task.FromResult<int>(0);
    }

    /// <summary>
    /// Arreter le service local
    /// </summary>
    /// <returns></returns>
    public static RetourAvecErreur ArreterService()
    {
        try
        {
            var service = new System.ServiceProcess.ServiceController(Editeur.NomServiceServer);
            // Stop only sends the stop request and no status wait follows. Success here means the
            // request was accepted, not that the service has already stopped. Any exception, such
            // as one for an unknown service name, lands in the catch.
            service.Stop();

            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }
}
