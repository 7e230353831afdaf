/*
 * Migrates a project's users onto licence-server accounts. ProcessusMigration opens the project
 * stored at a path and loads its ETL programs, diffusions and users through one persistence
 * object. It then passes the user set to Handle. Handle fetches the licence accounts for an
 * account id, backs up the user data, links each project user to a licence account and makes sure
 * an admin is in the admin group. It then saves the changed licence accounts first and the users
 * second, and the first failed result ends the run and goes back to the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MyAdministrator.BI.Classe;
using MyException.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Securite.Classe;

namespace MyKernel.Server.Migration
{
    public static class MigrationUtilisateurProjet
    {
        /// <summary>
        /// Returns the loaded project and its local configuration on success. The finally block
        /// disconnects the project persistence on every return path, early failures included, so
        /// the caller gets a project whose store is already disconnected.
        /// </summary>
        public static RetourAvecErreur<(ProjetAdministrator Projet, ConfigurationMySystemLocal ConfigurationLocal)> ProcessusMigration(string projectPath, int idAccount)
        {
            var configProject = new ConfigurationMySystemLocal(projectPath, EnumProduit.Administrator);
            var sourceProjet = new SourceProjetServeur(configProject, configProject.NomProjet);
            // The ETL, diffusion and user loads and the later backup and save calls all go through
            // this one cast instance.
            var persistanceMySystemClientProgramation = (PersistanceMySystemClientProgramation) sourceProjet.PersistanceProjet.GetPersistance();
            try
            {
                // The project returned here is the object that the next loads fill through its
                // ProgrammesETLs, ProjetMessenger and GestionUtilisateurs members.
                var projetRetour = sourceProjet.PersistanceProjet.CreerProjet(new ProjetAdministrator(EnumProduit.Administrator));
                if (!projetRetour.IsOperationReussie)
                {
                    return projetRetour.ToRetour<(ProjetAdministrator Projet, ConfigurationMySystemLocal ConfigurationLocal)>();
                }

                var projet = (ProjetAdministrator) projetRetour.Retour;
                var retour = persistanceMySystemClientProgramation.ChargerETLs(projet.ProgrammesETLs);
                if (!retour.IsOperationReussie)
                {
                    return retour.ToRetour<(ProjetAdministrator Projet, ConfigurationMySystemLocal ConfigurationLocal)>();
                }

                retour = persistanceMySystemClientProgramation.ChargerDiffusions(projet.ProjetMessenger, sourceProjet);
                if (!retour.IsOperationReussie)
                {
                    return retour.ToRetour<(ProjetAdministrator Projet, ConfigurationMySystemLocal ConfigurationLocal)>();
                }

                var gestionUtilisateursRetour = persistanceMySystemClientProgramation.ChargerUtilisateurs(projet.GestionUtilisateurs);
                if (!gestionUtilisateursRetour.IsOperationReussie)
                {
                    return gestionUtilisateursRetour.ToRetour<(ProjetAdministrator Projet, ConfigurationMySystemLocal ConfigurationLocal)>();
                }

                // Authorisations are finished only after ETLs, diffusions and users are all
                // loaded, since these calls take the project and its messenger as input.
                projet.GestionUtilisateurs.FinirChargementAutorisationsEtl(projet);
                projet.GestionUtilisateurs.FinirChargementAutorisationsDiffusions(projet.ProjetMessenger);
                var resultat = Handle(idAccount, persistanceMySystemClientProgramation, projet.GestionUtilisateurs);
                // On success the tuple converts implicitly to a successful result; otherwise
                // Handle's error is rewrapped in the tuple result type.
                return resultat.IsOperationReussie ? (projet, configProject) : resultat.ToRetour<(ProjetAdministrator Projet, ConfigurationMySystemLocal ConfigurationLocal)>();
            }
            finally
            {
                sourceProjet.PersistanceProjet.Deconnecter(true);
            }
        }

        private static RetourAvecErreur Handle(int account, PersistanceMySystemClientProgramation persistanceMySystemClientProgramation, GestionUtilisateurs gestionUtilisateurs)
        {
            // The licence persistence is disposed when Handle returns, whichever path it leaves
            // by.
            using var persistanceLicence = FabriquePersistanceLicence.Fabriquer();
            // Retour.Item1 is the list of licence accounts and Retour.Item2 is the flag passed
            // below as matchAccount.
            var utilisateurLicenceRetour = persistanceLicence.GetUtilisateurLicenceMigration(account);
            if (!utilisateurLicenceRetour.IsOperationReussie)
            {
                return utilisateurLicenceRetour.ToRetourAvecErreur();
            }

            // The backup is taken before any user is changed; if it fails, nothing is matched or
            // saved.
            var resultatBackUp = persistanceMySystemClientProgramation.BackUpGestionUtilisateurs();
            if (!resultatBackUp.IsOperationReussie)
            {
                return resultatBackUp.ToRetourAvecErreur();
            }

            // The first pass only checks the existing links of non-AD users, while the second
            // links AD users and may edit both the user and the licence record.
            MatchSidUtilisateurLicence(utilisateurLicenceRetour.Retour.Item1, gestionUtilisateurs.Utilisateurs);
            MatchSidUtilisateurLicence(utilisateurLicenceRetour.Retour.Item1, gestionUtilisateurs.Utilisateurs, utilisateurLicenceRetour.Retour.Item2);
            FindAndMatchGroupAdmin(gestionUtilisateurs);
            // Only the licence accounts that the matching changed are sent to the licence server.
            var saveresult = persistanceLicence.EnregistrerUtilisateurLicenceMigred(
                utilisateurLicenceRetour.Retour.Item1.Where(u => u.IsDirty)
                    .ToList());
            if (!saveresult.IsOperationReussie)
            {
                return saveresult;
            }

            // Users are saved only after the licence accounts were saved successfully.
            var resultat = persistanceMySystemClientProgramation.EnregistrerUtilisateurs(gestionUtilisateurs, true, false);
            return !resultat.IsOperationReussie ? resultat.ToRetourAvecErreur() : RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// A non-AD user keeps its link only when the licence account with the same Id has the same
        /// Sid and, ignoring case, the same email and login. A missing account or any difference
        /// sets IdUtilisateurLicence to -1. For example, a licence login "Admin" still matches a
        /// user login "admin", but a different Sid breaks the link.
        /// </summary>
        private static void MatchSidUtilisateurLicence(IReadOnlyCollection<UtilisateurLicenceMigration> utilisateurLicence, IEnumerable<Utilisateur> utilisateurs)
        {
            foreach (var userFrom in utilisateurs.Where(u => !u.IsAD))
            {
                var userOnLicence = utilisateurLicence.FirstOrDefault(u => u.Id == userFrom.IdUtilisateurLicence);
                if (userOnLicence == null || userOnLicence.Sid != userFrom.Sid || !string.Equals(userOnLicence.Email, userFrom.Email, System.StringComparison.OrdinalIgnoreCase) ||
                    !string.Equals(userOnLicence.Login, userFrom.Login, System.StringComparison.OrdinalIgnoreCase))
                {
                    userFrom.IdUtilisateurLicence = -1;
                }
            }
        }

        /// <summary>
        /// Links each AD user to the account that GetUtilisateurLicence finds. Depending on how it
        /// matched and on matchAccount, Sid, login or email is then copied between the two records.
        /// </summary>
        private static void MatchSidUtilisateurLicence(IReadOnlyCollection<UtilisateurLicenceMigration> utilisateurLicence, IEnumerable<Utilisateur> utilisateurs, bool matchAccount)
        {
            foreach (var users in utilisateurs.Where(u => u.IsAD))
            {
                var resultatRechercheUser = GetUtilisateurLicence(users, utilisateurLicence);
                var userOnLicence = resultatRechercheUser.Item1;
                switch (resultatRechercheUser.Item2)
                {
                    // A Sid match only sets the link, and no field is copied.
                    case LicenceMatchKind.Sid:
                        users.IdUtilisateurLicence = userOnLicence.Id;
                        break;
                    case LicenceMatchKind.Email:
                    {
                        if (matchAccount)
                        {
                            // An email match is reached only when no licence account has the
                            // user's Sid. Two AD records matched this way therefore carry
                            // different Sids, so the user is skipped with continue and keeps its
                            // previous link.
                            if (userOnLicence.IsAd && users.IsAD)
                            {
                                continue;
                            }

                            if (userOnLicence.IsAd && !users.IsAD)
                            {
                                users.Sid = userOnLicence.Sid;
                                users.Login = userOnLicence.Login;
                            }
                            else if (!userOnLicence.IsAd && users.IsAD)
                            {
                                // The licence account takes over the AD identity: it is flagged AD
                                // and receives the user's Sid and login.
                                userOnLicence.IsAd = true;
                                userOnLicence.Sid = users.Sid;
                                userOnLicence.ChangerLogin(users.Login);
                            }
                            else if (string.IsNullOrEmpty(userOnLicence.Login))
                            {
                                userOnLicence.ChangerLogin(users.Login);
                            }
                            else
                            {
                                users.Login = userOnLicence.Login;
                            }
                        }
                        else
                        {
                            // Without matchAccount, the AD user loses its Sid and takes the
                            // licence login.
                            if (users.IsAD)
                            {
                                users.Sid = string.Empty;
                                users.Login = userOnLicence.Login;
                            }
                            else if (string.IsNullOrEmpty(userOnLicence.Login))
                            {
                                userOnLicence.ChangerLogin(users.Login);
                            }
                            else
                            {
                                users.Login = userOnLicence.Login;
                            }
                        }

                        // Every email case that does not leave through continue ends by linking
                        // the user to the matched account.
                        users.IdUtilisateurLicence = userOnLicence.Id;
                        break;
                    }
                    case LicenceMatchKind.Name:
                    {
                        if (matchAccount)
                        {
                            // For a login match, the same Sid rules apply as for an email match,
                            // but the email is the field exchanged instead of the login.
                            if (userOnLicence.IsAd && users.IsAD)
                            {
                                continue;
                            }

                            if (userOnLicence.IsAd && !users.IsAD)
                            {
                                users.Sid = userOnLicence.Sid;
                                if (!string.IsNullOrEmpty(userOnLicence.Email))
                                {
                                    users.Email = userOnLicence.Email;
                                }
                            }
                            else if (!userOnLicence.IsAd && users.IsAD)
                            {
                                // The licence account becomes AD with the user's Sid, and takes
                                // the user's email only when that email is non-empty.
                                userOnLicence.IsAd = true;
                                userOnLicence.Sid = users.Sid;
                                if (!string.IsNullOrEmpty(users.Email))
                                {
                                    userOnLicence.Email = users.Email;
                                }
                            }
                            else if (string.IsNullOrEmpty(userOnLicence.Email))
                            {
                                userOnLicence.Email = users.Email;
                            }
                            else
                            {
                                users.Email = userOnLicence.Email;
                            }
                        }
                        else
                        {
                            // Without matchAccount, the AD user's Sid is cleared and a non-empty
                            // user email overwrites the licence email.
                            if (users.IsAD)
                            {
                                users.Sid = string.Empty;
                                if (!string.IsNullOrEmpty(users.Email))
                                {
                                    userOnLicence.Email = users.Email;
                                }
                            }
                            else if (string.IsNullOrEmpty(userOnLicence.Email))
                            {
                                userOnLicence.Email = users.Email;
                            }
                            else
                            {
                                users.Email = userOnLicence.Email;
                            }
                        }

                        users.IdUtilisateurLicence = userOnLicence.Id;
                        break;
                    }
                    // An unmatched user keeps its current IdUtilisateurLicence.
                    case LicenceMatchKind.NoMatch:
                        break;
                }
            }
        }

        /// <summary>
        /// Takes the first user that GestionUtilisateurs reports as admin and adds it to the admin
        /// group when it is not already there. With no admin user, nothing changes.
        /// </summary>
        private static void FindAndMatchGroupAdmin(GestionUtilisateurs gestionUtilisateurs)
        {
            var admin = gestionUtilisateurs.Utilisateurs.FirstOrDefault(u => gestionUtilisateurs.IsUtilisateurAdmin(u));
            if (admin != null && !gestionUtilisateurs.GroupeAdmin.Contains(admin))
            {
                gestionUtilisateurs.AjouterUtilisateurAGestionEtGroupeAdmin(admin);
            }
        }

        /// <summary>
        /// Tries the keys in a fixed order: Sid for AD users, then a non-empty email ignoring case,
        /// then login ignoring case. For example, an AD user whose Sid is absent but whose email
        /// differs only in case from an account's email resolves to that account with kind Email.
        /// </summary>
        private static Tuple<UtilisateurLicenceMigration, LicenceMatchKind> GetUtilisateurLicence(Utilisateur utilisateur, IReadOnlyCollection<UtilisateurLicenceMigration> utilisateurLicences)
        {
            if (utilisateur.IsAD)
            {
                // Sid is compared with ==, so case matters here, unlike email and login.
                var utilisateurLicence = utilisateurLicences.FirstOrDefault(l => l.Sid == utilisateur.Sid);
                if (utilisateurLicence != null)
                {
                    return Tuple.Create(utilisateurLicence, LicenceMatchKind.Sid);
                }
            }

            if (!string.IsNullOrEmpty(utilisateur.Email))
            {
                var utilisateurLicence = utilisateurLicences.FirstOrDefault(l => string.Equals(l.Email, utilisateur.Email, System.StringComparison.OrdinalIgnoreCase));
                if (utilisateurLicence != null)
                {
                    return Tuple.Create(utilisateurLicence, LicenceMatchKind.Email);
                }
            }

            // Login is tried last for AD and non-AD users alike, and a user with an empty email
            // comes straight here.
            var userWithSameName = utilisateurLicences.FirstOrDefault(l => string.Equals(l.Login, utilisateur.Login, System.StringComparison.OrdinalIgnoreCase));
            if (userWithSameName != null)
            {
                return Tuple.Create(userWithSameName, LicenceMatchKind.Name);
            }

            // NoMatch comes with a null account, so the caller must not read its fields.
            return Tuple.Create(default(UtilisateurLicenceMigration), LicenceMatchKind.NoMatch);
        }
    }
}
