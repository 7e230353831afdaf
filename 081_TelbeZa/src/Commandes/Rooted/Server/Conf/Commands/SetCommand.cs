/*
 * Registers a "set" subcommand that changes server settings: start directory, maintenance mode,
 * API address, and two Solid modes. It then tests the start directory and the API and
 * authentication servers. Appliquer reads every option value first and creates the start directory
 * if it is missing. Next it checks server authentication, initializes a console client and sends
 * only the settings whose options were given. Finally it runs three tests at the same time and
 * prints their results. The handler is synchronous and returns its exit code as an already
 * completed task.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using TelbeZa.Helpers;
using MyServer.RPC;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Server.Conf.Commands;

internal static class SetCommand
{
    #region private static readonly Champs

    static readonly
    Option<string> _OptRepertoireDepart;

    static readonly
    Option<bool> _OptMaintenance;

    static readonly
    Option<string> _OptURL;

    static readonly
    Option<bool> _OptModeApprentissageSolid;

    static readonly
    Option<bool> _OptModeProductionSolid;

    #endregion
    #region internal static Méthodes

    public static
    void Generer(Command parent)
    {
        Command
        __commande = new Command("set", rs_cli.DescriptionCommandeServeurSet);
        __commande.AddOption(_OptRepertoireDepart);
        __commande.AddOption(_OptMaintenance);
        __commande.AddOption(_OptURL);
        __commande.AddOption(_OptModeApprentissageSolid);
        __commande.AddOption(_OptModeProductionSolid);

        __commande.SetHandler(Appliquer);
        parent.AddCommand(__commande);
    }

    #endregion
    #region Méthodes privées

    private static
    Task<int> Appliquer(InvocationContext context)
    {
        string?
        __repertoire_depart = context.ParseResult.GetValueForOption(_OptRepertoireDepart);

        // The directory is created before the authentication check, so it stays created even when
        // authentication then fails and 301 is returned.
        if (__repertoire_depart is not null
         && !Directory.Exists(__repertoire_depart))
        {
            Directory.CreateDirectory(__repertoire_depart);
        }

        bool
        __maintenance = context.ParseResult.GetValueForOption(_OptMaintenance);

        string?
        __url = context.ParseResult.GetValueForOption(_OptURL);

        bool
        __apprentissage = context.ParseResult.GetValueForOption(_OptModeApprentissageSolid);

        bool
        __production = context.ParseResult.GetValueForOption(_OptModeProductionSolid);

        #region 1 - Récupérer le compte administrateur (= authentification root)

        RetourAvecErreur<BI.Classe.Authentification>
        __authRetour = Helper.VerifierAuthentificationServer();

        if (!__authRetour.TryGetRetour(out BI.Classe.Authentification? __authentification))
        {
            Prompt.ShowRetourAvecErreur(__authRetour);

            // Returns 301 without creating a client or sending any setting.
            return Task.FromResult(301);
        }

        #endregion
        #region 2 - Modifier

        using MyServer.RPC.ServiceConsole.ServiceConsoleClient
        __client = new(Helper.CreerConfigurationServeur(__authentification),
                       new MyServer.RPC.ServiceConsole.ServiceConsoleCallbackBouchon());

        __client.Initialiser();

        if (__repertoire_depart is not null)
        {
            __client.SetRepertoireDeDepart(__repertoire_depart);
        }

        // Maintenance, like the other settings, is sent only when its option is given.
        if (context.ParseResult.FindResultFor(_OptMaintenance) is { IsImplicit: false })
        {
            // A bool option reads as false when omitted, hence the IsImplicit check above; the
            // parsed value is passed on so that an explicit false turns maintenance off.
            __client.ActiverLeModeMaintenance(__maintenance);
        }

        if (__url is not null)
        {
            __client.SetAdresseServeurAPI(__url);
        }

        // The two mode flags are independent; when both are given, learning mode is sent first and
        // production mode second.
        if (__apprentissage)
        {
            __client.ActiverLeModeApprentissage();
        }

        if (__production)
        {
            __client.ActiverLeModeProduction();
        }

        #endregion
        #region 3 - Tester

        // The waiting message is shown before the three tests start.
        Prompt.ShowInformation(rs_cli.Patienter);

        Task<RetourAvecErreur>
        __repertoire = __client.TesterRepertoireDeDepart();

        Task<RetourAvecErreur>
        __target_api = __client.TesterServeurAPI();

        Task<RetourAvecErreur>
        __target_auth = __client.TesterServeurAuthentification();

        // WaitAll blocks the calling thread until all three tests finish; if any test faults it
        // throws, and no result is printed.
        Task.WaitAll([__repertoire,
                      __target_api,
                      __target_auth]);

        Prompt.ShowRetourAvecErreur(__repertoire.Result);
        Prompt.ShowRetourAvecErreur(__target_api.Result);
        Prompt.ShowRetourAvecErreur(__target_auth.Result);

        #endregion

        // Returns 0 whatever the three test results were.
        return Task.FromResult(0);
    }

    #endregion
}
