/*
 * Implements the balancing "test" subcommand, which checks whether a secondary server can be
 * reached. The handler authenticates and opens a ServiceConsoleClient. It builds a
 * ServeurSecondaire from the name, port and SSL options and passes it to TesterServeurSecondaire.
 * It prints either a success message or the returned error.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyKernel.BI.BI.Classe;
using TelbeZa.Helpers;
using MyServer.RPC.ServiceConsole;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Server.Conf.Balancing.Commands;

internal static class TestCommand
{
    private static readonly Option<String> _OptName = new("--name", Traduction.rs_cli_NomOuAdresseServeur) { IsRequired = true };
    /// <summary>
    /// Port defaults to 9089 and SSL to false, so giving only --name tests a plain connection on
    /// that port.
    /// </summary>
    private static readonly Option<Int32> _OptPort = new("--port", () => 9089, Traduction.rs_Port) { IsRequired = false };
    private static readonly Option<Boolean> _OptIsSSL = new("--is-ssl", () => false, Traduction.rs_ConnexionSecuriseeSSL) { IsRequired = false };
    private static readonly Option<String> _OptDomaineSSL = new("--ssl-domain", () => "", Traduction.rs_DomaineCertificat) { IsRequired = false };

    #region Methods internal

    public static void Generer(Command parent)
    {
        var commandSub = new Command("test", Traduction.rs_cli_TestServeurSecondaire);
        
        commandSub.AddOption(_OptName);
        commandSub.AddOption(_OptPort);
        commandSub.AddOption(_OptIsSSL);
        commandSub.AddOption(_OptDomaineSSL);

        commandSub.SetHandler(Appliquer);
        
        parent.AddCommand( commandSub );
    }

    #endregion

    #region Methods private

    /// <summary>
    /// Returns 301 when authentication fails, 500 when the test fails and 0 when it succeeds.
    /// Nothing is awaited, so the result is wrapped in a completed task.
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

        // Récupération des arguments
        var name = context.ParseResult.GetValueForOption(_OptName); 
        var port = context.ParseResult.GetValueForOption(_OptPort);
        var isSSL = context.ParseResult.GetValueForOption(_OptIsSSL);
        var sslCertificatDomainName = context.ParseResult.GetValueForOption(_OptDomaineSSL);

        // The descriptor takes the parsed values directly; for example, --name node2 --is-ssl
        // gives Serveur node2, Port 9089 and IsSSL true.
        var serveur = new ServeurSecondaire { Serveur = name!
                                            , Port = port
                                            , IsSSL = isSSL
                                            };

        // On teste le serveur
        var rc = serviceConsole.TesterServeurSecondaire(serveur);

        if (!rc.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(rc, "");
            return Task.FromResult(500);
        }

        Prompt.ShowInformation(Traduction.rs_ConnexionRealiseeAvecSucces);

        return Task.FromResult(0);
    }

    #endregion
}
