/*
 * Defines the "remove" subcommand, which deletes one user found by login or email from the
 * project's user management. The handler checks the project sign-in, opens the project
 * persistence, loads the full user management and requires exactly one match, listing the
 * candidates when several match. An admin user is refused. Otherwise the user is removed from each
 * group that is not a base group, then from the management and base group, and the whole user
 * management is saved. Once initialisation has succeeded, the finally block disconnects.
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
    internal static class RemoveCommand
    {
        /// <summary>
        /// The value is an ordinal, case-insensitive substring of login or email, so a short value
        /// can hit several users and stop the command.
        /// </summary>
        private static readonly Option<string> _OptSearch = new("--search", () => "", Traduction.rs_LoginOuMailUtilisateurAModifier) { IsRequired = true };

        public static void Generer(Command parent)
        {
            Command commande = new("remove", Traduction.rs_SupprimerUnUtilisateur);

            commande.AddOption(_OptSearch);

            commande.SetHandler(Appliquer);

            parent.AddCommand(commande);
        }

        /// <summary>
        /// The work is synchronous, so each exit code is wrapped in a completed task.
        /// </summary>
        private static Task<int> Appliquer(InvocationContext context)
        {
            string login = context.ParseResult.GetValueForOption(_OptSearch) ?? "";

            // The sign-in supplies the credentials and account needed to build the persistence;
            // the auth-required code is returned without it.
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
                // A fresh project object is assigned before loading so that the user load fills
                // this instance.
                persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);

                IRetourAvecErreur retourAvecErreurCharge = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs, null, true);
                if (!retourAvecErreurCharge.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retourAvecErreurCharge);
                    return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
                }


                // The final save needs the read-write persistence type, so the persistence is cast
                // to it here.
                PersistanceMySystemClientLectureEcriture persistance = (PersistanceMySystemClientLectureEcriture)persistanceProjet.GetPersistance();

                List<Utilisateur> utilisateurs = [.. persistanceProjet.Projet.GestionUtilisateurs.Utilisateurs.Where(u => u.Login.Contains(login, StringComparison.OrdinalIgnoreCase) || u.Email.Contains(login, StringComparison.OrdinalIgnoreCase))];

                // Several matches are refused, and each candidate is listed so that the search can
                // be narrowed.
                if (utilisateurs.Count > 1)
                {
                    string detailMessagePlusieursUser = "";

                    foreach (Utilisateur u in utilisateurs)
                    {
                        string detailLogin = "";
                        string detailEmail = "";

                        // The login is preferred and the email is shown only when the login is
                        // empty.
                        if (!string.IsNullOrEmpty(u.Login))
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
                    // A search that matches nobody ends with the error code and saves nothing.
                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(message: Traduction.rs_UtilisateurInexistant));
                    return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
                }
                Utilisateur utilisateur = utilisateurs.First();

                // This check runs before any group change, so a refused admin leaves both memory
                // and storage untouched.
                if (persistanceProjet.Projet.GestionUtilisateurs.IsUtilisateurAdmin(utilisateur))
                {
                    Prompt.ShowRetourAvecErreur(new RetourAvecErreur(message: Traduction.rs_ImpossibleSupprimerUtilisateurAdmin));
                    return Task.FromResult(Constantes.CODE_RETOUR_ERREUR);
                }
                // Base groups are skipped here; the call after the loop takes the user out of the
                // management and the base group.
                foreach (UtilisateurGroupe groupe in persistanceProjet.Projet.GestionUtilisateurs.GetGroupesDeUtilisateur(utilisateur).Where(groupe => !groupe.IsGroupeBase))
                {
                    groupe.Remove(utilisateur);
                }
                persistanceProjet.Projet.GestionUtilisateurs.RetirerUtilisateurDeGestionEtGroupeBase(utilisateur);

                // The whole user management is saved, and it no longer holds the user.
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
                // Runs on every return inside the try, including the admin refusal and a failed
                // save.
                persistanceProjet.Deconnecter(true);
            }
        }
    }
}
