/*
 * Adds a "remove" subcommand that deletes one user, found by --login, from the server account. The
 * handler rejects an empty login and checks the stored server login. It then initialises a
 * serialization client, loads the system account and looks the user up. A user that still holds a
 * licence is refused. A failed login check returns 301, every other failure 500 and success 0.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using MyAdministrator.BI.Classe;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Classe;
using MyKernel.BI.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.Linq;
using MyIdentity.BI.Classe;

namespace TelbeZa.Commandes.Rooted.Licences.Users.Commands;

internal static class RemoveCommand
{
    #region constructor

    /// <summary>
    /// IsRequired only makes the parser demand the option. An empty value such as --login "" still
    /// reaches the handler, which rejects it below.
    /// </summary>
    static RemoveCommand()
    {
        _OptLogin = new Option<string>("--login", Traduction.rs_Login);
        _OptLogin.IsRequired = true;
    }

    #endregion

    #region Property

    private static readonly Option<string> _OptLogin;

    #endregion

    #region methods

    public static void Generer(Command parent)
    {
        Command cmd = new Command("remove", Traduction.rs_SupprimerUnUtilisateur);

        cmd.AddOption(_OptLogin);

        cmd.SetHandler(Appliquer);
        parent.AddCommand(cmd);
    }

    #endregion

    #region Functions private

    private static async Task<int> Appliquer(InvocationContext context)
    {
        var login = context.ParseResult.GetValueForOption(_OptLogin);

        if (string.IsNullOrEmpty(login))
        {
            var retourFAiblle = new RetourAvecErreur(false,message:Traduction.rs_LeLoginNePeutPasEtreVide);
            Prompt.ShowRetourAvecErreur(retourFAiblle);
            return 500;
        }

        var verifyResult = Helper.VerifierAuthentificationServerCompte();
        if (verifyResult.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(verifyResult);
            return 301;
        }

        (var authentification, var compteLogin) = verifyResult.Retour;

        var conf = Helper.CreerConfigurationServeur(authentification);

        // The client is disposed when the handler returns, after the awaited delete.
        using var serialClient = new ServiceSerialisationClient(conf, new ServiceSerialisationCallBackBouchon());


        IRetourAvecErreur result = serialClient.Initialiser(EnumProduit.TelbeZa, true);
        if (result.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(result);
            return 500;
        }

        //On prend les informations de base
        var retourGetCompte = serialClient.GetCompteSysteme(compteLogin.Id);
        if (retourGetCompte.TryGetRetour(out var compteSysteme) == false)
        {
            Prompt.ShowRetourAvecErreur(retourGetCompte);
            return 500;
        }

        //On cherche l'utilisateur
        var utilisateur = compteSysteme.Utilisateurs.FirstOrDefault(u => u.Login == login);
        // Logins are compared with exact, case-sensitive string equality, and the first match
        // wins, so "Admin" will not find "admin".
        if (utilisateur == null)
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false,message:Traduction.rs_UtilisateurInexistant));
            return 500;
        }

        // Deletion is refused while the user holds a licence. Nothing has been sent to the server
        // yet at this point.
        if (utilisateur.HasLicence)
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false,message:Traduction.rs_SuppressionUtilisateurAucuneLicence));
            return 500;
        }
        
        //On supprime l'utilisateur
        IRetourAvecErreur retourSuppressionServeur = await serialClient.SupprimerUtilisateursAsync(utilisateur.ToEnumerable());
            
        // The delete call takes a collection, so the single user is passed as a one-item sequence.
        // The server's result decides the exit code.
        if (retourSuppressionServeur.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(retourSuppressionServeur);
            return 500;
        }

        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);

        return 0;
    }

    #endregion
}
