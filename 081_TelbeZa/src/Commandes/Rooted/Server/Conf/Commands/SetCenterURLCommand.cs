/*
 * Registers a "set-center-url" subcommand that checks the server authentication, changes up to
 * three server addresses through a console service client, and can test all three. The options are
 * built once in the static constructor, attached in Generer, and read back from the parse result
 * in Appliquer. The handler builds the server configuration from the authentication and
 * initializes the client before using it. It then sends only the addresses that were given, and
 * with the test flag it runs three connection tests at the same time and prints their results
 * before the success message.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using TelbeZa.Helpers;
using MyServer.RPC;
using MyServer.RPC.ServiceConsole;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Server.Conf.Commands;

internal static class SetCenterURLCommand
{
    #region private static readonly Champs

    static readonly
    Option<string> _OptCenterUrl;

    static readonly
    Option<string> _OptApiUrl;

    static readonly
    Option<string> _OptAuthUrl;

    static readonly
    Option<bool> _OptIsTest;

    #endregion
    #region Constructeur statique

    static SetCenterURLCommand()
    {
        // The default factory returns null, so an omitted option reads back as null and that
        // address is left unchanged.
        _OptCenterUrl = new Option<string>("--center-url", () => null!, Traduction.rs_SiteConsultationTableauxBordsEnLigne)
        {
            IsRequired = false
        };

        _OptApiUrl = new Option<string>("--api-url", () => null!, Traduction.rs_ServeurAPI)
        {
            IsRequired = false
        };

        _OptAuthUrl = new Option<string>("--auth-url", () => null!, Traduction.rs_ServeurAuthentification)
        {
            IsRequired = false
        };

        // Defaults to false, so the connection tests run only when the flag is passed.
        _OptIsTest = new Option<bool>("--with-test", () => false, Traduction.rs_TesterLaConnexion)
        {
            IsRequired = false
        };
    }

    #endregion
    #region internal static Méthodes

    public static
    void Generer(Command parent)
    {
        Command __commande = new("set-center-url", Traduction.rs_cli_DescriptionCommandeServeurSetCenterURL);
        __commande.AddOption(_OptCenterUrl);
        __commande.AddOption(_OptApiUrl);
        __commande.AddOption(_OptAuthUrl);
        __commande.AddOption(_OptIsTest);

        // The handler's int result becomes the process exit code.
        __commande.SetHandler(Appliquer);
        parent.AddCommand(__commande);
    }

    #endregion
    #region Méthodes privées

    private static async
    Task<int> Appliquer(InvocationContext context)
    {
        #region Créer le ConfigurationServeur

        RetourAvecErreur<BI.Classe.Authentification>
        __authRetour = Helper.VerifierAuthentificationServer();

        // If the authentication check fails, its error is printed and 301 is returned before any
        // client is created.
        if (!__authRetour.TryGetRetour(out BI.Classe.Authentification? __authentification))
        {
            Prompt.ShowRetourAvecErreur(__authRetour);

            return 301;
        }

        ConfigurationServeur
        __configuration = Helper.CreerConfigurationServeur(__authentification);

        #endregion

        using
        ServiceConsoleClient
        __client = new(__configuration, new ServiceConsoleCallbackBouchon());

        // Initialiser runs before any setter or test is called on the client.
        __client.Initialiser();

        string?
        __center_url = context.ParseResult.GetValueForOption(_OptCenterUrl);

        // IsNullOrEmpty treats an empty value such as --center-url "" like an omitted option, so
        // no empty address is ever sent.
        if (!string.IsNullOrEmpty(__center_url))
        {
            __client.SetAdresseServeurCenter(__center_url);
        }

        string?
        __api_url = context.ParseResult.GetValueForOption(_OptApiUrl);

        if (!string.IsNullOrEmpty(__api_url))
        {
            __client.SetAdresseServeurAPI(__api_url);
        }

        string?
        __auth_url = context.ParseResult.GetValueForOption(_OptAuthUrl);

        if (!string.IsNullOrEmpty(__auth_url))
        {
            __client.SetAdresseServeurAuthentification(__auth_url);
        }

        bool
        __is_test = context.ParseResult.GetValueForOption(_OptIsTest);

        if (__is_test)
        {
            Task<RetourAvecErreur>
            __target_center = __client.TesterServeurCenter();

            Task<RetourAvecErreur>
            __target_api = __client.TesterServeurAPI();

            Task<RetourAvecErreur>
            __target_auth = __client.TesterServeurAuthentification();

            // The three tests are started before any is awaited, so they run concurrently. WhenAll
            // waits for all of them, so the Result reads below do not block.
            await Task.WhenAll([__target_center,
                                __target_api,
                                __target_auth]);

            // Results print in a fixed order (center, API, authentication), whatever order the
            // tests finished in.
            Prompt.ShowRetourAvecErreur(__target_center.Result);
            Prompt.ShowRetourAvecErreur(__target_api.Result);
            Prompt.ShowRetourAvecErreur(__target_auth.Result);
        }

        // The success message and exit code 0 are given even when a test reported an error, so
        // test results never change the exit code.
        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);

        return 0;
    }

    #endregion
}
