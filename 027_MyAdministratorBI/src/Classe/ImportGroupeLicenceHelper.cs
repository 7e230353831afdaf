/*
 * Keeps the local user base in step with the members of an identity-provider group.
 * RecupererUtilisateurs fetches the group's members through a short-lived identity-provider
 * client. MajBaseAvecUtilisateurIdentityProvider then sorts them: known users are linked to the
 * group, have their licences refreshed and get their changed fields pushed to the serialisation
 * service, while unknown users are created in one batch, then linked and added to the account and
 * repository. Errors come back as RetourAvecErreur entries instead of exceptions, so the caller
 * gets one list of per-user outcomes. GetUtilisateurByIdentityProvider holds the rule for matching
 * a provider member to a local user.
 */
using MyAdministrator.BI.Interface;
using MyAdministratorService.Abstraction;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW.Classe;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Abstraction.Interface;
using MyIdentityProvider.Service.Classe;
using MyKernel.BI.BI.Classe;
using MyTranslation.FW;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace MyAdministrator.BI.Classe
{
    public static class ImportGroupeLicenceHelper
    {
        /// <summary>
        /// If the member lookup fails, the list holds only that error and no user is touched.
        /// Otherwise it holds at most one success or error entry per member.
        /// </summary>
        public static async Task<List<RetourAvecErreur>> RecupererUtilisateurs<T>(IRepositoryCompte<T> repositoryCompte, ConfigurationServeur configServeur, CompteSysteme compteSysteme, ServiceSerialisationClient serialisationClient, GroupeSysteme groupe) where T : class, IUtilisateurLicence
        {
            List<RetourAvecErreur> retours;
            RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> retourAvecErreurUtilisateurs = RecupererUtilisateursDuGroupe(configServeur, compteSysteme, groupe);
            if (retourAvecErreurUtilisateurs.IsOperationReussie)
            {
                retours = await MajBaseAvecUtilisateurIdentityProvider<T>(repositoryCompte, compteSysteme, serialisationClient, groupe, retourAvecErreurUtilisateurs.Retour);
            }
            else
            {
                retours = new List<RetourAvecErreur>
                {
                    retourAvecErreurUtilisateurs.ToRetourAvecErreur()
                };
            }
            return retours;
        }

        private static RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> RecupererUtilisateursDuGroupe(IReadOnlyConfigurationServeur proxy, CompteSysteme compteSysteme, GroupeSysteme groupe)
        {
            // The client is built for this single call and disposed by the using block once the
            // member list has been returned.
            using (ServiceIdentityProviderClient serviceIdentityProviderClient = new ServiceIdentityProviderClient(proxy, compteSysteme.ConfigurationIdentityProvider, new ServiceIdentityProviderCallBackBouchon(), null))
            {
                return serviceIdentityProviderClient.GetUtilisateursDuGroupe(groupe.Sid, true);
            }
        }

        /// <summary>
        /// Existing users are handled one by one inside the loop, and new users afterwards in one
        /// batch. Only users created by that batch are added to compteSysteme.Utilisateurs and the
        /// repository.
        /// </summary>
        private static async Task<List<RetourAvecErreur>> MajBaseAvecUtilisateurIdentityProvider<T>(IRepositoryCompte<T> repositoryCompte, CompteSysteme compteSysteme, ServiceSerialisationClient serviceSerialisationClient, GroupeSysteme groupe, IEnumerable<InfoUtilisateurIdentityProvider> utilisateurIdentityProvider) where T : class, IUtilisateurLicence
        {
            List<UserDTO> utilisateursAAjouter = new List<UserDTO>();
            List<RetourAvecErreur> retours = new List<RetourAvecErreur>();
            // Each member gives at most one entry in the results: an update success, a link or
            // update error, or nothing yet when the user is new and waits for the batch creation
            // below.
            foreach (InfoUtilisateurIdentityProvider infoUtilisateurIdentityProvider in utilisateurIdentityProvider)
            {
                // A null result from the repository is the only thing that marks a member as new.
                T utilisateurExiste = repositoryCompte.GetUtilisateur(infoUtilisateurIdentityProvider);
                if (utilisateurExiste == null)
                {
                    // New users are flagged IsAD and attached to the system account's Id, with the
                    // active flag copied from the provider. IsProjectCreator is left unset.
                    UserDTO user = new UserDTO()
                    {
                        Nom = infoUtilisateurIdentityProvider.Nom,
                        Prenom = infoUtilisateurIdentityProvider.Prenom,
                        Email = infoUtilisateurIdentityProvider.Email,
                        Login = infoUtilisateurIdentityProvider.Login,
                        IsAD = true,
                        Sid = infoUtilisateurIdentityProvider.Sid,
                        IdCompte = compteSysteme.Id,
                        IsActif = infoUtilisateurIdentityProvider.IsActif
                    };

                    utilisateursAAjouter.Add(user);
                    continue;
                }

                // The group link is made before any other change, so a member whose link fails
                // keeps its old licences and fields.
                RetourAvecErreur retourMajAffectationGroup = await AffecterGroupeEtUtilisateur(serviceSerialisationClient, true, groupe, utilisateurExiste.GetUtilisateurSysteme());
                if (retourMajAffectationGroup.IsOperationReussie == false)
                {
                    retours.Add(retourMajAffectationGroup);
                    continue;
                };

                // Licences are refreshed before the field update, so if that update fails the
                // refreshed licences still stay on the object.
                utilisateurExiste.UpdateLicences();

                //On met a jour les valeurs dans l'utilisateur IUtilisateurLicence
                RetourAvecErreur retourMaj = await MiseAJourUtilisateurSysteme(serviceSerialisationClient, infoUtilisateurIdentityProvider, utilisateurExiste);
                if (retourMaj.IsOperationReussie == false)
                {
                    retours.Add(retourMaj);
                    continue;
                }

                // The success message uses the provider's first and last name, which may differ
                // from the values stored before the update.
                RetourAvecErreur retourUtilisateurMis = new RetourAvecErreur(true, string.Format(Traduction.rs_UtilisateurXYCorrectementMisAJour, infoUtilisateurIdentityProvider.Prenom, infoUtilisateurIdentityProvider.Nom));
                retours.Add(retourUtilisateurMis);
            }

            // The create call runs only when at least one member was unknown. Each returned result
            // is handled on its own, so one failed creation does not stop the others.
            if (utilisateursAAjouter.Any())
            {
                var resultat = await serviceSerialisationClient.AjouterUtilisateursAsync(utilisateursAAjouter);
                foreach (RetourAvecErreur<UtilisateurSysteme> retour in resultat)
                {
                    if (retour.IsOperationReussie)
                    {
                        UtilisateurSysteme utilisateurSysteme = retour.Retour;
                        // If linking fails here, the user has already been created by the service
                        // but is left out of the account list and the repository.
                        RetourAvecErreur retourMajAffectationGroup = await AffecterGroupeEtUtilisateur(serviceSerialisationClient, true, groupe, utilisateurSysteme);
                        if (retourMajAffectationGroup.IsOperationReussie == false)
                        {
                            retours.Add(retourMajAffectationGroup);
                            continue;
                        }

                        //Ajouter le nouvel utilisateur dans la base AdminBI
                        compteSysteme.Utilisateurs.Add(utilisateurSysteme);
                        repositoryCompte.AjouterUtilisateur(utilisateurSysteme);
                        RetourAvecErreur retourUtilisateurMis = new RetourAvecErreur(true, string.Format(Traduction.rs_UtilisateurXYCorrectementAjouted, utilisateurSysteme.Prenom, utilisateurSysteme.Nom));
                        retours.Add(retourUtilisateurMis);
                    }
                    else
                    {
                        retours.Add(retour.ToRetourAvecErreur());
                    }
                }

            }

            return retours;
        }

        /// <summary>
        /// IsUserIntoGroupe is synchronous, so it runs on the thread pool via Task.Run, and the
        /// in-memory objects change only after it succeeds. With valeur true the user is added to
        /// the group. With false the link is removed on both sides, but only for non-AD groups; an
        /// AD group keeps its local membership and still reports success.
        /// </summary>
        public static async Task<RetourAvecErreur> AffecterGroupeEtUtilisateur(ServiceSerialisationClient serviceSerialisation, bool valeur, GroupeSysteme groupe, UtilisateurSysteme user)
        {
            RetourAvecErreur retourMajAffectationGroup = await Task.Run(() => serviceSerialisation.IsUserIntoGroupe(user.Id, groupe.Id, valeur));
            if (retourMajAffectationGroup.IsOperationReussie == false)
            {
                return retourMajAffectationGroup;
            }

            if (valeur)
            {
                groupe.AddUtilisateur(user);
                return RetourAvecErreur.OperationReussie;
            }
            if (groupe.IsAD == false)
            {
                groupe.Utilisateurs.Remove(user);
                user.Groupes.Remove(groupe);
            }
            return RetourAvecErreur.OperationReussie;
        }

        private static async Task<RetourAvecErreur> MiseAJourUtilisateurSysteme(ServiceSerialisationClient serviceSerialisation, InfoUtilisateurIdentityProvider info, IUtilisateurLicence utilisateurLicence)
        {
            // If the six provider-owned fields already match, the method returns without calling
            // the service. Strings are compared ordinally and case-sensitively, so a Login
            // differing only in case still triggers an update.
            if (string.Equals(info.Login, utilisateurLicence.Login) && string.Equals(info.Sid, utilisateurLicence.Sid) && string.Equals(info.Nom, utilisateurLicence.Nom) && string.Equals(info.Prenom, utilisateurLicence.Prenom) && string.Equals(info.Email, utilisateurLicence.Email) && info.IsActif == utilisateurLicence.IsActif)
            {
                return RetourAvecErreur.OperationReussie;
            }

            UserDTO userDto = new UserDTO();
            userDto.Nom = info.Nom;
            userDto.Prenom = info.Prenom;
            userDto.Email = info.Email;
            userDto.Login = info.Login;
            // IsAD and the project-creator flag come from the local user, so the update leaves
            // them unchanged and only the provider fields are replaced.
            userDto.IsAD = utilisateurLicence.IsAD;
            userDto.Sid = info.Sid;
            userDto.IsProjectCreator = utilisateurLicence.IsCreationProjet;
            userDto.IsActif = info.IsActif;

            // The local copy changes only after the service accepts the change. On failure the
            // error is returned and the object keeps its old values.
            RetourAvecErreur retourMaj = await serviceSerialisation.ModifierUtilisateurAsync(utilisateurLicence.Id, userDto);
            if (retourMaj.IsOperationReussie == false)
            {
                return retourMaj;
            }

            utilisateurLicence.Nom = userDto.Nom;
            utilisateurLicence.Prenom = userDto.Prenom;
            utilisateurLicence.Email = userDto.Email;
            utilisateurLicence.Login = userDto.Login;
            // The DTO flags are nullable, but all three were set above, so GetValueOrDefault gives
            // back the values that were just assigned.
            utilisateurLicence.IsAD = userDto.IsAD.GetValueOrDefault();
            utilisateurLicence.Sid = userDto.Sid;
            utilisateurLicence.IsCreationProjet = userDto.IsProjectCreator.GetValueOrDefault();
            utilisateurLicence.IsActif = userDto.IsActif.GetValueOrDefault();
            return RetourAvecErreur.OperationReussie;
        }

        /// <summary>
        /// Returns the first local user flagged IsAD whose Sid matches case-insensitively or whose
        /// Login matches case-sensitively, and whose email also fits. Two null or empty emails
        /// count as a match; otherwise the emails must be equal ignoring case. Example: Sids
        /// "S-1-A" and "s-1-a" with emails null and "" match, but the same Sids with one email set
        /// and the other null do not. If no user fits, the result is null.
        /// </summary>
        public static T GetUtilisateurByIdentityProvider<T>(IEnumerable<T> utilisateurs, InfoUtilisateurIdentityProvider infoUtilisateurIdentityProvider) where T : class, IUtilisateurLicence
        {
            return utilisateurs.FirstOrDefault(u =>
            {
                if (u.IsAD == false)
                {
                    return false;
                }
                if (string.Equals(infoUtilisateurIdentityProvider.Sid, u.Sid, StringComparison.OrdinalIgnoreCase) == false && string.Equals(infoUtilisateurIdentityProvider.Login, u.Login) == false)
                {
                    return false;
                }

                if (string.IsNullOrEmpty(infoUtilisateurIdentityProvider.Email) && string.IsNullOrEmpty(u.Email))
                {
                    //Si les 2 mails sont vides c'est que c'est ok
                    return true;
                }

                return string.Equals(infoUtilisateurIdentityProvider.Email, u.Email, StringComparison.OrdinalIgnoreCase);
            });
        }
    }
}
