/*
 * Registers a "remove" subcommand that deletes a named project on the server. If that project is
 * the one stored in the CLI authentication, it also clears the stored project name, login and
 * password and saves the authentication again. The steps run in a fixed order: authentication
 * check, client initialization, deletion on the server, then the local save. Any failure prints
 * its error and stops with a non-zero code: 301 for authentication, 500 for the deletion or the
 * save.
 */
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using TelbeZa.Helpers;
using MyServer.RPC;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Server.Projects.Commands;

internal static class RemoveCommand
{
    #region private static readonly Champs

    static readonly
    Option<string> _OptNom;

    #endregion
    #region Constructeur statique

    static RemoveCommand()
    {
        // Required, so the parser rejects a call without --name before Appliquer runs; that is why
        // the value is read with the null-forgiving operator.
        _OptNom = new Option<string>("--name", Traduction.rs_cli_NomProjetRemove)
        {
            IsRequired = true
        };
    }

    #endregion
    #region internal static Méthodes

    public static
    void Generer(Command parent)
    {
        Command __commande = new("remove", Traduction.rs_cli_DescriptionDereferencerProjet);
        __commande.AddOption(_OptNom);

        __commande.SetHandler(Appliquer);
        parent.AddCommand(__commande);
    }

    #endregion
    #region Méthodes privées

    private static
    Task<int> Appliquer(InvocationContext context)
    {
        string __nom = context.ParseResult.GetValueForOption(_OptNom)!;

        #region 1 - Récupérer le compte administrateur (= authentification root)

        RetourAvecErreur<BI.Classe.Authentification>
        __authRetour = Helper.VerifierAuthentificationServer();

        if (!__authRetour.TryGetRetour(out BI.Classe.Authentification? __authentification))
        {
            Prompt.ShowRetourAvecErreur(__authRetour);

            return Task.FromResult(301);
        }

        #endregion

        using MyServer.RPC.ServiceConsole.ServiceConsoleClient
        __client = new(Helper.CreerConfigurationServeur(__authentification),
                       new MyServer.RPC.ServiceConsole.ServiceConsoleCallbackBouchon());

        #region 1 - Supprimer le projet sur le serveur

        // The client is initialized before SupprimerProjet is called on it.
        __client.Initialiser();

        RetourAvecErreur
        __sup_retour = __client.SupprimerProjet(__nom);

        // If the server deletion fails, the stored authentication is left unchanged and is not
        // saved again.
        if (!__sup_retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(__sup_retour);

            return Task.FromResult(500);
        }

        #endregion
        #region 2 - Enlever le projet à l'authentification

        // Exact string comparison: removing any other project leaves the three fields as they are,
        // but the authentication is still saved below.
        if (__authentification.Projet == __nom)
        {
            __authentification.Projet = "";
            __authentification.LoginProjet = "";
            __authentification.PasswordProjet = "";
        }

        // Enregistrer yields a binary persistent group. It is converted to dictionary form because
        // that is what the configuration persistence call expects.
        GroupePersistantBinaire
        __group_auth = __authentification.Enregistrer();

        RetourAvecErreur
        __enreg_auth = MyKernel.BI.PersistanceConfiguration
                               .Fabrique
                               .FabriquePersistanceConfigurationProjet
                               .Fabriquer()
                               .EnregistrerAuthentificationPourCli(__group_auth.ToGroupePersistantDico());

        if (!__enreg_auth.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(__enreg_auth);

            return Task.FromResult(500);
        }

        #endregion

        // Reached only when both the server deletion and the local save succeeded.
        Prompt.ShowInformation(string.Format(Traduction.rs_cli_Projet0Deleted, __nom));

        return Task.FromResult(0);
    }

    #endregion
}
