/*
 * Registers an "add" subcommand that creates a user in the authenticated project from email, last
 * name, first name and active-flag options. The handler validates the email first, before any
 * server work. It then checks project authentication, builds a server configuration and
 * initializes project persistence. It loads the complete user list before the duplicate-email
 * check and the save, so that check sees the existing users. Each failing step prints its error
 * and returns a nonzero exit code, and once persistence is initialized a try/finally disconnects
 * it on every path.
 */
using System.CommandLine;
using MyAdministrator.BI.Classe;
using MyCore.FW.Classe;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;
using Helper = TelbeZa.Helpers.Helper;

namespace TelbeZa.Commandes.Rooted.Project.Users.Commands;
using MyIdentity.BI.MyEditeur.MyEnum;

static class CreateCommand
{
    private static readonly Option<string> _OptEmail = new("--email", () => "", Traduction.rs_Email) { IsRequired = true };
    private static readonly Option<string> _OptLastName = new("--lastName", () => "", Traduction.rs_Nom) { IsRequired = false };
    private static readonly Option<string> _OptFirstName = new("--firstName", () => "", Traduction.rs_Prenom) { IsRequired = false };
    /// <summary>
    /// Defaults to true, so a new user is created active unless the flag is passed with false.
    /// </summary>
    private static readonly Option<bool> _OptIsActive = new("--isActive", () => true, Traduction.rs_Actif) { IsRequired = false };

    public static void Generer(Command parent)
    {
        Command command = new("add", Traduction.rs_AjoutDUnUtilisateurSansLicence);
        command.AddOption(_OptEmail);
        command.AddOption(_OptLastName);
        command.AddOption(_OptFirstName);
        command.AddOption(_OptIsActive);

        command.SetHandler(Appliquer);
        parent.AddCommand(command);
    }

    /// <summary>
    /// Exit codes: 0 on success, 301 when project authentication fails, and 500 for an invalid
    /// email or a failed initialization, load, duplicate check or save. The work is synchronous, so
    /// each result is wrapped in an already completed task.
    /// </summary>
    private static Task<int> Appliquer(System.CommandLine.Invocation.InvocationContext context)
    {
        string nomUtilisateur = context.ParseResult.GetValueForOption(_OptLastName) ?? "";
        string prenomUtilisateur = context.ParseResult.GetValueForOption(_OptFirstName) ?? "";
        string email = context.ParseResult.GetValueForOption(_OptEmail) ?? "";
        bool isActif = context.ParseResult.GetValueForOption(_OptIsActive);

        // The address is checked before authentication or any connection, so a malformed email
        // fails without touching the server.
        if (!RegexHelper.IsEmailValide(email))
        {
            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_LAdresseEmailPasValide));
            return Task.FromResult(500);
        }

        RetourAvecErreur<(Authentification? authentification, InfoCompte? infoCompte)> retour =
            Helper.VerifierAuthentificationProjet();
        if (!retour.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retour);
            return Task.FromResult(301);
        }

        (Authentification authentification, InfoCompte infoCompte) = retour.Retour;

        ConfigurationServeur config = Helper.CreerConfigurationServeur(authentification);

        PersistanceProjetClient persistanceProjet =
            FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, config, authentification.Projet, infoCompte);
        RetourAvecErreur retourInit =
            persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), authentification.LoginProjet);
        // If initialization fails, the method returns before the try block, so Deconnecter is not
        // called for a persistence that never initialized.
        if (!retourInit.IsOperationReussie)
        {
            Prompt.ShowRetourAvecErreur(retourInit);
            return Task.FromResult(500);
        }

        // From here on, the finally block disconnects on every return, including the early error
        // returns inside the block.
        try
        {
            // A fresh project object is assigned, and the complete load below fills its user
            // manager; the duplicate check, the add and the save all operate on that loaded
            // collection.
            persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);

            IRetourAvecErreur retourUsers = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs);
            if (!retourUsers.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourUsers);
                return Task.FromResult(500);
            }

            // Cast to the read-write persistence type that provides EnregistrerUtilisateurs; if
            // GetPersistance returns another type, the cast throws and the finally block still
            // disconnects.
            PersistanceMySystemClientLectureEcriture persistance = (PersistanceMySystemClientLectureEcriture)persistanceProjet.GetPersistance();

            // The user is built here but only added to the manager after the duplicate check
            // passes, so a rejected email leaves the loaded collection unchanged.
            Utilisateur utilisateur = new Utilisateur(persistanceProjet.Projet, persistanceProjet.Projet.GestionUtilisateurs)
            {
                IsActif = isActif,
                NomUtilisateur = nomUtilisateur,
                Prenom = prenomUtilisateur,
                Email = email
            };

            if (persistanceProjet.Projet.GestionUtilisateurs.Utilisateurs.Where(u => !u.IsUserLicence).Any(
                    u => u.Email.Equals(email, StringComparison.OrdinalIgnoreCase)))
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_AdresseEmailDejaUtiliseeAutreUtilisateurSansLicence));
                return Task.FromResult(500);
            }

            // The addition is in memory only; nothing reaches the server until
            // EnregistrerUtilisateurs writes the whole user manager below.
            persistanceProjet.Projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(utilisateur);

            RetourAvecErreur retourEnregistrerUsers = persistance.EnregistrerUtilisateurs(persistanceProjet.Projet.GestionUtilisateurs, true, false);

            if (!retourEnregistrerUsers.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourEnregistrerUsers);
                return Task.FromResult(500);
            }

            Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
            return Task.FromResult(0);
        }
        finally
        {
            persistanceProjet.Deconnecter(true);
        }
    }
}
