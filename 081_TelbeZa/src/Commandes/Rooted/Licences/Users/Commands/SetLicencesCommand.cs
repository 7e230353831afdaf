/*
 * Adds a "set-license" subcommand that applies a licence group change to one user and can publish
 * the result. The handler checks the login value and the stored server login, initialises a
 * serialization client, loads the account and finds the user. It maps --type to a licence kind,
 * builds an outside category from it and --isRent, picks the matching group and sends the change
 * with --isActive. With --publish it reloads the account and publishes users. Exit codes are 301
 * for a failed login check, 500 for other failures and 0 for success.
 */
using System.CommandLine;
using System.CommandLine.Invocation;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Classe;
using MyKernel.BI.BI.Classe;
using TelbeZa.BI.MyEnum;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Users.Commands;

internal static class SetLicencesCommand
{
    #region constructor

    /// <summary>
    /// --isRent defaults to false, --isActive to true and --publish to false. So a call with only
    /// --login and --type sends the change with isActive true, for a non-rental category, without
    /// publishing.
    /// </summary>
    static SetLicencesCommand()
    {
        _OptLogin = new Option<string>("--login", Traduction.rs_Login);
        _OptLogin.IsRequired = true;

        _OptType = new Option<EnumTypeLicence>("--type", Traduction.rs_ChoixDeLaLicence);
        _OptType.IsRequired = true;

        _OptIsRent = new Option<bool>("--isRent",() => false, Traduction.rs_Locatif);
        _OptIsRent.IsRequired = false;

        _OptIsActive = new Option<bool>("--isActive", () => true,Traduction.rs_Actif);
        _OptIsActive.IsRequired = false;

        _OptIsPublish = new Option<bool>("--publish",() => false, Traduction.rs_Publier);
        _OptIsPublish.IsRequired = false;
    }

    #endregion

    #region Property

    private static readonly Option<string> _OptLogin;
    private static readonly Option<EnumTypeLicence> _OptType;
    private static readonly Option<bool> _OptIsRent;
    private static readonly Option<bool> _OptIsActive;
    private static readonly Option<bool> _OptIsPublish;

    #endregion

    #region methods

    public static void Generer(Command parent)
    {
        Command cmd = new Command("set-license", Traduction.rs_ActivationLicences);

        cmd.AddOption(_OptLogin);
        cmd.AddOption(_OptType);
        cmd.AddOption(_OptIsRent);
        cmd.AddOption(_OptIsActive);
        cmd.AddOption(_OptIsPublish);

        cmd.SetHandler(Appliquer);
        parent.AddCommand(cmd);
    }

    #endregion

    #region Functions private

    private static async Task<int> Appliquer(InvocationContext context)
    {
        var login = context.ParseResult.GetValueForOption(_OptLogin);

        // IsRequired does not stop an empty --login value, so it is rejected here before any
        // server work.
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
        // The login match is exact and case-sensitive, and the first user found is the one
        // changed.
        if (utilisateur == null)
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false,message:Traduction.rs_UtilisateurInexistant));
            return 500;
        }

        var typeLicence = context.ParseResult.GetValueForOption(_OptType);

        // Each of the three command-line licence types maps to the EnumLicence value of the same
        // name. Any other value, such as an undefined number cast to the enum, throws
        // ArgumentOutOfRangeException out of the handler, since no catch surrounds it.
        EnumLicence typeEnumLicence = typeLicence switch
        {
            EnumTypeLicence.Manager => EnumLicence.Manager,
            EnumTypeLicence.Viewer => EnumLicence.Viewer,
            EnumTypeLicence.Center => EnumLicence.Center,
            _ => throw new ArgumentOutOfRangeException()
        };

        var isRent = context.ParseResult.GetValueForOption(_OptIsRent);
        var isActive = context.ParseResult.GetValueForOption(_OptIsActive);

        // Example: --type Viewer --isRent true gives a category with isRent true, type Viewer and
        // Inside Non. The group helper then picks the group from the account that matches this
        // category.
        var categorie= new CategorieSysteme(isRent, typeEnumLicence, EnumInside.Non);

        var groupe = GroupeSystemeHelper.GetGroupeSysteme(compteSysteme.Groupes, categorie);

        // The change is applied on the server at this point. A later reload or publication failure
        // returns 500 but does not undo it.
        var retourActivation = serialClient.AjouterRetirerGroupeUtilisateur(utilisateur,groupe, isActive);

        if (retourActivation.IsOperationReussie == false)
        {
            Prompt.ShowRetourAvecErreur(retourActivation);
            return 500;
        }
        
        if (context.ParseResult.GetValueForOption(_OptIsPublish))
        {
            // The account is read again after the change, so publication works from the updated
            // data rather than from the snapshot loaded before the change.
            var retourGetCompte2 = serialClient.GetCompteSysteme(compteLogin.Id);
                
            if (retourGetCompte2.TryGetRetour(out var compteSysteme2) == false)
            {
                Prompt.ShowRetourAvecErreur(retourGetCompte2);
                return 500;
            }
                
            IRetourAvecErreur retourPublication = await Helper.PublierUtilisateurs(serialClient, compteSysteme2);
            if (retourPublication.IsOperationReussie == false)
            {
                Prompt.ShowRetourAvecErreur(retourPublication);
                return 500;
            }
        }
        
        
        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);

        return 0;
    }

    #endregion
}
