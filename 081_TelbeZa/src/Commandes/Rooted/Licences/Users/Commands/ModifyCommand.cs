/*
 * Changes one existing user of the signed-in account, found by exact login, updating only the
 * fields given on the command line. Every optional option defaults to null, and a null value means
 * the user's current value is kept. The handler rejects an empty login before contacting the
 * server. It then authenticates, initialises the serialisation client and loads the account. A
 * full UserDTO is built from the supplied options merged over the current user, and
 * ModifierUtilisateurAsync sends it. Failures print the error and return Operation, or
 * ConnexionSerialisation for authentication.
 */
using System;
using System.CommandLine;
using System.CommandLine.Invocation;
using System.Threading.Tasks;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Classe;
using GalroVik.FW.Cryptage;
using MyIdentity.BI.DTO;
using TelbeZa.Commandes.Rooted.Licences.Users;
using TelbeZa.Helpers;
using MyTranslation.FW;

namespace TelbeZa.Commandes.Rooted.Licences.Users.Commands
{
    internal static class ModifyCommand
    {
        private readonly static Option<string> _OptLogin = new Option<string>("--login", Traduction.rs_Login)
        {
            IsRequired = true
        };

        /// <summary>
        /// A null default means "not supplied". Appliquer then keeps the user's stored encrypted
        /// password instead of encrypting a new one.
        /// </summary>
        private readonly static Option<string> _OptPassword = new Option<string>("--password", () => null!, Traduction.rs_MotdePasse)
        {
            IsRequired = false
        };

        private readonly static Option<string> _OptLastName = new Option<string>("--lastName", () => null!, Traduction.rs_Nom)
        {
            IsRequired = false
        };

        private readonly static Option<string> _OptFirstName = new Option<string>("--firstName", () => null!, Traduction.rs_Prenom)
        {
            IsRequired = false
        };

        private readonly static Option<string> _OptEmail = new Option<string>("--email", () => null!, Traduction.rs_Email)
        {
            IsRequired = false
        };

        /// <summary>
        /// A nullable bool lets a missing option stay null, as distinct from an explicit false. The
        /// ?? in Appliquer can then fall back to the current IsActif or IsCreationProjet.
        /// </summary>
        private readonly static Option<bool?> _OptIsActive = new Option<bool?>("--isActive", () => null!, Traduction.rs_Actif)
        {
            IsRequired = false
        };

        private readonly static Option<bool?> _OptIsProjectCreator = new Option<bool?>("--isProjectCreator", () => null!, Traduction.rs_CreateurDeProjet)
        {
            IsRequired = false
        };

        public static void Generer(Command parent)
        {
            var cmd = new Command("modify", Traduction.rs_ModificationUtilisateurs);
            cmd.AddOption(_OptLogin);
            cmd.AddOption(_OptPassword);
            cmd.AddOption(_OptLastName);
            cmd.AddOption(_OptFirstName);
            cmd.AddOption(_OptEmail);
            cmd.AddOption(_OptIsActive);
            cmd.AddOption(_OptIsProjectCreator);

            cmd.SetHandler(Appliquer);

            parent.AddCommand(cmd);
        }

        private static async Task<int> Appliquer(InvocationContext context)
        {
            var login = context.ParseResult.GetValueForOption(_OptLogin);

            // This is checked before authentication, so an empty login exits with Operation
            // without any server call.
            if (string.IsNullOrEmpty(login))
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_LeLoginNePeutPasEtreVide));
                return (int)EExitCode.Operation;
            }

            var retourVerif = Helper.VerifierAuthentificationServerCompte();
            if (!retourVerif.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourVerif);
                return (int)EExitCode.ConnexionSerialisation;
            }

            var (authentification, compte) = retourVerif.Retour;
            var configuration = Helper.CreerConfigurationServeur(authentification);

            using var serialClient = new MyAdministrator.BI.Classe.ServiceSerialisationClient(configuration, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
            var retourInit = serialClient.Initialiser(MyIdentity.BI.MyEditeur.MyEnum.EnumProduit.TelbeZa);
            if (!retourInit.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourInit);
                return (int)EExitCode.Operation;
            }

            var retourGet = serialClient.GetCompteSysteme(compte.Id);
            if (!retourGet.TryGetRetour(out CompteSysteme compteSysteme))
            {
                Prompt.ShowRetourAvecErreur(retourGet);
                return (int)EExitCode.Operation;
            }

            // Matching uses exact string equality on Login, so the lookup is case-sensitive, and
            // the first user that matches is chosen.
            var userModif = compteSysteme.Utilisateurs.FirstOrDefault(u => u.Login == login);
            if (userModif is null)
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(false, Traduction.rs_UtilisateurInexistant));
                return (int)EExitCode.Operation;
            }

            // When --password is given, the plain text is passed to MyDES.Crypter together with
            // the user's login. Otherwise the stored MotDePasseCrypted is reused unchanged.
            var password = context.ParseResult.GetValueForOption(_OptPassword) is null ? userModif.MotDePasseCrypted : MyDES.Crypter(context.ParseResult.GetValueForOption(_OptPassword)!, userModif.Login);

            // Login and IsAD always come from the existing user, so this command cannot change
            // them. Each other field takes the option value when one was given, or the current
            // value when not; for example, passing only --email changes just Email.
            var user = new UserDTO
            {
                IdCompte = compte.Id,
                Login = userModif.Login,
                MotDePasseCrypted = password,
                Nom = context.ParseResult.GetValueForOption(_OptLastName) ?? userModif.Nom,
                Prenom = context.ParseResult.GetValueForOption(_OptFirstName) ?? userModif.Prenom,
                Email = context.ParseResult.GetValueForOption(_OptEmail) ?? userModif.Email,
                IsProjectCreator = context.ParseResult.GetValueForOption(_OptIsProjectCreator) ?? userModif.IsCreationProjet,
                IsActif = context.ParseResult.GetValueForOption(_OptIsActive) ?? userModif.IsActif,
                IsAD = userModif.IsAD
            };

            // The change targets the stored user's Id, and the DTO carries the merged values.
            var retour = await serialClient.ModifierUtilisateurAsync(userModif.Id, user);
            if (!retour.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retour);
                return (int)EExitCode.Operation;
            }

            Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
            return (int)EExitCode.Succes;
        }
    }
}
