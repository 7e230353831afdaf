/*
 * Adds a "licenses" subcommand that merges the users attached to the authenticated account's
 * licence into the project's user management and then saves them. Generer registers the command
 * and its optional --logins filter. Appliquer checks project authentication, opens project
 * persistence, loads the users and fetches the licence users from the serialisation client. It
 * narrows them by login when asked, then hands directory (IsAD) and non-directory users to their
 * import methods before saving. The exit code is 301 for an authentication failure, 500 for any
 * other failed step and 0 on success.
 */
using MyAdministrator.BI.Classe;
using MyCore.FW.Classe;
using MyData.BI.Persistance.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.BI;
using MyIdentityProvider.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using TelbeZa.BI.Classe;
using TelbeZa.Helpers;
using System.CommandLine.Invocation;
using System.CommandLine;
using MyTranslation.FW;
using MyIdentityProvider.Abstraction.Classe;

namespace TelbeZa.Commandes.Rooted.Project.Users.Import.Commands
{
    internal static class LicensesCommand
    {
        /// <summary>
        /// The default factory gives an empty array when the option is absent, so the handler never
        /// receives null. AllowMultipleArgumentsPerToken lets "--logins a b c" supply three logins
        /// after a single token.
        /// </summary>
        private static readonly Option<string[]> _OptLogins = new("--logins", () => [], Traduction.rs_UtilisateursAImporter)
        {
            IsRequired = false,
            AllowMultipleArgumentsPerToken = true,
        };

        /// <summary>
        /// The handler is attached here, so the command only runs if this has been called on the
        /// parent before the command line is parsed and invoked.
        /// </summary>
        public static void Generer(Command parent)
        {
            Command command = new("licenses", Traduction.rs_AjoutUtilisateurLicenceDansProjet);

            command.AddOption(_OptLogins);

            command.SetHandler(Appliquer);

            parent.AddCommand(command);
        }

        #region Méthodes Private

        /// <summary>
        /// All the work is synchronous; the exit code is only wrapped with Task.FromResult to fit
        /// the handler signature.
        /// </summary>
        private static Task<int> Appliquer(InvocationContext context)
        {
            string[] logins = context.ParseResult.GetValueForOption(_OptLogins)!;

            RetourAvecErreur<(Authentification Authentification, InfoCompte InfoCompte)> retourAuthentification = Helper.VerifierAuthentificationProjet();
            if (!retourAuthentification.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retourAuthentification);
                // 301 is kept apart from the 500 used for every later failure, so callers can tell
                // an authentication problem from a server or persistence problem.
                return Task.FromResult(301);
            }

            (Authentification projetAuthentification, InfoCompte infoCompte) = retourAuthentification.Retour;
            ConfigurationServeur configServeur = Helper.CreerConfigurationServeur(projetAuthentification);

            // Créé le persistance projet
            PersistanceProjetClient persistanceProjet = FabriquePersistanceProjet.Creer(EnumProduit.TelbeZa, configServeur, projetAuthentification.Projet, infoCompte);
            // A failure here returns before the try block, so Deconnecter only runs once
            // initialisation has succeeded.
            RetourAvecErreur retTmp = persistanceProjet.InitialiserPersistance(new ServicePersistanceCallBackBouchon(false), projetAuthentification.LoginProjet);
            if (!retTmp.IsOperationReussie)
            {
                Prompt.ShowRetourAvecErreur(retTmp);
                return Task.FromResult(500);
            }
            try
            {
                // A fresh project from the factory replaces the persistence's project, and the
                // following load fills its GestionUtilisateurs, which both import methods then
                // edit in place.
                persistanceProjet.Projet = Fabrique<EnumProduit, Projet>.Fabriquer(EnumProduit.TelbeZa);

                // Charge la gestion des users
                IRetourAvecErreur retour = persistanceProjet.ChargerGestionUtilisateursComplete(persistanceProjet.Projet.GestionUtilisateurs, isEtablirLiensUsersGroups: true);
                if (!retour.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(retour);
                    return Task.FromResult(500);
                }

                using ServiceSerialisationClient serviceLicence = new(configServeur, new MyIdentity.Service.Classe.ServiceSerialisationCallBackBouchon());
                // The using declaration disposes the licence client when the try block exits,
                // including on the early 500 returns.
                RetourAvecErreur init = serviceLicence.Initialiser(EnumProduit.TelbeZa, true); // Initialisation du service client
                if (!init.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(init);
                    return Task.FromResult(500);
                }


                // Récupère les utilisateurs associés à la licence
                RetourAvecErreur<List<MyIdentity.BI.DTO.UserLicenceDTO>> retourListeLicencesUtilisateurs = serviceLicence.GetUtilisateursDuCompte(infoCompte.Id);
                // TryGetRetour both tests success and extracts the list, so usersLicence is only
                // used when the call succeeded.
                if (!retourListeLicencesUtilisateurs.TryGetRetour(out List<MyIdentity.BI.DTO.UserLicenceDTO> usersLicence))
                {
                    Prompt.ShowRetourAvecErreur(retourListeLicencesUtilisateurs);
                    return Task.FromResult(500);
                }


                // Si on utilise l'option --logins, on fait le filtre avec les logins
                if (logins is not null && logins.Length > 0)
                {
                    // The match ignores case: "--logins ALICE" keeps a licence user whose login is
                    // "alice". Logins that match no licence user are dropped without a message,
                    // and an empty result still leads to a save.
                    usersLicence = [.. usersLicence.Where(u => logins.Any(l => l.Equals(u.Login, StringComparison.OrdinalIgnoreCase)))];
                }

                // Import Users actif directory
                ImportUsersAD(persistanceProjet.Projet, [.. usersLicence.Where(u => u.IsAD)], persistanceProjet, infoCompte);

                // Import Users telbeZa db
                ImportUsersTelbeZa(persistanceProjet.Projet, [.. usersLicence.Where(u => !u.IsAD)]);

                // Sauvegarde des utilisateurs
                RetourAvecErreur r = ((PersistanceMySystemClientLectureEcriture)persistanceProjet.GetPersistance()).EnregistrerUtilisateurs(persistanceProjet.Projet.GestionUtilisateurs, true, false);
                // The cast throws InvalidCastException if GetPersistance returns another
                // persistence type. The success message is shown only after this save succeeds.
                if (!r.IsOperationReussie)
                {
                    Prompt.ShowRetourAvecErreur(r);
                    return Task.FromResult(500);
                }
                Prompt.ShowInformation(Traduction.rs_ligneCommandeSucces);
            }
            finally
            {
                // Runs on every exit from the try block, including the 500 returns, and its result
                // is discarded.
                _ = persistanceProjet.Deconnecter(true);
            }
            return Task.FromResult(0);
        }

        /// <summary>
        /// Users already linked to a licence (IdUtilisateurLicence other than -1) are excluded from
        /// selection by email and then by login. First, licence users with an email not held by a
        /// linked non-directory user are picked. RemoveAll then strips those same non-directory
        /// users from usersLicence, which is a copy built by Appliquer, so the caller is
        /// unaffected. What remains (empty emails, or emails already linked) is added only if its
        /// login is not held by a linked user. The exclusion query is lazy and is evaluated before
        /// the loop adds any users.
        /// </summary>
        private static void ImportUsersTelbeZa(Projet projet, List<MyIdentity.BI.DTO.UserLicenceDTO> usersLicence)
        {
            // On part de l'idée que tous les utilisateurs telbeZa doivent avoir une licence

            // Filtre pour récupérer les utilisateurs exclus de la sélection ajout/mise a jour
            IEnumerable<Utilisateur> utilisateursNonSelectionnables = projet.GestionUtilisateurs.Utilisateurs.Where(u => u.IdUtilisateurLicence != -1);

            // si plusieurs utilisateurs de la lics ont le même email, l'ajout de l'utilisateur existant est ignoré !
            List<MyIdentity.BI.DTO.UserLicenceDTO> usersTelbeZa = usersLicence.Where(u => !string.IsNullOrEmpty(u.Email) &&
                                                                                    !utilisateursNonSelectionnables.Where(uns => !uns.IsAD && !string.IsNullOrEmpty(u.Email)).Select(uns => uns.Email).Contains(u.Email)).ToList();

            // Traite les utilisateurs effacés dans la licence (donc inactif sur TelbeZa)
            usersLicence.RemoveAll(u => !u.IsAD && !string.IsNullOrEmpty(u.Email) && !utilisateursNonSelectionnables.Where(uns => !uns.IsAD && !string.IsNullOrEmpty(uns.Email)).Select(uns => uns.Email).Contains(u.Email));

            // Ajoute les utilisateurs dont l'email n'est pas renseigné dans la licence
            usersTelbeZa.AddRange(usersLicence.Where(u => !utilisateursNonSelectionnables.Where(uns => !string.IsNullOrEmpty(uns.Login)).Select(uns => uns.Login).Contains(u.Login)).ToList());


            // Met à jour les utilisateurs
            foreach (MyIdentity.BI.DTO.UserLicenceDTO userTelbeZa in usersTelbeZa)
            {
                // The matching order is exact, case-sensitive login, then email, then last name
                // plus first name, and FirstOrDefault takes the first hit. If a licence user has
                // null Nom and Prenom, the last step matches the first project user whose names
                // are also null.
                Utilisateur? utilisateurTelbeZa = null;

                // Cherche d'abord le login, qui doit etre identique
                if (!string.IsNullOrEmpty(userTelbeZa.Login))
                {
                    utilisateurTelbeZa = projet.GestionUtilisateurs.Utilisateurs.FirstOrDefault(u => u.Login == userTelbeZa.Login);
                }

                // si on ne le trouve pas, on cherche par l'email 
                if (utilisateurTelbeZa is null && !string.IsNullOrEmpty(userTelbeZa.Email))
                {
                    utilisateurTelbeZa = projet.GestionUtilisateurs.Utilisateurs.FirstOrDefault(u => u.Email == userTelbeZa.Email);
                }

                // ou par Nom + Prenom à défaut
                if (utilisateurTelbeZa is null)
                {
                    utilisateurTelbeZa = projet.GestionUtilisateurs.Utilisateurs.FirstOrDefault(u => u.NomUtilisateur == userTelbeZa.Nom
                                                                                                        && u.Prenom == userTelbeZa.Prenom);
                }

                // si on la trouvé alors MAJ sinon Ajout
                if (utilisateurTelbeZa is not null)
                {
                    // Updating keeps the existing Login but overwrites names, email, Sid, active
                    // flag and the licence link, even when the licence value is empty.
                    utilisateurTelbeZa.NomUtilisateur = userTelbeZa.Nom;
                    utilisateurTelbeZa.Prenom = userTelbeZa.Prenom;
                    utilisateurTelbeZa.Email = userTelbeZa.Email;
                    utilisateurTelbeZa.Sid = userTelbeZa.Sid;
                    utilisateurTelbeZa.IsActif = userTelbeZa.IsActive;
                    utilisateurTelbeZa.IdUtilisateurLicence = userTelbeZa.Id;
                }
                else
                {
                    // A created user gets no Sid; it is only linked to the licence through
                    // IdUtilisateurLicence.
                    Utilisateur nouvelUtilisateurTelbeZa = new(projet, projet.GestionUtilisateurs)
                    {
                        Login = userTelbeZa.Login,
                        NomUtilisateur = userTelbeZa.Nom,
                        Prenom = userTelbeZa.Prenom,
                        Email = userTelbeZa.Email,
                        IsActif = userTelbeZa.IsActive,
                        IdUtilisateurLicence = userTelbeZa.Id
                    };
                    // Adds the user both to user management and to the base group, in one call.
                    projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(nouvelUtilisateurTelbeZa);
                }
            }
        }

        /// <summary>
        /// Licence entries whose Sid is already held by a linked directory user are skipped. Each
        /// other entry is looked up by login through the identity provider client, which is
        /// disposed when the method returns. Entries the provider cannot resolve are skipped
        /// without a message. Group memberships are set only for users created here; existing users
        /// keep their groups.
        /// </summary>
        private static void ImportUsersAD(Projet projet, List<MyIdentity.BI.DTO.UserLicenceDTO> usersLicence, PersistanceProjetClient persistanceProjet, InfoCompte infoCompte)
        {
            // On part de l'idée que certains utilisateurs AD seront ajoutés/mis a jours volontairement apres 

            // Filtre pour récupérer les utilisateurs exclus de la sélection ajout/mise a jour
            IEnumerable<Utilisateur> utilisateursNonSelectionnables = projet.GestionUtilisateurs.Utilisateurs.Where(u => u.IdUtilisateurLicence != -1);

            using MyIdentityProvider.Service.Classe.ServiceIdentityProviderClient ipClient = new((MyIdentity.BI.Interface.IReadOnlyConfigurationServeur)persistanceProjet.Configuration!, infoCompte.GetConfigurationIdentityProvider(), new MyIdentityProvider.Service.Classe.ServiceIdentityProviderCallBackBouchon(), null);

            // ToList takes a snapshot before the loop adds users. The exclusion compares the
            // licence Sid, while the lookup below uses the Sid returned by the provider.
            foreach (MyIdentity.BI.DTO.UserLicenceDTO userAD in usersLicence.Where(u => !utilisateursNonSelectionnables.Where(uns => uns.IsAD).Select(uns => uns.Sid).Contains(u.Sid)).ToList())
            {
                // On utilise l'API pour récupérer les infos utilisateurs AD / AAD
                if (ipClient.GetInfoUtilisateurByNom(userAD.Login, true).TryGetRetour(out InfoUtilisateurIdentityProvider infoUser))
                {
                    // The match uses the provider's Sid, so an existing user whose login changed
                    // in the directory is still updated rather than duplicated.
                    Utilisateur? userTelbeza = projet.GestionUtilisateurs.GetUtilisateurByIdentifiant(infoUser.Sid);

                    if (userTelbeza is not null)
                    {
                        userTelbeza.NomUtilisateur = infoUser.Nom;
                        userTelbeza.Prenom = infoUser.Prenom;
                        userTelbeza.Email = infoUser.Email;
                        userTelbeza.Sid = infoUser.Sid;
                        userTelbeza.IsActif = infoUser.IsActif;
                        // The values come from the identity provider rather than from the licence
                        // DTO; only the licence link id comes from the licence.
                        userTelbeza.IdUtilisateurLicence = userAD.Id;
                    }
                    else
                    {
                        // Unlike non-directory users, the login here comes from the provider's
                        // answer and goes through the constructor.
                        Utilisateur nouvelUtilisateurAD = new(projet, projet.GestionUtilisateurs, infoUser.Login)
                        {
                            NomUtilisateur = infoUser.Nom,
                            Prenom = infoUser.Prenom,
                            Email = infoUser.Email,
                            Sid = infoUser.Sid,
                            IsActif = infoUser.IsActif,
                            IdUtilisateurLicence = userAD.Id
                        };
                        userTelbeza = nouvelUtilisateurAD;
                        projet.GestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeBase(userTelbeza);

                        // On ajoute les groupes de l'utilisateur
                        foreach (string sidGr in infoUser.SidGroupes)
                        {
                            // Each group SID returned by the provider is looked up in the project.
                            // When GetGroupesBySid returns null, the null-conditional call skips
                            // that SID without error.
                            projet.GestionUtilisateurs.GetGroupesBySid(sidGr, true)?.Add(userTelbeza);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
