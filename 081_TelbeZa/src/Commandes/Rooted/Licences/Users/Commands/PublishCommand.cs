/*
 * Adds a "publish" subcommand with no options that publishes the account's user information. The
 * handler checks the stored login, then creates and initialises a serialization client. It loads
 * the logged-in user's system account and hands the client and account to the shared publication
 * helper. A failed login check returns 301, any later failure 500 and success 0.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Classe;
using MyKernel.BI.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Users.Commands;

internal static class PublishCommand
{
    #region methods

    public static void Generer(Command parent)
    {
        Command cmd = new Command("publish", Traduction.rs_PublicationUsers);

        cmd.SetHandler(Appliquer);
        parent.AddCommand(cmd);
    }

    #endregion

    #region Functions private

    private static async Task<int> Appliquer(InvocationContext context)
    {
        var verifyResult = Helper.VerifierAuthentificationServerCompte();
        if(verifyResult.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(verifyResult);
            return 301;
        }

        (var authentification, var compteLogin) = verifyResult.Retour;

        var conf = Helper.CreerConfigurationServeur(authentification);

        // The client is disposed when the handler returns, which is after the awaited publication
        // has completed.
        using var serialClient = new ServiceSerialisationClient(conf, new ServiceSerialisationCallBackBouchon());


        // Initialisation must succeed before the account can be read. Otherwise the result is
        // shown and the command stops.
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


        //On publie les informations d'utilisateurs
        IRetourAvecErreur retourPublication = await Helper.PublierUtilisateurs(serialClient, compteSysteme);
        if (retourPublication.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(retourPublication);
            return 500;
        }


        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);

        return 0;
    }

    #endregion
}
