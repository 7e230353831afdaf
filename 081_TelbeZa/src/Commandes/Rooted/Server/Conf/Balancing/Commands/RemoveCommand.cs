/*
 * Implements the balancing "remove" subcommand, which asks the server to drop a secondary server
 * named by the required --name option. The handler authenticates, opens a ServiceConsoleClient and
 * calls RetirerServeur with that name. It prints a generic success message when the server accepts
 * the request.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using TelbeZa.Helpers;
using MyServer.RPC.ServiceConsole;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Server.Conf.Balancing.Commands;

internal static class RemoveCommand
{
    private static readonly Option<String> _OptName = new("--name", Traduction.rs_cli_NomOuAdresseServeur) { IsRequired = true };

    #region Methods internal

    public static void Generer(Command parent)
    {
        var commandSub = new Command("remove", Traduction.rs_cli_RemoveServeurSecondaire);
        
        commandSub.AddOption(_OptName);

        commandSub.SetHandler(Appliquer);
        
        parent.AddCommand( commandSub );
    }

    #endregion

    #region Methods private

    /// <summary>
    /// Exit code 301 means authentication failed and 500 means RetirerServeur was refused; the
    /// returned error is printed in both cases.
    /// </summary>
    private static Task<Int32> Appliquer(InvocationContext context)
    {
        // Authentification
        var rc1 = Helper.VerifierAuthentificationServer();

        if (!rc1.TryGetRetour(out var authentification))
        {
            Prompt.ShowRetourAvecErreur(rc1, "");
            return Task.FromResult(301);
        }

        using var serviceConsole = new ServiceConsoleClient(Helper.CreerConfigurationServeur(authentification), new ServiceConsoleCallbackBouchon());

        serviceConsole.Initialiser();

        var name = context.ParseResult.GetValueForOption(_OptName);

        // The null-forgiving operator relies on --name being required, so the parser rejects a
        // call without it before this handler runs.
        var rc = serviceConsole.RetirerServeur(name!);

        if (!rc.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(rc, "");
            return Task.FromResult(500);
        }

        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);

        return Task.FromResult(0);
    }

    #endregion
}
