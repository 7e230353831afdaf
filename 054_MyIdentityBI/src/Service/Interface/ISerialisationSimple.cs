/*
 * Declares a service contract for extensions, licence processing, accounts, users and groups,
 * embedded licences, version updates, projects and proxy settings. Results come wrapped in
 * RetourAvecErreur types rather than as bare values. Several operations come as an online form and
 * a manual form, where the manual form trades a string key.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.Interface;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service.Proxy;
using MyIdentityProvider.Abstraction.Interface;
using MyKernel.BI.Classe;

namespace MyIdentity.BI.Service.Interface
{
    public interface ISerialisationSimple
    {
        RetourAvecErreur Initialiser();

        RetourAvecErreur<string> HelloWorld(string nom, string prenom);

        /// <summary>
        /// Takes an explicit ConfigurationProxy on top of the two names HelloWorld takes.
        /// </summary>
        RetourAvecErreur<string> HelloWorldTestProxy(string nom, string prenom, ConfigurationProxy configurationProxy);

        /// <summary>
        /// Unlike most members it returns RetourAvecErreurEtWarning, built from the client version,
        /// the product and a server name.
        /// </summary>
        RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Version versionClient, MyEditeur.MyEnum.EnumProduit produit, string nomServeur);

        RetourAvecErreur Fermer();

        RetourAvecErreur<ExtensionDTO> AjouterExtension(string cleProduit, string cleLicence, string commentaire, string nomProjet, string version);

        /// <summary>
        /// Takes the same inputs as ActiverExtensions but returns a string key instead of an
        /// activation result.
        /// </summary>
        RetourAvecErreur<string> ObtenirCleEnregistrementExtensions(string nomProjet, List<ExtensionDTO> extensions);

        /// <summary>
        /// Mirrors DesactiverExtensions' inputs but returns a string key.
        /// </summary>
        RetourAvecErreur<string> GetCleDemandeDesactivationExtensions(string nomProjet, List<string> licencesId);

        RetourAvecErreur ModifierExtensions(List<ExtensionDTO> extensions);

        RetourAvecErreur<SortieActivateExtensions> ActiverExtensions(string nomProjet, List<ExtensionDTO> extensions);

        /// <summary>
        /// Needs only the activation key; project name and extension list are not parameters here.
        /// </summary>
        RetourAvecErreur<SortieActivateExtensions> ActiverExtensionsManuel(string cleActivation);

        /// <summary>
        /// Extensions are identified by licence id strings here, whereas activation takes
        /// ExtensionDTO objects.
        /// </summary>
        RetourAvecErreur<SortieDesactivateExtensions> DesactiverExtensions(string nomProjet, List<string> licencesId);

        RetourAvecErreur SupprimerExtensions(List<ExtensionDTO> extensions);

        RetourAvecErreur<bool> HasExtensionActive(int idCompte);

        /// <summary>
        /// Same licence-key input as GetAccountAndLicenceInfo, but the result is the V2 output
        /// type.
        /// </summary>
        RetourAvecErreur<SortieGetAccountInfoV2> GetLicenceInfo(string cleLicence);

        RetourAvecErreur<SortieGetAccountInfo> GetAccountAndLicenceInfo(string cleLicence);

        /// <summary>
        /// Takes the same input as ProcessLicence but returns a string, which
        /// SortieProcessLicenceManuel turns back into the SortieTraitementLicence that
        /// ProcessLicence returns.
        /// </summary>
        RetourAvecErreur<string> EntreeProcessLicenceManuel(EntreeTraitementLicenceDTO entree);

        /// <summary>
        /// The four PublicationManuelleEnAttente members are keyed by account name; only Set also
        /// takes an activation key, and the two getters return a bool and a string.
        /// </summary>
        RetourAvecErreur SetPublicationManuelleEnAttente(string nomCompte, string cleActivation);

        RetourAvecErreur<bool> GetIsPublicationManuelleEnAttente(string nomCompte);

        RetourAvecErreur<string> GetClePublicationManuelleEnAttente(string nomCompte);

        RetourAvecErreur UnsetPublicationManuelleEnAttente(string nomCompte);

        RetourAvecErreur<SortieTraitementLicence> SortieProcessLicenceManuel(string cleTraitement);

        /// <summary>
        /// Checks a key of the kind SortieProcessLicenceManuel accepts.
        /// </summary>
        RetourAvecErreur<bool> CleTraitementValide(string cleTraitement);

        RetourAvecErreur<SortieTraitementLicence> ProcessLicence(EntreeTraitementLicenceDTO entree);

        RetourAvecErreur<List<CompteDTO>> GetComptes();

        RetourAvecErreur<CompteSystemeDTO> GetCompteSysteme(int idCompte);

        RetourAvecErreur<CompteDTO> GetComptePresentation(int idCompte);

        RetourAvecErreur<List<LicenceProErreurDTO>> GetLicencesByIds(List<string> ids);

        /// <summary>
        /// Asynchronous, and besides the licence key and name it takes the edition, the identity
        /// provider configuration and the automatic-sync flag.
        /// </summary>
        Task<RetourAvecErreur<CompteDTO>> AjouterCompteAsync(string cleLicence, string nomCompte, EnumEditionProduit edition , IConfigurationIdentityProvider configurationIdentityProvider, bool isSynchroAuto);

        RetourAvecErreur<List<CategorieDTO>> GetCategoriesDuCompte(int idCompte);

        RetourAvecErreur<bool> MettreAJourCategoriesEtGroupesSystemes(int idCompte, List<CategorieDTO> categories);

        /// <summary>
        /// Returns one result per user rather than one overall result, so each user can succeed or
        /// fail separately.
        /// </summary>
        Task<List<RetourAvecErreur<UserLicenceDTO>>> AjouterUtilisateursAsync(IEnumerable<UserDTO> users);

        Task<RetourAvecErreur> SupprimerUtilisateursAsync(IEnumerable<int> idUserToDelete);

        /// <summary>
        /// On success the result carries a list of integers for the account.
        /// </summary>
        Task<RetourAvecErreur<List<int>>> SupprimerUtilisateursInactifsAsync(int idCompte);

        Task<RetourAvecErreur> ModifierUtilisateurAsync(int idUser, UserDTO user);

        Task<RetourAvecErreur> ModifierCompteAsync(CompteDTO compte);

        /// <summary>
        /// A single member serves both directions, chosen by valeur.
        /// </summary>
        RetourAvecErreur AjouterRetirerGroupeUtilisateur(int idUser, int idGroupe, bool valeur);

        RetourAvecErreur<int> AjouterGroupe(string nomGroupe, string sid, int idCompte);

        RetourAvecErreur RetirerGroupe(int idGroupe);

        /// <summary>
        /// isAjout picks the direction of the change for the licence type, rental flag, inside mode
        /// and editor key given.
        /// </summary>
        RetourAvecErreur ModifierLicenceGroupe(int idCompte, int idGroupe, EnumLicence type, bool isLocatif, bool isAjout, EnumInside inside, string cleEditeurInside);

        RetourAvecErreur BloquerUtilisateur(int idUser, bool valeur);

        RetourAvecErreur ModifierIsActifUtilisateur(int idUser, bool isActif);

        Task<RetourAvecErreur> SupprimerCompteAsync(CompteDTO compte);

        RetourAvecErreur AbonnerEcouteur();

        RetourAvecErreur DesabonnerEcouteur();

        RetourAvecErreur<List<LicenceJetonsDTO>> GetLicencesConnected();

        /// <summary>
        /// Disconnects by Jeton, while SupprimerSessionLicence targets a user, machine and session,
        /// with a TSE flag.
        /// </summary>
        RetourAvecErreur DeconnecterLicence(Jeton jeton);

        Task<RetourAvecErreur> SupprimerSessionLicence(int userId, string machine, string session, bool isTSE);

        /// <summary>
        /// Version updates follow the same online and manual pattern: a request key, an online
        /// update, and a manual update taking a key.
        /// </summary>
        Task<RetourAvecErreur<string>> GetCleDemandeMettreAJourVersionAsync();

        Task<RetourAvecErreur<SortieUpdateLicensesVersion>> MettreAJourVersionAsync();

        Task<RetourAvecErreur<SortieUpdateLicensesVersion>> MettreAJourVersionManualAsync(string cle);

        /// <summary>
        /// The outcome is a bool paired with a string inside the Tuple.
        /// </summary>
        Task<RetourAvecErreur<Tuple<bool, string>>> ComparerVersionServeurAsync();


        RetourAvecErreur<EmbeddedLicenceDTO> ActiverEmbedded(int idGroupe);

        /// <summary>
        /// Applies one add-or-remove flag to several embedded ids for one group.
        /// </summary>
        RetourAvecErreur ModifierAffectationGroupeEmbedded(List<int> idsEmbeddeds, int idGroupe, bool isAjouter);

        /// <summary>
        /// Takes the SortieTraitementLicence that ProcessLicence and SortieProcessLicenceManuel
        /// return.
        /// </summary>
        RetourAvecErreur<List<EmbeddedLicenceDTO>> MettreAJourLicencesEmbedded(SortieTraitementLicence sortie, int idCompte);

        RetourAvecErreur<DateTime> SetDateFinEvaluationEmbedded(int idCompte);

        /// <summary>
        /// Returns DateTime? so an account can have no end date, whereas the setter always returns
        /// one.
        /// </summary>
        RetourAvecErreur<DateTime?> GetDateFinEvaluationEmbedded(int idCompte);

        RetourAvecErreur<NombreLicenceEmbedded> GetNombreLicencesEmbedded(int idCompte);

        /// <summary>
        /// The month and year are passed as separate integers.
        /// </summary>
        RetourAvecErreur<NombreConsultationEmbedded> GetNombreConsultationsDuMois(int idCompte, int mois, int annee);

        RetourAvecErreur<bool> IsMotDePasseAdminSystemValide(string mdpCryp);

        RetourAvecErreur<List<ProjectDTO>> GetProjectsWithoutAccount();

        RetourAvecErreur<string> SetIdCompteAProjet(int idCompte, string nomProjet);

        RetourAvecErreur<bool> GetIsNFR();

        RetourAvecErreur<ConfigurationProxy> GetConfigurationProxy();

        RetourAvecErreur SetConfigurationProxy(ConfigurationProxy configurationProxy);

        RetourAvecErreur ModifierProjet(ProjectDTO projet);

        RetourAvecErreur<List<UserLicenceDTO>> GetUtilisateursDuCompte(int idCompte);

        /// <summary>
        /// Reports through RetourAvecListErreur, so several errors can come back from one
        /// synchronisation.
        /// </summary>
        Task<RetourAvecListErreur> SynchroniserUtilisateurAsync(int idCompte, IConfigurationIdentityProvider configurationIdentityProvider);

        /// <summary>
        /// Returns a Task even though the name has no Async suffix.
        /// </summary>
        Task<RetourAvecErreur<string>> ImporterUtilisateurs(List<UserDTO> users, bool isMettreAJourExistants, IConfigurationIdentityProvider configurationIdentityProvider);

        /// <summary>
        /// The group id is a string here, while the other group members take an int.
        /// </summary>
        RetourAvecErreur UpdateGroupName(string idGroup, string newName);
    }
}
