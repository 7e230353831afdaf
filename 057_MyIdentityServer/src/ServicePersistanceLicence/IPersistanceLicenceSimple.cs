/*
 * Declares the data-access contract that the identity server uses for its licence store, covering
 * accounts, users, groups, licences, embedded licences, extensions, projects and server settings.
 * Every member returns a RetourAvecErreur, either plain or generic with a payload, so callers read
 * the outcome from that wrapper rather than from a bare value. Some members wrap it in a Task and
 * must be awaited before the result can be inspected. The contract extends IDisposable, so the
 * code that obtains an implementation owns it and must dispose it.
 */
using MyException.FW.Classe;
using MyIdentity.BI;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.BI.Service.Proxy;
using MyIdentityProvider.Abstraction.Interface;

namespace MyIdentity.Server.ServicePersistanceLicence;

public interface IPersistanceLicenceSimple : IDisposable
{
    /// <summary>
    /// The payload type is nullable, so a returned wrapper can still hold a null user; check the
    /// value as well as the wrapper.
    /// </summary>
    RetourAvecErreur<UserLicenceDTO?> GetUserByCompteLogin(string compte, string login);
    Task<RetourAvecErreur> ModifierUtilisateurAsync(int idUser, UserDTO user);
    /// <summary>
    /// Like the lookup above, the created user comes back as a nullable UserLicenceDTO inside the
    /// wrapper.
    /// </summary>
    RetourAvecErreur<UserLicenceDTO?> AjouterUtilisateur(UserDTO user);
    RetourAvecErreur<List<GroupeLicenceDTO>> GetGroupsADByAccountId(int accountId);
    RetourAvecErreur<List<GroupeLicenceDTO>> GetGroupsByUserId(int userId);
    /// <summary>
    /// Adding and removing a membership share this one method, and the bool valeur selects between
    /// them; which value means which is decided by the implementation.
    /// </summary>
    RetourAvecErreur AjouterRetirerGroupeUtilisateur(int idUser, int idGroupe, bool valeur);
    /// <summary>
    /// Unlike GetUserById, the payload here is declared non-nullable.
    /// </summary>
    RetourAvecErreur<UserLicenceDTO> GetUserAndGroupById(int idUser);
    RetourAvecErreur<string> GetKeyAccount(int idAccount);
    RetourAvecErreur<bool> GetIsNFR();
    RetourAvecErreur<List<AuthLicenceDTO>> GetLicencesByIdUser(int id);
    RetourAvecErreur<List<LicenceProErreurDTO>> GetLicencesByIds(List<string> ids);
    RetourAvecErreur<bool> HasGroupUser(int userId);
    Task<RetourAvecErreur<bool>> AjouterSessionLicenceAsync(int userId, string machine, string netBios, string session, bool isTSE);
    /// <summary>
    /// The payload is a System.Version, so callers can compare it with the standard Version
    /// operators instead of parsing text.
    /// </summary>
    Task<RetourAvecErreur<Version>> GetVersionServeur();
    Task<RetourAvecErreur> ModifierLicence(AuthLicenceDTO licence);
    RetourAvecErreur<DateTime?> SetEndEvaluationDateUser(int userId);
    /// <summary>
    /// The project list is declared nullable here, while GetProjects declares a non-nullable list,
    /// so the two need different null handling.
    /// </summary>
    RetourAvecErreur<List<ProjectDTO>?> GetProjectsByAccount(int idAccount);
    RetourAvecErreur<CompteDTO> GetCompteByNom(string nomCompte);
    RetourAvecErreur<List<ExtensionDTO>?> GetExtensions(string nomProjet);
    RetourAvecErreur<List<ExtensionDTO>?> GetExtensionsInsideActifByClientId(string clientId);
    RetourAvecErreur<bool> HasExtensionActive(int idCompte);
    RetourAvecErreur<string> GetNomCompte();
    RetourAvecErreur<List<CompteDTO>?> GetComptes();
    RetourAvecErreur ModifierMotDePasse(int idCompte, string login, string password);
    RetourAvecErreur<ConfigurationProxy> GetConfigurationProxy();
    RetourAvecErreur<List<UserLicenceDTO>?> GetUsersToReleaseByAccountLicenseType(int idCompte, EnumLicence typeLicence);
    RetourAvecErreur<string> GenererEtGetClientIdEmbedded(int idCompte, string nomProjet);
    RetourAvecErreur<string> GenererEtGetClientSecretEmbedded(int idCompte, string nomProjet, bool isReinitialiser);
    RetourAvecErreur<bool> GetIsAutoriserIframeCenter();
    RetourAvecErreur SetIsAutoriserIframeCenter(bool value);
    RetourAvecErreur<CompteDTO> GetCompteByLogin(string nomCompte, string login);
    RetourAvecErreur<ExtensionDTO> AjouterExtension(string cleProduit, string cleLicence, string commentaire, string nomProjet, string nomServeur, string? version);
    /// <summary>
    /// Both extension methods accept nullable elements, but this one takes any IEnumerable while
    /// SupprimerExtensions requires a List.
    /// </summary>
    RetourAvecErreur ModifierExtensions(IEnumerable<ExtensionDTO?> extensions);
    RetourAvecErreur SupprimerExtensions(List<ExtensionDTO?> extensions);
    RetourAvecErreur<bool> TestSerialServer(string numeroServeurLocal);
    RetourAvecErreur SetPublicationManuelleEnAttente(string nomCompte, string cleActivation);
    RetourAvecErreur<bool> GetIsPublicationManuelleEnAttente(string nomCompte);
    RetourAvecErreur<string?> GetClePublicationManuelleEnAttente(string nomCompte);
    RetourAvecErreur UnsetPublicationManuelleEnAttente(string nomCompte);
    RetourAvecErreur PurgerUserGroupInvalides();
    RetourAvecErreur<CompteSystemeDTO> GetCompteSystemeById(int idCompte);
    RetourAvecErreur<CompteDTO> GetCompteLightById(int idCompte);
    /// <summary>
    /// Account creation takes the identity provider configuration as an
    /// IConfigurationIdentityProvider and is the only account mutator here with a synchronization
    /// flag.
    /// </summary>
    Task<RetourAvecErreur<CompteDTO>> AjouterCompteAsync(string cleLicence, string nomCompte, EnumEditionProduit edition,
        IConfigurationIdentityProvider configurationIdentityProvider, bool isSynchroAuto);
    RetourAvecErreur<List<CategorieDTO>> GetCategoriesDuCompte(int idCompte);
    RetourAvecErreur<bool> MettreAJourCategoriesEtGroupesSystemes(int idCompte, List<CategorieDTO> categories);
    /// <summary>
    /// The Task yields a List of wrappers rather than a single RetourAvecErreur, so each element
    /// must be inspected separately and there is no aggregate outcome.
    /// </summary>
    Task<List<RetourAvecErreur<UserLicenceDTO>>> AjouterUtilisateursAsync(IEnumerable<UserDTO?> users);
    Task<RetourAvecErreur> SupprimerUtilisateursAsync(IEnumerable<int> idUserToDelete);
    /// <summary>
    /// On success the payload is a List of int, which matches the type of the ids taken by
    /// SupprimerUtilisateursAsync.
    /// </summary>
    Task<RetourAvecErreur<List<int>>> SupprimerUtilisateursInactifsAsync(int idCompte);
    Task<RetourAvecErreur> ModifierCompte(CompteDTO compte);
    RetourAvecErreur<int> AjouterGroupe(string? nomGroupe, string sid, int idCompte);
    RetourAvecErreur RetirerGroupe(int idGroupe);

    /// <summary>
    /// The licence type, rental flag, add-or-remove flag and EnumInside value all travel in one
    /// call; cleEditeurInside is the only nullable parameter.
    /// </summary>
    RetourAvecErreur ModifierLicenceGroupe(int idCompte, int idGroupe, EnumLicence type, bool isLocatif, bool isAjout,
        EnumInside inside, string? cleEditeurInside);

    RetourAvecErreur BloquerUtilisateur(int idUser, bool valeur);
    RetourAvecErreur ModifierIsActifUtilisateur(int idUser, bool isActif);
    RetourAvecErreur ModifierNomGroupe(int idGroupe, string nom);
    Task<RetourAvecErreur> SupprimerCompteAsync(CompteDTO compte);
    Task<RetourAvecErreur> SupprimerSessionLicence(int userId, string machine, string session, bool isTSE);
    Task<RetourAvecErreur<List<string>>> GetIdLicencesActives();
    Task<RetourAvecErreur> SyncLicensesVersionAsync(string versionComplete);
    RetourAvecErreur<EmbeddedLicenceDTO?> ActiverEmbedded(int idGroupe);
    RetourAvecErreur ModifierAffectationGroupeEmbedded(List<int> idsEmbeddeds, int idGroupe, bool isAjouter);
    RetourAvecErreur<List<EmbeddedLicenceDTO>> MettreAJourLicencesEmbedded(SortieTraitementLicence sortie, int idCompte);
    RetourAvecErreur<DateTime> SetDateFinEvaluationEmbedded(int idCompte);
    RetourAvecErreur<DateTime?> GetDateFinEvaluationEmbedded(int idCompte);
    RetourAvecErreur<NombreLicenceEmbedded> GetNombreLicencesEmbedded(int idCompte);
    RetourAvecErreur<string?> GetPasswordAdministrationServeur();
    RetourAvecErreur<List<ProjectDTO>?> GetProjectsWithoutAccount();
    RetourAvecErreur<string?> SetIdCompteAProjet(int idCompte, string nomProjet);
    RetourAvecErreur SetConfigurationProxy(ConfigurationProxy configurationProxy);
    RetourAvecErreur ModifierSource(ProjectDTO projet);
    RetourAvecErreur<List<UserLicenceDTO>?> GetUsersCompteEligiblesAdmin(int idCompte);
    RetourAvecErreur<string?> GetCheminDuProjet(string nomProjet);
    RetourAvecErreur<List<UserLicenceDTO>?> GetUtilisateursDuCompte(int idCompte);
    /// <summary>
    /// Users arrive as a List of nullable UserDTO, and the Task result carries a string payload
    /// instead of the per-user wrappers used by AjouterUtilisateursAsync.
    /// </summary>
    Task<RetourAvecErreur<string>> ImporterUtilisateurs(List<UserDTO?> users, bool isMettreAJourExistants);
    RetourAvecErreur UpdateGroupName(string idGroup, string newName);
    RetourAvecErreur<string?> GetClientSecretEmbedded(int idCompte, string nomProjet);
    RetourAvecErreur<UserLicenceDTO?> GetUserById(int idUser);
    RetourAvecErreur<string?> GetNomCompteById(int idCompte);
    /// <summary>
    /// The tuple elements are named usersLicence and groupsLicence, so callers can deconstruct both
    /// lists from one call.
    /// </summary>
    RetourAvecErreur<(List<UserLicenceDTO> usersLicence, List<GroupeLicenceDTO> groupsLicence)>
        GetUsersEtGroupesDuCompte(int idCompte);

    RetourAvecErreur<InfoAccountEmbedded> GetAccountEmbedded(string clientId);
    RetourAvecErreur<NombreAccesAutorisedEmbedded> GetAccesEmbeddedAutorised(int idAccount);
    RetourAvecErreur<InfoProjetEmbedded> GetProjetEmbedded(string clientId);
    RetourAvecErreur<InfoCompteDTO> GetCompteByProjet(string nomProjet);
    RetourAvecErreur<List<ProjectDTO>> GetProjects();
    RetourAvecErreur<ProjectDTO> EnregistrerSource(ProjectDTO projet);
    RetourAvecErreur SupprimerSource(string nom);
    RetourAvecErreur AjouterProjets(List<ProjectDTO> projects);
    /// <summary>
    /// The tuple pairs the migration list with a bool named isNFR, which has the same type as the
    /// value returned by GetIsNFR.
    /// </summary>
    RetourAvecErreur<(List<UtilisateurLicenceMigration> userLicences, bool isNFR)> GetUtilisateurLicenceMigration(int idCompte);
    RetourAvecErreur EnregistrerUtilisateurLicenceMigred(IEnumerable<UtilisateurLicenceMigration> usersLicence);
    RetourAvecErreur<List<UserLicenceDTO>> GetUserAndGroupLicenceByAccountId(int idAccount);
    RetourAvecErreur<string?> GetSerialServer();
    RetourAvecErreur<List<UserLicenceDTO>?> GetUsersActif();

    /// <summary>
    /// Deleted licence ids and new assignments are passed together with the licence key, so one
    /// call receives both sets of changes.
    /// </summary>
    RetourAvecErreur SynchroniserLicences(string cleLicence, List<string> idsLicenceToDelete,
        List<SortieAttributionLicence> affectation);
    RetourAvecErreur<int> GetCountUsersActif();
    RetourAvecErreur SetPasswordAdministrationServeur(string passwordCrypted);
    RetourAvecErreur SetIsNFR(bool value);
    RetourAvecErreur InitialiserBase();
    RetourAvecErreur VerifierEtatBase();
    /// <summary>
    /// This overload of VerifierEtatBase takes an explicit path string; the parameterless overload
    /// above takes none.
    /// </summary>
    RetourAvecErreur VerifierEtatBase(string path);
    RetourAvecErreur FermerConnexion();
    Task<RetourAvecErreur> ViderCacheProjetAsync(string nomProjet);
    RetourAvecErreur<MyOpenId> GetOpenId();
    RetourAvecErreur<UserLicenceDTO?> GetUserBySid(string sid);
    RetourAvecErreur PurgerAccountProjectNull();
}
