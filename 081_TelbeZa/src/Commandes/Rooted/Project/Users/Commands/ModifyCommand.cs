/*
 * Defines the "modify" subcommand, which finds one user not flagged IsAD by login or email and
 * updates their last name, first name, email and active flag. Each optional value is null when its
 * option is omitted, and only non-null values are applied. The handler validates any email first,
 * then checks the project sign-in, opens the project persistence and loads the full user
 * management. It then requires exactly one matching user. Name and email changes are skipped with
 * a message for licence users, while the active flag is set for the matched user in every case.
 * The whole user management is then saved, and once initialisation has succeeded the finally block
 * disconnects.
 */
using MyAdministrator.BI.Classe;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using MyTranslation.FW;
using System.CommandLine;
using System.CommandLine.Invocation;

namespace TelbeZa.Commandes.Rooted.Project.Users.Commands
{
    internal static class ModifyCommand
    {
        /// <summary>
        /// The value is used as an ordinal, case-insensitive substring of login or email, so a
        /// partial value can match several users.
        /// </summary>
        private static readonly Option<string> _OptSearch = new("--search", () => "", Traduction.rs_LoginOuMailUtilisateurAModifier) { IsRequired = true };

        /// <summary>
        /// A null default lets the handler tell an omitted option apart from an explicit empty
        /// value; an empty last name is assigned as given.
        /// </summary>
        private static readonly Option<string> _OptLastName = new("--lastName", () => null, Traduction.rs_Nom) { IsRequired = false };

        private static readonly Option<string> _OptFirstName = new("--firstName", () => null, Traduction.rs_Prenom) { IsRequired = false };

        private static readonly Option<string> _OptEmail = new("--email", () => null, Traduction.rs_Email) { IsRequired = false };

        /// <summary>
        /// A nullable bool gives three states: omitted (null), true or false. Only the last two
        /// change the user.
        /// </summary>
        private static readonly Option<bool?> _OptIsActive = new("--isActive", () => null, Traduction.rs_Actif) { IsRequired = false };

        public static void Generer(Command parent)
        {
            Command commande = new("modify", Traduction.rs_ModificationDUnUtilisateur);

            commande.AddOption(_OptSearch);
            commande.AddOption(_OptLastName);
            commande.AddOption(_OptFirstName);
            commande.AddOption(_OptEmail);
            commande.AddOption(_OptIsActive);

            commande.SetHandler(Appliquer);

            parent.AddCommand(commande);
        }

        /// <summary>
        /// The work is synchronous, so each exit code is wrapped in a completed task to fit the
        /// async handler signature.
        /// </summary>
        private static Task<int> Appliquer(InvocationContext context)
        {
            string login = context.ParseResult.GetValueForOption(_OptSearch) ?? "";
            string lastName = context.ParseResult.GetValueForOption(_OptLastName);
            string firstName = context.ParseResult.GetValueForOption(_OptFirstName);
            string email = context.ParseResult.GetValueForOption(_OptEmail);
            bool? isActive = context.ParseResult.GetValueForOption(_OptIsActive);

            // This early check rejects a malformed address before any sign-in or connection; an
            // empty value skips it.
            if(!string.IsNullOrEmpty(email) && !RegexHelper.IsEmailValide(email))
            {
                Prompt.ShowRetourAvecErreur(new RetourAvecErreur(message: Traduction.rs_LAdresseEmailPasValide));
                return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
            }

            // The sign-in provides the credentials and account used to build the server
            // configuration and the persistence below.
            RetourAvecErreur<(Authentification auth, InfoCompte infoCompte)> retourAvecErreurAuth = Helper.VerifierAuthentificationProjet();
            if (!retourAvecErreurAuth.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur((IRetourAvecErreur)retourAvecErreurAuth);
                return Task.FromResult(Constantes.CODE_RETOUR_REQUERT_AUTH);
            }
            (Authentification auth, InfoCompte infoCompte) = retourAvecErreurAuth.Retour;


            ConfigurationServeur configurationServeur = Helper.CreerConfigurationServeur(auth);

            PersistanceProjetClient persistanceProjet = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, configurationServeur, auth.Projet, infoCompte);
            // If initialisation fails, the method returns before the try block, so Deconnecter
            // runs only after a successful initialisation.
            RetourAvecErreur retourAvecErreurInit = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), auth.LoginProjet);
            if (!retourAvecErreurInit.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourAvecErreurInit);
                return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
            }

            try
            {
                persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);

                // Only user management is loaded; the search, the licence checks and the final
                // save all work on this loaded set.
                IRetourAvecErreur retourAvecErreurCharge = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs, null, true);
                if (!retourAvecErreurCharge.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourAvecErreurCharge);
                    return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
                }

                // The final save needs the read-write persistence type, so the persistence is cast
                // to it here.
                PersistanceMySystemClientLectureEcriture persistance = (PersistanceMySystemClientLectureEcriture)persistanceProjet.GetPersistance();

                List<Utilisateur> utilisateurs = [.. persistanceProjet.Projet.GestionUtilisateurs.Utilisateurs.Where(u => !u.IsAD && (u.Login.Contains(login, StringComparison.OrdinalIgnoreCase) || u.Email.Contains(login, StringComparison.OrdinalIgnoreCase)))];

                // Several matches are refused, and each candidate is listed so that the search can
                // be narrowed.
                if (utilisateurs.Count > 1)
                {
                    string detailMessagePlusieursUser = "";

                    foreach (Utilisateur u in utilisateurs)
                    {
                        string detailLogin = "";
                        string detailEmail = "";

                        // The login is shown when present and the email only when the login is
                        // empty, so each line has at most one value in parentheses, e.g. "Doe Jane
                        // (jdoe)".
                        if(!string.IsNullOrEmpty(u.Login))
                        {
                            detailLogin = " (" + u.Login + ")";
                        }
                        else if (!string.IsNullOrEmpty(u.Email))
                        {
                            detailEmail = " (" + u.Email + ")";
                        }

                        detailMessagePlusieursUser += u.NomUtilisateur + " " + u.Prenom + detailLogin + detailEmail;
                        detailMessagePlusieursUser += Environment.NewLine;
                    }

                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(message: Traduction.rs_PlusieursUtilisateursRetrouved, detailErreur: detailMessagePlusieursUser));
                    return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
                }
                else if (utilisateurs.Count == 0)
                {
                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(message: Traduction.rs_UtilisateurInexistant));
                    return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
                }
                // At this point the list holds exactly one user.
                Utilisateur utilisateur = utilisateurs.First();

                // Users without a licence flag; this list is used only by the email uniqueness
                // check below.
                List<Utilisateur> utilisateursSansLicence = [.. persistanceProjet.Projet.GestionUtilisateurs.Utilisateurs.Where(u => !u.IsUserLicence)];

                //SI UTILISATEUR LICENCE
                if(lastName != null)
                {
                    // A licence user keeps their name: the change is skipped with an information
                    // message, and the command still goes on to save its other changes.
                    if (!utilisateur.IsUserLicence)
                    {
                        utilisateur.NomUtilisateur = lastName;
                    }
                    else
                    {
                        Prompt.ShowInformation(string.Format(Traduction.rs_UtilisateurLicence0NomNonModified, utilisateur.Login));
                    }
                }
                // Follows the same licence rule as the last name.
                if (firstName != null)
                {
                    if (!utilisateur.IsUserLicence)
                    {
                        utilisateur.Prenom = firstName;
                    }
                    else
                    {
                        Prompt.ShowInformation(string.Format(Traduction.rs_UtilisateurLicence0PrenonNonModified, utilisateur.Login));
                    }
                }
                if (email != null)
                {
                    if (!utilisateur.IsUserLicence)
                    {
                        // This also checks an empty --email, which the first check let through
                        // because it skipped empty values.
                        if (!RegexHelper.IsEmailValide(email))
                        {
                            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(message: Traduction.rs_LAdresseEmailPasValide));
                            // Returning here skips the save, so a name change already made in
                            // memory is not stored.
                            return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
                        }
                        else if (utilisateursSansLicence.Sauf(utilisateur).Any(u => u.Email.Equals(email, StringComparison.OrdinalIgnoreCase)))
                        {
                            Prompt.ShowRetourAvecErreur(new RetourAvecErreur(message: Traduction.rs_AdresseEmailDejaUtiliseeAutreUtilisateurSansLicence));
                            return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
                        }
                        else
                        {
                            utilisateur.Email = email;
                        }
                    }
                    else
                    {
                        // Licence users keep their email; only an information message is shown.
                        Prompt.ShowInformation(string.Format(Traduction.rs_UtilisateurLicence0MailNonModified, utilisateur.Login));
                    }
                }
                if (isActive != null)
                {
                    // The active flag is applied whether or not the user has a licence.
                    utilisateur.IsActif = isActive.Value;
                }
                // The whole loaded user management is saved, not only the edited user.
                RetourAvecErreur retourAvecErreurSql = persistance.EnregistrerUtilisateurs(persistanceProjet.Projet.GestionUtilisateurs, true, false);
                if (!retourAvecErreurSql.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourAvecErreurSql);
                    return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
                }

                Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
                return Task.FromResult(0);
            }
            finally
            {
                // Runs on every return inside the try, including the ambiguity and validation
                // exits, so the connection is released.
                persistanceProjet.Deconnecter(true);
            }
        }
    }
}
