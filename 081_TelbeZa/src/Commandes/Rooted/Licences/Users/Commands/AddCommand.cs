/*
 * Adds one user with licence categories to the authenticated account on the server, exposed as the
 * "add" subcommand. Generer attaches the static options to a new command and binds Appliquer as
 * its handler, and the handler then reads option values through those same Option instances.
 * Appliquer authenticates, opens and initialises a ServiceSerialisationClient, and asks
 * VerifierEtCreerUser for a validated UserDTO. It sends that user with AjouterUtilisateursAsync
 * and, when --publish is set, publishes the account's users. The handler returns 301 when
 * authentication fails, 500 for any later failure and 0 on success.
 */
using System.CommandLine;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using MyIdentity.BI.DTO;
using MyIdentity.Service.Classe;
using MyIdentity.Service.Interface;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Users.Commands;

/// <summary>
/// Holds no instance state; Generer is the only public entry point, and the handler and helpers are
/// private.
/// </summary>
static class AddCommand
{
    /// <summary>
    /// Login, password, last name and first name are marked required, so System.CommandLine reports
    /// a parse error when any of them is absent.
    /// </summary>
    static readonly Option<string> _OptLogin = new(name: "--login", description: Traduction.rs_Login) { IsRequired = true };
    static readonly Option<string> _OptPassword = new(name: "--password", description: Traduction.rs_MotdePasse) { IsRequired = true };
    static readonly Option<string> _OptLastName = new(name: "--lastName", description: Traduction.rs_Nom) { IsRequired = true };
    static readonly Option<string> _OptFirstName = new(name: "--firstName", description: Traduction.rs_Prenom) { IsRequired = true };
    /// <summary>
    /// Email falls back to an empty string when omitted; nothing later checks it.
    /// </summary>
    static readonly Option<string> _OptEmail = new(name: "--email", () => "", description: Traduction.rs_Email) { IsRequired = false };
    /// <summary>
    /// --isActive is the only boolean option that defaults to true, so a new user is active unless
    /// the flag is set to false.
    /// </summary>
    static readonly Option<bool> _OptIsActive = new(name: "--isActive", () => true, description: Traduction.rs_Actif) { IsRequired = false };
    static readonly Option<bool> _OptIsProjectCreator = new(name: "--isProjectCreator", () => false, description: Traduction.rs_CreateurDeProjet) { IsRequired = false };
    static readonly Option<bool> _OptIsManager = new(name: "--isManager", () => false, description: Traduction.rs_LicenceManager) { IsRequired = false };
    static readonly Option<bool> _OptIsViewer = new(name: "--isViewer", () => false, description: Traduction.rs_LicenceViewer) { IsRequired = false };
    static readonly Option<bool> _OptIsCenter = new(name: "--isCenter", () => false, description: Traduction.rs_LicenceCenter) { IsRequired = false };
    /// <summary>
    /// Each rent option reuses the matching licence description with rs_Locatif appended after a
    /// space.
    /// </summary>
    static readonly Option<bool> _OptIsManagerRent = new(name: "--isManagerRent", () => false, description: Traduction.rs_LicenceManager + " " + Traduction.rs_Locatif) { IsRequired = false };
    static readonly Option<bool> _OptIsViewerRent = new(name: "--isViewerRent", () => false, description: Traduction.rs_LicenceViewer + " " + Traduction.rs_Locatif) { IsRequired = false };
    static readonly Option<bool> _OptIsCenterRent = new(name: "--isCenterRent", () => false, description: Traduction.rs_LicenceCenter + " " + Traduction.rs_Locatif) { IsRequired = false };
    /// <summary>
    /// Only decides whether Appliquer publishes after the add; it never changes the UserDTO.
    /// </summary>
    static readonly Option<bool> _OptIsPublish = new(name: "--publish", () => false, description: Traduction.rs_Publier) { IsRequired = false };

    /// <summary>
    /// Génère la commande est la rajoute au parent.
    /// </summary>
    /// <param name="parent">Commande parent</param>
    public static void Generer(Command parent)
    {
        var Command = new Command("add", Traduction.rs_AjoutDUnUtilisateur);
        Command.AddOption(_OptLogin);
        Command.AddOption(_OptPassword);
        Command.AddOption(_OptLastName);
        Command.AddOption(_OptFirstName);
        Command.AddOption(_OptEmail);
        Command.AddOption(_OptIsActive);
        Command.AddOption(_OptIsProjectCreator);
        Command.AddOption(_OptIsManager);
        Command.AddOption(_OptIsViewer);
        Command.AddOption(_OptIsCenter);
        Command.AddOption(_OptIsManagerRent);
        Command.AddOption(_OptIsViewerRent);
        Command.AddOption(_OptIsCenterRent);
        Command.AddOption(_OptIsPublish);
        // The handler takes the InvocationContext and returns Task<int>, and System.CommandLine
        // uses that int as the command's exit code.
        Command.SetHandler(Appliquer);
        parent.AddCommand(Command);
    }

    /// <summary>
    /// Applique la commande après vérification des paramètres.
    /// </summary>
    /// <param name="context"></param>
    private static async Task<int> Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        // Authentication is checked before any server client exists, and its failure gets the
        // separate exit code 301.
        var RetourAuthent = Helper.VerifierAuthentificationServerCompte();
        if (!RetourAuthent.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(RetourAuthent);
            return 301;
        }

        // Retour is a tuple, and compte.Id scopes both the new user and the account lookups.
        var (authentification, compte) = RetourAuthent.Retour;
        var configurationServeur = Helper.CreerConfigurationServeur(authentification);
        // The using declaration keeps the client alive until the method returns, so it covers both
        // the add and the optional publication.
        using var serialClient = new ServiceSerialisationClient(configurationServeur, new ServiceSerialisationCallBackBouchon());
        var retourInit = serialClient.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa, true);
        if (!retourInit.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourInit);
            return 500;
        }

        // TryGetRetour gives back the UserDTO only when validation succeeded; otherwise the
        // wrapped error is shown.
        var RetourUser = VerifierEtCreerUser(context, compte, serialClient);
        if (!RetourUser.TryGetRetour(out UserDTO licence))
        {
            Prompt.ShowRetourAvecErreur(RetourUser);
            return 500;
        }

        // The single user is sent as a one-element collection, and one result comes back per
        // entry.
        var retour = await serialClient.AjouterUtilisateursAsync([licence]);
        var ret = retour.Where(r => !r.IsOperationReussie).ToList();
        if (ret.Count > 0)
        {
            // Every failed result's message is joined with newlines into a single error under
            // rs_AjoutUtilisateursFailed.
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_AjoutUtilisateursFailed, string.Join(Environment.NewLine, ret.Select(r => r.MessageErreur))));
            return 500;
        }

        if (context.ParseResult.GetValueForOption(_OptIsPublish))
        {
            // The account is fetched again here, after the add has completed, and that copy is
            // handed to PublierUtilisateurs.
            var retourCompte = serialClient.GetCompteSysteme(compte.Id);
            if (!retourCompte.TryGetRetour(out CompteSysteme compteSys))
            {
                Prompt.ShowRetourAvecErreur(retourCompte);
                return 500;
            }

            var retourPublication = await Helper.PublierUtilisateurs(serialClient, compteSys);
            if (!retourPublication.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourPublication);
                return 500;
            }
        }

        Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
        return 0;
    }

    /// <summary>
    /// Vérifie les paramètres est crée la licence si ok.
    /// </summary>
    /// <param name="context">context</param>
    /// <param name="compte">compte</param>
    /// <param name="serialClient">serialClient</param>
    private static RetourAvecErreur<UserDTO> VerifierEtCreerUser(System.CommandLine.Invocation.InvocationContext context, ComptePresentation compte, ServiceSerialisationClient serialClient)
    {
        var login = context.ParseResult.GetValueForOption(_OptLogin);
        // MyDES.Crypter receives the raw password together with the login as its second argument,
        // so the login is read first.
        var password = MyDES.Crypter(context.ParseResult.GetValueForOption(_OptPassword), login);

        // The DTO is built before any check runs; IsAD is always false for users created by this
        // command.
        UserDTO licence = new()
        {
            IdCompte = compte.Id,
            Login = login,
            MotDePasseCrypted = password,
            IsAD = false,
            Nom = context.ParseResult.GetValueForOption(_OptLastName),
            Prenom = context.ParseResult.GetValueForOption(_OptFirstName),
            Email = context.ParseResult.GetValueForOption(_OptEmail),
            IsProjectCreator = context.ParseResult.GetValueForOption(_OptIsProjectCreator),
            IsActif = context.ParseResult.GetValueForOption(_OptIsActive),
        };
        // Licence categories are appended after the base fields, straight from the boolean
        // options.
        SetLicences(context, licence);

        // The account is loaded to check for login clashes; if the lookup fails, ToRetour turns
        // its error into a typed result for UserDTO.
        var retourComptesys = serialClient.GetCompteSysteme(compte.Id);
        if (!retourComptesys.TryGetRetour(out CompteSysteme compteSys))
            return retourComptesys.ToRetour<UserDTO>();

        // Checks run in order and the first failure is returned: login, then last name, then first
        // name, then duplicates.
        if (string.IsNullOrEmpty(licence.Login))
            return new RetourAvecErreur(false, Traduction.rs_LeLoginNePeutPasEtreVide).ToRetour<UserDTO>();

        if (string.IsNullOrEmpty(licence.Nom))
            return new RetourAvecErreur(false, Traduction.rs_LeNomNePeutPasEtreVide).ToRetour<UserDTO>();

        if (string.IsNullOrEmpty(licence.Prenom))
            return new RetourAvecErreur(false, Traduction.rs_LePrenomNePeutPasEtreVide).ToRetour<UserDTO>();

        // Logins are compared case-insensitively, so "Alice" is rejected when "alice" already
        // exists.
        if (compteSys.Utilisateurs.Any(u => string.Equals(u.Login, licence.Login, StringComparison.OrdinalIgnoreCase)))
            return new RetourAvecErreur(false, Traduction.rs_UneLicenceEstAssocieLogin).ToRetour<UserDTO>();

        // A successful return relies on the implicit conversion from UserDTO to
        // RetourAvecErreur<UserDTO>.
        return licence;
    }

    /// <summary>
    /// Crée une catégorie de licence.
    /// </summary>
    static MyIdentity.BI.DTO.CategorieUserDTO CreerCategorie(MyIdentity.BI.MyEnum.EnumLicence lic, bool isLocatif) => new()
    {
        Type = lic,
        IsRent = isLocatif,
        Inside = MyIdentity.BI.MyEnum.EnumInside.Non,
        IsEnabled = true
    };

    /// <summary>
    /// Assigne les licences en fonction des options spécifiées dans le contexte de l'invocation.
    /// </summary>
    /// <param name="context">Context de la ligne de commande.</param>
    /// <param name="licence">Licence à qui assigner les valeurs.</param>
    private static void SetLicences(System.CommandLine.Invocation.InvocationContext context, UserDTO licence)
    {
        // Each flag adds its own category through CreerCategorie, so --isManager --isManagerRent
        // gives two Manager entries, one with IsRent false and one with IsRent true. All of them
        // have Inside set to Non and are enabled.
        if (context.ParseResult.GetValueForOption(_OptIsManager))
            licence.Categories.Add(CreerCategorie(MyIdentity.BI.MyEnum.EnumLicence.Manager, false));

        if (context.ParseResult.GetValueForOption(_OptIsManagerRent))
            licence.Categories.Add(CreerCategorie(MyIdentity.BI.MyEnum.EnumLicence.Manager, true));

        if (context.ParseResult.GetValueForOption(_OptIsViewer))
            licence.Categories.Add(CreerCategorie(MyIdentity.BI.MyEnum.EnumLicence.Viewer, false));

        if (context.ParseResult.GetValueForOption(_OptIsViewerRent))
            licence.Categories.Add(CreerCategorie(MyIdentity.BI.MyEnum.EnumLicence.Viewer, true));

        if (context.ParseResult.GetValueForOption(_OptIsCenter))
            licence.Categories.Add(CreerCategorie(MyIdentity.BI.MyEnum.EnumLicence.Center, false));

        // With every flag set, six categories are added in this order: Manager, Manager rent,
        // Viewer, Viewer rent, Center, Center rent.
        if (context.ParseResult.GetValueForOption(_OptIsCenterRent))
            licence.Categories.Add(CreerCategorie(MyIdentity.BI.MyEnum.EnumLicence.Center, true));
    }
}
