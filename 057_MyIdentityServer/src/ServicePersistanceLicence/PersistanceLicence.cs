using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyIdentity.BI.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.Helper;
using MyIdentityProvider.Abstraction.Interface;
using MyException.FW.Classe;
using MyIdentity.BI;
using MyIdentity.BI.Service.Proxy;
using System.Diagnostics.CodeAnalysis;

namespace MyIdentity.Server.ServicePersistanceLicence;

/// <summary>
///     Classe qui met en œuvre la persistance des licences.
/// </summary>
[SuppressMessage("Maintainability", "CA1506:Éviter un couplage de classes excessif",
    Justification = "<En attente>")]
public sealed class PersistanceLicence : IPersistanceLicenceSimple, IDisposable
{
    #region Constructors

    /// <summary>
    /// Constructeur
    /// </summary>
    public PersistanceLicence()
    {
    }

    #endregion

    #region Public methods

    /// <summary>
    ///     Méthode de get de l'utilisateur en fonction de son compte et de son login.
    /// </summary>
    /// <param name="compte">Compte de l'utilisateur.</param>
    /// <param name="login">Login de l'utilisateur</param>
    /// <returns>L'utilisateur récupéré. Null si non retrouvé.</returns>
    public RetourAvecErreur<UserLicenceDTO> GetUserByCompteLogin(string compte, string login)
    {
        var retour = SQLiteLicenceHelper.GetUserByCompteLogin(compte, login);
        return !retour.IsOperationReussie ? retour.ToRetour<UserLicenceDTO>() : MapUser(retour.Retour!, true);
    }

    /// <summary>
    ///     Méthode pour edtiter un utilisateur de la base de données
    /// </summary>
    /// <param name="idUser">Id de l'utilisateur de l'application à éditer.</param>
    /// <param name="user">Utilisateur avec les informations à modifier.</param>
    /// <returns>Flag indiquant si la modification a pu se faire.</returns>

    public Task<RetourAvecErreur> ModifierUtilisateurAsync(int idUser, UserDTO user)
    {
        return SQLiteLicenceHelper.UpdateUserAsync(idUser, user);
    }

    /// <summary>
    ///     Méthode pour ajouter l'utilisateur en base de données
    /// </summary>
    /// <return>Nouvel utilisateur.</return>
    public RetourAvecErreur<UserLicenceDTO> AjouterUtilisateur(UserDTO user)
    {
        var retour = SQLiteLicenceHelper.AjouterUtilisateurAvecContext(user);
        return !retour.IsOperationReussie ? retour.ToRetour<UserLicenceDTO>() : MapUser(retour.Retour!, false);
    }

    /// <summary>
    ///     Méthode de get des groupes AD en fonction d'un compte.
    /// </summary>
    /// <param name="accountId">Id du compte auquel les groupes appartiennent.</param>
    /// <returns>La liste des groupes récupérés. Null si non retrouvé.</returns>
    public RetourAvecErreur<List<GroupeLicenceDTO>> GetGroupsADByAccountId(int accountId)
    {
        var retour = SQLiteLicenceHelper.GetAdGroupsByAccount(accountId);
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<GroupeLicenceDTO>>()
            : retour.Retour!.Select(ProjectEntityMapper.Create).ToList();
    }

    /// <summary>
    ///     Méthode de get des groupes d'un utilisateur.
    /// </summary>
    /// <param name="userId">Id de l'utilisateur.</param>
    /// <returns>La liste de groupe récupéré. Null si non retrouvé.</returns>
    public RetourAvecErreur<List<GroupeLicenceDTO>> GetGroupsByUserId(int userId)
    {
        var retour = SQLiteLicenceHelper.GetUserGroups(userId);
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<GroupeLicenceDTO>>()
            : retour.Retour!.Select(ProjectEntityMapper.Create).ToList();
    }

    /// <summary>
    ///     Méthode pour si un utilisateur appartient ou non à un groupe.
    /// </summary>
    /// <param name="idUser">Id de l'utilisateur.</param>
    /// <param name="idGroupe">Id du groupe.</param>
    /// <param name="valeur">Flag indiquant si on ajoute ou retire le groupe à l'utilisateur.</param>
    /// <returns>Le résultat de l'opération.</returns>
    public RetourAvecErreur AjouterRetirerGroupeUtilisateur(int idUser, int idGroupe, bool valeur)
    {
        return SQLiteLicenceHelper.SetUserGroupLink(idUser, idGroupe, valeur);
    }

    /// <summary>
    ///     Méthode de get de l'utilisateur et ses groupes en fonction de son id.
    /// </summary>
    /// <param name="idUser">Id de l'utilisateur.</param>
    /// <returns>L'utilisateur récupéré. Null si non retrouvé.</returns>
    public RetourAvecErreur<UserLicenceDTO> GetUserAndGroupById(int idUser)
    {
        var retour = SQLiteLicenceHelper.GetUserWithLicences(idUser);
        if (!retour.IsOperationReussie)
        {
            return retour.ToRetour<UserLicenceDTO>();
        }

        var categoriesSystemes = new List<GroupeLicenceDTO>();
        foreach (var categoriesAd in retour.Retour!.GroupsEF)
        {
            categoriesSystemes.Add(Create(categoriesAd));
        }

        var user = MapUser(retour.Retour, true);
        user.Groupes = categoriesSystemes;

        return user;
    }

    /// <summary>
    ///     Méthode de get de la clé publique d'un compte donné
    /// </summary>
    /// <param name="idAccount">L'id du compte</param>
    /// <returns>La clé du compte récupérée</returns>
    public RetourAvecErreur<string> GetKeyAccount(int idAccount)
    {
        return SQLiteLicenceHelper.GetLicenceKeyByCompteId(idAccount);
    }

    public RetourAvecErreur<bool> GetIsNFR()
    {
        return SQLiteLicenceHelper.GetIsNFR();
    }

    /// <summary>
    ///     Méthode de get des licences d'un utilisateur.
    /// </summary>
    /// <param name="id">Id de l'utilisateur.</param>
    /// <returns>La liste de licence récupéré. Null si non retrouvé.</returns>
    public RetourAvecErreur<List<AuthLicenceDTO>> GetLicencesByIdUser(int id)
    {
        var retourAvecErreur = SQLiteLicenceHelper.GetLicencesByUser(id);
        return retourAvecErreur.IsOperationReussie
            ? retourAvecErreur.Retour!.Select(ProjectEntityMapper.Create).ToList().Create()
            : new RetourAvecErreur<List<AuthLicenceDTO>>(default, retourAvecErreur);
    }

    /// <summary>
    ///     Méthode de get des licences en fonction d'une liste d'id de licences.
    /// </summary>
    /// <param name="ids">Liste de l'id des licences à récupérer</param>
    /// <returns>La liste des licences.</returns>
    public RetourAvecErreur<List<LicenceProErreurDTO>> GetLicencesByIds(List<string> ids)
    {
        var licencesRetour = SQLiteLicenceHelper.GetLicencesByIds(ids);
        if (!licencesRetour.IsOperationReussie)
        {
            return new RetourAvecErreur<List<LicenceProErreurDTO>>(default, licencesRetour);
        }

        var licences = new List<LicenceProErreurDTO>();
        foreach (var licence in licencesRetour.Retour!)
        {
            if (licence.User != null)
            {
                licences.Add(new LicenceProErreurDTO(false,
                                                         licence.User.FirstName,
                                                         licence.User.LastName,
                                                         licence.User.Email,
                                                         licence.Category.TypeLicence));
            }
            else
            {
                licences.Add(new LicenceProErreurDTO(true,
                                                         string.Empty,
                                                         string.Empty,
                                                         string.Empty,
                                                         licence.Category.TypeLicence));
            }
        }

        return licences.ToList().Create();
    }

    /// <summary>
    ///     Méthode pour savoir si un utilisateur possède ou non des groupes.
    /// </summary>
    /// <param name="userId">Id de l'utilisateur.</param>
    /// <returns>Le résultat de l'opération.</returns>
    public RetourAvecErreur<bool> HasGroupUser(int userId)
    {
        return SQLiteLicenceHelper.UserHasGroups(userId);
    }

    /// <summary>
    ///     Methode pour ajouter une licence CAL en base de données.
    /// </summary>
    /// <param name="userId">Id de l'utilisateur</param>
    /// <param name="machine">Machine</param>
    /// <param name="session">Session</param>
    /// <param name="isTSE">Flag indiquant si l'ajout de licence est fait pour les licences TSE ou non.</param>
    public Task<RetourAvecErreur> AjouterSessionLicence(int userId, string machine, string session, bool isTSE)
    {
        return SQLiteLicenceHelper.AddLicenceAsync(userId, machine, session, isTSE);
    }

    /// <summary>
    ///     Methode pour ajouter une licence CAL en base de données.
    /// </summary>
    /// <param name="userId">Id de l'utilisateur</param>
    /// <param name="machine">Machine</param>
    /// <param name="session">Session</param>
    /// <param name="netBios">NetBios du PC</param>
    /// <param name="isTSE">Flag indiquant si l'ajout de licence est fait pour les licences TSE ou non.</param>
    /// <returns>Un flag indiquant si l'ajout s'est bien fait ou non.</returns>
    public Task<RetourAvecErreur<bool>> AjouterSessionLicenceAsync(int userId, string machine, string netBios, string session, bool isTSE)
    {
        // The session check answers the state of the user's sessions; only an active licence accepts the session.
        return SQLiteLicenceHelper.ValidateLicenceAsync(userId, machine, netBios, session, isTSE)
            .ContinueWith(t => t.Result.IsOperationReussie ? new RetourAvecErreur<bool>(t.Result.Retour == EnumEtatSession.Active) : t.Result.ToRetour<bool>());
    }

    /// <summary>
    ///     Méthode pour récupérer la version du serveur.
    /// </summary>
    public Task<RetourAvecErreur<Version>> GetVersionServeur()
    {
        return SQLiteLicenceHelper.GetVersionAsync();
    }

    /// <summary>
    ///     Méthode pour modifier la licence en cache en base de données.
    /// </summary>
    /// <param name="licence">Licence à modifier.</param>
    public Task<RetourAvecErreur> ModifierLicence(AuthLicenceDTO licence)
    {
        return SQLiteLicenceHelper.ActivateLicenceAsync(licence);
    }

    /// <summary>
    ///     Méthode pour changer la date de fin d'évaluation de l'utilisateur.
    /// </summary>
    /// <param name="userId">Id de l'utilisateur.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur<DateTime?> SetEndEvaluationDateUser(int userId)
    {
        return SQLiteLicenceHelper.GetEvaluationEndDate(userId);
    }

    /// <summary>
    ///     Méthode pour obtenir les projets en fonction du compte.
    /// </summary>
    /// <param name="idAccount">Id du compte.</param>
    /// <returns>La liste des projets.</returns>
    public RetourAvecErreur<List<ProjectDTO>> GetProjectsByAccount(int idAccount)
    {
        var retour = SQLiteLicenceHelper.GetProjectsByAccount(idAccount);
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<ProjectDTO>>()
            : retour.Retour!.Select(ProjectEntityMapper.Create).ToList();
    }

    /// <summary>
    ///     Méthode pour récupérer le compte en fonction de son nom.
    /// </summary>
    /// <param name="nomCompte">Nom du compte.</param>
    /// <return>Le compte.</return>
    public RetourAvecErreur<CompteDTO> GetCompteByNom(string nomCompte)
    {
        var retour = SQLiteLicenceHelper.GetCompteByNom(nomCompte);
        return !retour.IsOperationReussie ? retour.ToRetour<CompteDTO>() : Create(retour.Retour!);
    }

    /// <summary>
    ///     Méthode pour obtenir les extensions.
    /// </summary>
    /// <param name="nomProjet">Nom du projet.</param>
    /// <returns>La liste des extensions.</returns>
    public RetourAvecErreur<List<ExtensionDTO>> GetExtensions(string nomProjet)
    {
        var retour = SQLiteLicenceHelper.GetExtensionsByProjectName(nomProjet);
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<ExtensionDTO>>()
            : retour.Retour!.Select(ExtensionEFHelper.ToDto).ToList();
    }

    /// <summary>
    ///     Méthode pour récupérer les extensions à l'intérieur d'un projet actif.
    /// </summary>
    /// <param name="clientId">Nom du projet.</param>
    /// <returns>La liste des extensions.</returns>
    public RetourAvecErreur<List<ExtensionDTO>> GetExtensionsInsideActifByClientId(string clientId)
    {
        var retour = SQLiteLicenceHelper.GetExtensionsByClientId(clientId);
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<ExtensionDTO>>()
            : retour.Retour!.Select(ExtensionEFHelper.ToDto).ToList();
    }

    /// <summary>
    ///     Méthode pour savoir a quel compte appartient le serveur.
    /// </summary>
    /// <returns>Le nom du compte.</returns>
    public RetourAvecErreur<string> GetNomCompte()
    {
        return SQLiteLicenceHelper.GetFirstCompteName();
    }

    /// <summary>
    ///     Méthode pour obtenir les comptes licences
    /// </summary>
    ///  <returns>La liste des comptes.</returns>
    public RetourAvecErreur<List<CompteDTO>> GetComptes()
    {
        var retour = SQLiteLicenceHelper.ListComptes();
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<CompteDTO>>()
            : retour.Retour!.Select(Create).ToList();
    }

    /// <summary>
    ///     Méthode pour modifier le mot de passe d'un compte
    /// </summary>
    /// <param name="idCompte">Id du compte</param>
    /// <param name="login">Login de l'utilisateur connecter</param>
    /// <param name="password">Nouveau mot de pass</param>
    /// <returns>Un flag indiquant si la modification s'est bien déroulé ou non.</returns>
    public RetourAvecErreur ModifierMotDePasse(int idCompte, string login, string password)
    {
        return SQLiteLicenceHelper.ModifierMotDePasse(idCompte, login, password);
    }

    /// <summary>
    ///     Méthode pour obtenir la configuration du proxy par défaut.
    /// </summary>
    /// <returns>La configuration par défaut.</returns>
    public RetourAvecErreur<ConfigurationProxy> GetConfigurationProxy()
    {
        return SQLiteLicenceHelper.LoadConfiguration();
    }

    /// <summary>
    ///     Méthode pour récupérer les utilisateurs éligibles aux licences pour réattribution.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <param name="typeLicence">Type de la licence à considérer.</param>
    /// <returns>Liste des utilisateurs.</returns>
    public RetourAvecErreur<List<UserLicenceDTO>> GetUsersToReleaseByAccountLicenseType(int idCompte, EnumLicence typeLicence)
    {
        var retourAvecErreur = SQLiteLicenceHelper.GetContext(idCompte, typeLicence);
        if (!retourAvecErreur.IsOperationReussie)
        {
            return retourAvecErreur.ToRetour<List<UserLicenceDTO>>();
        }

        var users = new List<UserLicenceDTO>();
        foreach (var user in retourAvecErreur.Retour!)
        {
            var categoriesSystemes = new List<GroupeLicenceDTO>();
            foreach (var categoriesAd in user.GroupsEF)
            {
                categoriesSystemes.Add(Create(categoriesAd));
            }

            var useLicence = MapUser(user, true);
            useLicence.Groupes = categoriesSystemes;
            users.Add(useLicence);
        }

        return users;
    }

    /// <summary>
    ///     Méthode pour générer et récupérer le clientId pour les embededs.
    /// </summary>
    /// <return>Le clientId.</return>
    public RetourAvecErreur<string> GenererEtGetClientIdEmbedded(int idCompte, string nomProjet)
    {
        return SQLiteLicenceHelper.GenererEtGetClientIdEmbedded(idCompte, nomProjet);
    }

    /// <summary>
    ///     Méthode pour générer et récupérer le clientSecret pour les embededs.
    /// </summary>
    /// <returns>Le clientSecret.</returns>
    public RetourAvecErreur<string> GenererEtGetClientSecretEmbedded(int idCompte, string nomProjet, bool isReinitialiser)
    {
        return SQLiteLicenceHelper.GenererEtGetClientSecretEmbedded(idCompte, nomProjet, isReinitialiser);
    }

    /// <summary>
    ///     Méthode pour récupérer la valeur de la préférence.
    /// </summary>
    /// <returns>Flag indiquant si la préférence est activée ou non.</returns>
    public RetourAvecErreur<bool> GetIsAutoriserIframeCenter()
    {
        return SQLiteLicenceHelper.GetLicenceFlag();
    }

    /// <summary>
    ///     Méthode pour modifier la valeur de la préférence.
    /// </summary>
    /// <param name="value">Flag indiquant si la préférence est activée ou non.</param>
    /// <returns>Un retour sur le résultat de l'opération.</returns>
    public RetourAvecErreur SetIsAutoriserIframeCenter(bool value)
    {
        return SQLiteLicenceHelper.SaveFlagParameter(value);
    }

    /// <summary>
    ///     Méthode pour récupérer un compte en base de données via son login.
    /// </summary>
    /// <param name="nomCompte"> Le nom du compte.</param>
    /// <param name="login">Login de l'utilisateur</param>
    /// <returns>Un retour comportant le compte.</returns>
    public RetourAvecErreur<CompteDTO> GetCompteByLogin(string nomCompte, string login)
    {
        var retour = SQLiteLicenceHelper.GetCompteByLogin(nomCompte, login);
        return !retour.IsOperationReussie ? retour.ToRetour<CompteDTO>() : Create(retour.Retour!);
    }

    /// <summary>
    ///     Méthode pour ajouter une extension en base de données.
    /// </summary>
    /// <param name="cleProduit">Clé du produit.</param>
    /// <param name="cleLicence">Licence de la extension.</param>
    /// <param name="commentaire">Commentaire de extension.</param>
    /// <param name="nomProjet">Nom du projet.</param>
    /// <param name="nomServeur">Nom du serveur.</param>
    /// <param name="version">Version de l'application.</param>
    /// <returns>L'extension ajoutée.</returns>
    public RetourAvecErreur<ExtensionDTO> AjouterExtension(string cleProduit, string cleLicence, string commentaire, string nomProjet, string nomServeur, string version)
    {
        var retour = SQLiteLicenceHelper.AddExtension(cleProduit, cleLicence, commentaire, nomProjet, nomServeur, version);
        return !retour.IsOperationReussie ? retour.ToRetour<ExtensionDTO>() : ExtensionEFHelper.ToDto(retour.Retour!);
    }

    /// <summary>
    ///     Méthode pour modifier des extensions.
    /// </summary>
    /// <param name="extensions">liste des extensions.</param>
    public RetourAvecErreur ModifierExtensions(IEnumerable<ExtensionDTO> extensions)
    {
        return SQLiteLicenceHelper.ImportMigratedUsers(extensions);
    }

    /// <summary>
    ///     Méthode pour supprimer des extensions.
    /// </summary>
    /// <param name="extensions">liste des extensions.</param>
    public RetourAvecErreur SupprimerExtensions(List<ExtensionDTO> extensions)
    {
        return SQLiteLicenceHelper.DeleteExtensions(extensions);
    }

    /// <summary>
    ///     Méthode pour savoir si le compte a au moins une extension activée.
    /// </summary>
    /// <param name="idCompte">Id du compte</param>
    /// <returns>Un flag indiquant si il y a des extensions activées ou non.</returns>
    public RetourAvecErreur<bool> HasExtensionActive(int idCompte)
    {
        return SQLiteLicenceHelper.CheckLicence(idCompte);
    }

    /// <summary>
    ///     Méthode pour savoir si la clé du serveur possédé est la bonne.
    /// </summary>
    /// <param name="numeroServeurLocal">Numéro d'identification de la clé serveur.</param>
    /// <returns>Un flag indiquant si la clé est la bonne ou non.</returns>
    public RetourAvecErreur<bool> TestSerialServer(string numeroServeurLocal)
    {
        return SQLiteLicenceHelper.IsParameterMatch(numeroServeurLocal);
    }

    /// <summary>
    ///     Méthode pour indiquer que le client léger est en attente d'une actvation.
    /// </summary>
    /// <param name="nomCompte">Nom du compte</param>
    /// <param name="cleActivation">Licence d'activation.</param>
    /// <returns>Un retour sur le résultat de l'opération.</returns>
    public RetourAvecErreur SetPublicationManuelleEnAttente(string nomCompte, string cleActivation)
    {
        return SQLiteLicenceHelper.SetPublicationManuelleEnAttente(nomCompte, cleActivation);
    }

    /// <summary>
    ///     Méthode pour savoir si le client léger est en attente d'une actvation.
    /// </summary>
    /// <param name="nomCompte">Nom du compte</param>
    /// <returns>Un flag indiquant si le client léger est en attente ou non.</returns>
    public RetourAvecErreur<bool> GetIsPublicationManuelleEnAttente(string nomCompte)
    {
        return SQLiteLicenceHelper.GetIsPublicationManuelleEnAttente(nomCompte);
    }

    /// <summary>
    ///     Méthode pour récupérer la clé d'activation pour le client léger.
    /// </summary>
    /// <param name="nomCompte">Nom du compte</param>
    /// <returns>La clé d'activation.</returns>
    public RetourAvecErreur<string> GetClePublicationManuelleEnAttente(string nomCompte)
    {
        return SQLiteLicenceHelper.GetClePublicationManuelleEnAttente(nomCompte);
    }

    /// <summary>
    ///     Méthode pour supprimer l'état de l'activation du client léger.
    /// </summary>
    /// <param name="nomCompte">Nom du compte.</param>
    /// <returns>Un retour sur le résultat de l'opération.</returns>
    public RetourAvecErreur UnsetPublicationManuelleEnAttente(string nomCompte)
    {
        return SQLiteLicenceHelper.UnsetPublicationManuelleEnAttente(nomCompte);
    }

    /// <summary>
    ///     Méthode pour purger les utilisateurs sans groupe valide.
    /// </summary>
    /// <returns>Un retour sur le résultat de l'opération.</returns>
    public RetourAvecErreur PurgerUserGroupInvalides()
    {
        return SQLiteLicenceHelper.PurgeLicenceData();
    }

    /// <summary>
    ///     Méthode pour récupérer le compte grâce à son id.
    /// </summary>
    /// <param name="idCompte">id du compte.</param>
    /// <returns>Le compte.</returns>
    public RetourAvecErreur<CompteSystemeDTO> GetCompteSystemeById(int idCompte)
    {
        var retour = SQLiteLicenceHelper.LoadCompteWithRelations(idCompte);
        return !retour.IsOperationReussie
            ? retour.ToRetour<CompteSystemeDTO>()
            : CreateInfoAccountFromAccount(retour.Retour!);
    }

    /// <summary>
    ///     Méthode pour récupérer le compte grâce à son id.
    /// </summary>
    /// <param name="idCompte">id du compte.</param>
    /// <returns>Le compte.</returns>
    public RetourAvecErreur<CompteDTO> GetCompteLightById(int idCompte)
    {
        var retour = SQLiteLicenceHelper.GetCompteById(idCompte);
        return !retour.IsOperationReussie
            ? retour.ToRetour<CompteDTO>()
            : Create(retour.Retour!);
    }

    /// <summary>
    ///     Méthode pour ajouter le compte en base de données
    /// </summary>
    /// <param name="cleLicence">Clé de licence - Identification unique de l'éditeur.</param>
    /// <param name="nomCompte">Nom du compte.</param>
    /// <param name="edition">Edition de la licence du compte.</param>
    /// <param name="configurationIdentityProvider">Configuration IdP</param>
    /// <param name="isSynchroAuto">Flag indiquant si la synchronisation est en automatique ou non.</param>
    /// <return>Nouveau compte.</return>
    public async Task<RetourAvecErreur<CompteDTO>> AjouterCompteAsync(
        string cleLicence,
        string nomCompte,
        EnumEditionProduit edition,
        IConfigurationIdentityProvider configurationIdentityProvider,
        bool isSynchroAuto)
    {
        RetourAvecErreur<Server.EntityFramework.CompteEF> retour = await SQLiteLicenceHelper.LoadCompteAsync(cleLicence, nomCompte, edition, configurationIdentityProvider, isSynchroAuto);
        return !retour.IsOperationReussie ? retour.ToRetour<CompteDTO>() : Create(retour.Retour!);
    }

    /// <summary>
    ///     Méthode pour récupérer les catégories dans le cloud.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <returns>Les catégories.</returns>
    public RetourAvecErreur<List<CategorieDTO>> GetCategoriesDuCompte(int idCompte)
    {
        var retour = SQLiteLicenceHelper.GetCategoriesByCompte(idCompte);
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<CategorieDTO>>()
            : retour.Retour!.Select(this.Create).ToList();
    }

    /// <summary>
    ///     Méthode pour mettre à jour les catégories retournées par le serveur dans le cache léger.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <param name="categories">Liste des catégories.</param>
    /// <returns>Un retour sur le résultat de l'opération.</returns>
    public RetourAvecErreur<bool> MettreAJourCategoriesEtGroupesSystemes(int idCompte, List<CategorieDTO> categories)
    {
        return SQLiteLicenceHelper.SyncCategoryLicences(idCompte, categories);
    }

    private CategorieDTO Create(CategoryEF categoryEf)
    {
        return new CategorieDTO
               {
                   Inside = categoryEf.Inside,
                   Type = categoryEf.TypeLicence,
                   IsLocatif = categoryEf.IsRent,
                   CleEditeurInside = categoryEf.CleEditeurInside,
                   NomEditeurInside = categoryEf.NomEditeurInside
               };
    }

    /// <summary>
    ///     Méthode pour ajouter les utilisateurs.
    /// </summary>
    /// <param name="users">Les utilisateurs à ajouter.</param>
    /// <return>Liste des utilisateurs ajoutés.</return>
    public async Task<List<RetourAvecErreur<UserLicenceDTO>>> AjouterUtilisateursAsync(IEnumerable<UserDTO> users)
    {
        List<RetourAvecErreur<UserEF>> retours = await SQLiteLicenceHelper.ImportMigratedUsers(users);
        List<RetourAvecErreur<UserLicenceDTO>> addedUsers = new();
        foreach (var retour in retours)
        {
            if (!retour.IsOperationReussie)
            {
                addedUsers.Add(retour.ToRetour<UserLicenceDTO>());
            }
            else
            {
                addedUsers.Add(MapUser(retour.Retour!, false));
            }
        }

        return addedUsers;
    }
    
    /// <summary>
    ///     Méthode pour supprimer les utilisateurs.
    /// </summary>
    /// <param name="idUserToDelete">Les utilisateurs à supprimer.</param>
    /// <return>Résultat de l'opération</return>
    public Task<RetourAvecErreur> SupprimerUtilisateursAsync(IEnumerable<int> idUserToDelete)
    {
        return SQLiteLicenceHelper.ImportMigratedUsers(idUserToDelete);
    }

    /// <summary>
    ///     Méthode pour supprimer les utilisateurs inactifs depuis plus d'un an.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <return>Les identifiants des utilisateurs supprimés.</return>
    public Task<RetourAvecErreur<List<int>>> SupprimerUtilisateursInactifsAsync(int idCompte)
    {
        return SQLiteLicenceHelper.LoadLicenceIdsAsync(idCompte);
    }

    /// <summary>
    ///     Méthode pour modifier le compte
    /// </summary>
    /// <param name="compte">Compte à modifier en base de données</param>
    /// <return>Le résultat de l'opération.</return>
    public Task<RetourAvecErreur> ModifierCompte(CompteDTO compte)
    {
        return SQLiteLicenceHelper.SaveAccountAsync2(compte);
    }

    /// <summary>
    ///     Méthode pour ajouter le groupe en base de données
    /// </summary>
    /// <param name="nomGroupe">Nom du groupe à ajouter.</param>
    /// <param name="sid">Sid du groupe.</param>
    /// <param name="idCompte">Compte lié au groupe.</param>
    /// <return>Nouveau groupe.</return>
    public RetourAvecErreur<int> AjouterGroupe(string nomGroupe, string sid, int idCompte)
    {
        return SQLiteLicenceHelper.CreateGroup(nomGroupe, sid, idCompte);
    }

    /// <summary>
    ///     Méthode pour retirer un groupe en base de données.
    /// </summary>
    /// <param name="idGroupe">Groupe à retirer.</param>
    /// <return>Résultat de l'opération.</return>
    public RetourAvecErreur RetirerGroupe(int idGroupe)
    {
        return SQLiteLicenceHelper.DeleteGroup(idGroupe);
    }

    /// <summary>
    ///     Méthode pour remplacer et supprimer les groupes en c'est en cours en base de données.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <param name="idGroupe">Id du groupe.</param>
    /// <param name="type">Type de la licence.</param>
    /// <param name="isLocatif">Flag indiquant si celle ci est locative.</param>
    /// <param name="isAjout">Flag indiquant si c'est un ajout ou une suppression.</param>
    /// <param name="inside">Extension que l'on souhaite ajouter.</param>
    /// <return>Résultat de l'opération.</return>
    public RetourAvecErreur ModifierLicenceGroupe(int idCompte, int idGroupe, EnumLicence type, bool isLocatif,
                                                      bool isAjout, EnumInside inside, string cleEditeurInside)
    {
        return SQLiteLicenceHelper.UpdateGroupCategory(idCompte, idGroupe, type, isLocatif, isAjout, inside,
                                                             cleEditeurInside);
    }

    /// <summary>
    ///     Méthode pour bloquer l'utilisateur en base
    /// </summary>
    /// <param name="idUser">Id de l'utilisateur à bloquer</param>
    /// <param name="valeur">Boolean à vrai si l'utilisateur est bloqué</param>
    /// <return>Résultat de l'opération.</return>
    public RetourAvecErreur BloquerUtilisateur(int idUser, bool valeur)
    {
        return SQLiteLicenceHelper.SetUserLocked(idUser, valeur);
    }

    /// <summary>
    ///     Méthode pour changer l'état actif de l'utilisateur en base de données.
    /// </summary>
    /// <param name="idUser">Id de l'utilisateur à bloquer</param>
    /// <param name="isActif">Boolean à vrai si l'utilisateur est actif.</param>
    /// <return>Résultat de l'opération.</return>
    public RetourAvecErreur ModifierIsActifUtilisateur(int idUser, bool isActif)
    {
        return SQLiteLicenceHelper.SetUserActive(idUser, isActif);
    }

    /// <summary>
    ///     Méthode pour renommer manuellement un groupe en base de données.
    /// </summary>
    /// <param name="idGroupe">Id du groupe à renommer.</param>
    /// <param name="nom">Nom du groupe.</param>
    /// <return>Résultat de l'opération.</return>
    public RetourAvecErreur ModifierNomGroupe(int idGroupe, string nom)
    {
        return SQLiteLicenceHelper.RenameGroup(idGroupe, nom);
    }

    /// <summary>
    ///     Méthode pour supprimer le compte en base de données
    /// </summary>
    /// <param name="compte">Compte à supprimer en base de données</param>
    /// <return>Le résultat de l'opération.</return>
    public Task<RetourAvecErreur> SupprimerCompteAsync(CompteDTO compte)
    {
        return SQLiteLicenceHelper.SaveAccountAsync(compte);
    }

    /// <summary>
    ///     Méthode pour supprimer une licence CAL en base de données
    /// </summary>
    /// <param name="userId">Id de l'utilisateur</param>
    /// <param name="machine">Adresse IP du poste utilisateur</param>
    /// <param name="session">identifiant de session</param>
    /// <param name="isTSE">Flag indiquant si l'ajout de licence est fait pour les licences TSE ou non.</param>
    public Task<RetourAvecErreur> SupprimerSessionLicence(int userId, string machine, string session, bool isTSE)
    {
        return SQLiteLicenceHelper.RegisterLicenceAsync(userId, machine, session, isTSE);
    }

    /// <summary>
    ///     Méthode pour récupérer les ids des licences actives en cache.
    /// </summary>
    /// <returns>La liste des ids des licences.</returns>
    public Task<RetourAvecErreur<List<string>>> GetIdLicencesActives()
    {
        return SQLiteLicenceHelper.GetLicenceNamesAsync();
    }

    /// <summary>
    ///     Méthode pour synchroniser la version avec les licences.
    /// </summary>
    /// <param name="versionComplete">Version complete du serveur</param>
    /// <returns>Résultat de l'opération.</returns>
    public Task<RetourAvecErreur> SyncLicensesVersionAsync(string versionComplete)
    {
        return SQLiteLicenceHelper.LoadLicenceAsync(versionComplete);
    }

    /// <summary>
    ///     Méthode pour activer une licence embedded pour un groupe.
    /// </summary>
    /// <param name="idGroupe">Id de groupe dont la licence embedded doit être affectée.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur<EmbeddedLicenceDTO> ActiverEmbedded(int idGroupe)
    {
        var retour = SQLiteLicenceHelper.AddEmbeddedLicence(idGroupe);
        return !retour.IsOperationReussie
            ? retour.ToRetour<EmbeddedLicenceDTO>()
            : Create(retour.Retour!, true);
    }

    /// <summary>
    ///     Méthode pour modifier les licences embedded et ajouter ou retirer un membre d'un groupe.
    /// </summary>
    /// <param name="idsEmbeddeds">Id des licences qui vont être modifiées.</param>
    /// <param name="idGroupe">Id du groupe à affecter ou retirer aux licences.</param>
    /// <param name="isAjouter">Flag indiquant si la location est ajoutée ou retirée.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur ModifierAffectationGroupeEmbedded(List<int> idsEmbeddeds, int idGroupe, bool isAjouter)
    {
        return SQLiteLicenceHelper.SyncEmbeddedLicences(idsEmbeddeds, idGroupe, isAjouter);
    }

    /// <summary>
    ///     Méthode pour mettre à jour les licences embedded en base de données.
    /// </summary>
    /// <params name="sortie">Résultat de l'attribution des licences.</params>
    /// <param name="idCompte">Id du compte.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur<List<EmbeddedLicenceDTO>> MettreAJourLicencesEmbedded(SortieTraitementLicence sortie, int idCompte)
    {
        var retour = SQLiteLicenceHelper.ApplyLicenceChanges(sortie, idCompte);
        if (!retour.IsOperationReussie)
        {
            return retour.ToRetour<List<EmbeddedLicenceDTO>>();
        }

        List<EmbeddedLicenceDTO> list = new();
        foreach (EmbeddedEF embeddedEf in retour.Retour!)
        {
            EmbeddedLicenceDTO embedded = Create(embeddedEf, true);
            embedded.Groupe = embeddedEf.Group == null ? null : Create(embeddedEf.Group);
            list.Add(embedded);
        }

        return list;
    }

    /// <summary>
    ///     Méthode pour changer la date de fin d'évaluation.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur<DateTime> SetDateFinEvaluationEmbedded(int idCompte)
    {
        return SQLiteLicenceHelper.GetEvaluationEndDate2(idCompte);
    }

    /// <summary>
    ///     Méthode pour récupérer la date de fin d'évaluation.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur<DateTime?> GetDateFinEvaluationEmbedded(int idCompte)
    {
        return SQLiteLicenceHelper.GetLicenceEndDate(idCompte);
    }

    /// <summary>
    ///     Méthode pour récupérer le nombre de licences disponibles et le nombre de licences en tout.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur<NombreLicenceEmbedded> GetNombreLicencesEmbedded(int idCompte)
    {
        return SQLiteLicenceHelper.CountLicences(idCompte);
    }

    /// <summary>
    ///     Méthode pour récupérer le mot de passe crypté.
    /// </summary>
    /// <returns>Le résultat de l'opération.</returns>
    public RetourAvecErreur<string> GetPasswordAdministrationServeur()
    {
        return SQLiteLicenceHelper.GetBaseParameterValue();
    }

    /// <summary>
    ///     Méthode pour récupérer les projets sans compte en base de données.
    /// </summary>
    /// <returns>La liste des projets.</returns>
    public RetourAvecErreur<List<ProjectDTO>> GetProjectsWithoutAccount()
    {
        var retour = SQLiteLicenceHelper.GetUnassignedProjects();
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<ProjectDTO>>()
            : retour.Retour!.Select(ProjectEntityMapper.Create).ToList();
    }

    /// <summary>
    ///     Méthode pour associer un compte à un projet.
    /// </summary>
    /// <param name="idCompte">Id du compte</param>
    /// <param name="nomProjet">Nom du projet.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur<string> SetIdCompteAProjet(int idCompte, string nomProjet)
    {
        return SQLiteLicenceHelper.SetIdCompteAProjet(idCompte, nomProjet);
    }

    /// <summary>
    ///     Méthode pour enregistrer la configuration du proxy.
    /// </summary>
    /// <param name="configurationProxy">Configuration du proxy.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur SetConfigurationProxy(ConfigurationProxy configurationProxy)
    {
        return SQLiteLicenceHelper.SaveConfiguration(configurationProxy);
    }

    /// <summary>
    ///     Méthode pour modifier le projet en base de données.
    /// </summary>
    /// <param name="projet">Projet à modifier.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur ModifierSource(ProjectDTO projet)
    {
        return SQLiteLicenceHelper.UpdateProject(projet);
    }

    /// <summary>
    ///     Méthode pour récupérer les utilisateurs qui acceptent les mises à jours.
    /// </summary>
    /// <param name="idCompte">Id du compte</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur<List<UserLicenceDTO>> GetUsersCompteEligiblesAdmin(int idCompte)
    {
        var retour = SQLiteLicenceHelper.GetActiveUsersWithLicences(idCompte);
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<UserLicenceDTO>>()
            : retour.Retour!.Select(ProjectEntityMapper.Create).ToList();
    }

    /// <summary>
    ///     Méthode pour récupérer le chemin du projet.
    /// </summary>
    /// <param name="nomProjet">Nom du projet.</param>
    /// <returns>Le chemin du projet.</returns>
    public RetourAvecErreur<string> GetCheminDuProjet(string nomProjet)
    {
        return SQLiteLicenceHelper.GetCheminDuProjet(nomProjet);
    }

    /// <summary>
    ///     Méthode pour récupérer la liste des utilisateurs d'un compte en base de données.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <returns>La liste des utilisateurs.</returns>
    public RetourAvecErreur<List<UserLicenceDTO>> GetUtilisateursDuCompte(int idCompte)
    {
        var retour = SQLiteLicenceHelper.GetActiveUsersByAccount(idCompte);
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<UserLicenceDTO>>()
            : retour.Retour!.Select(ProjectEntityMapper.Create).ToList();
    }

    /// <summary>
    /// Méthode pour importer les utilisateurs à partir de leur Login, Nom, Prenom, Email.
    /// </summary>
    /// <param name="users">Les utilisateurs à ajouter</param>
    /// <returns>Résultat de l'opération avec la liste d'erreur à faire remonter pour un utilisateur.</returns>
    public Task<RetourAvecErreur<string>> ImporterUtilisateurs(List<UserDTO> users, bool isMettreAJourExistants)
    {
        return SQLiteLicenceHelper.SaveUsersAsync(users, isMettreAJourExistants);
    }

    /// <summary>
    ///     Méthode pour renommer le nom des groupes après synchronisation avec licencing
    /// </summary>
    /// <param name="idGroup">Identification du groupe</param>
    /// <param name="newName">Nouveau nom du groupe</param>
    /// <returns>Résultat de l'opération</returns>
    public RetourAvecErreur UpdateGroupName(string idGroup, string newName)
    {
        return SQLiteLicenceHelper.RenameGroupBySid(idGroup, newName);
    }

    /// <summary>
    ///     Méthode pour récupérer le clientSecret pour les embededs.
    /// </summary>
    /// <returns>Le clientSecret.</returns>
    public RetourAvecErreur<string> GetClientSecretEmbedded(int idCompte, string nomProjet)
    {
        return SQLiteLicenceHelper.GetClientSecretEmbedded(idCompte, nomProjet);
    }

    /// <summary>
    ///     Méthode de get d'un utilisateur en fonction de son id.
    /// </summary>
    /// <param name="idUser">Id de l'utilisateur voulut.</param>
    /// <returns>L'utilisateur récupéré. Null si non retrouvé.</returns>
    public RetourAvecErreur<UserLicenceDTO> GetUserById(int idUser)
    {
        var retourAvecErreur = SQLiteLicenceHelper.GetUserById(idUser);
        return !retourAvecErreur.IsOperationReussie
            ? retourAvecErreur.ToRetour<UserLicenceDTO>()
            : MapUser(retourAvecErreur.Retour!, false);
    }

    /// <summary>
    ///     Méthode pour récupérer la nom du compte en fonction de l'id.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <returns>Le nom du compte</returns>
    public RetourAvecErreur<string> GetNomCompteById(int idCompte)
    {
        return SQLiteLicenceHelper.GetCompteNameById(idCompte);
    }

    /// <summary>
    ///     Méthode pour récupérer la liste d'utilisateur d'un compte et ses groupes.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <returns>le resultat de l'opération</returns>
    public RetourAvecErreur<(List<UserLicenceDTO>, List<GroupeLicenceDTO>)> GetUsersEtGroupesDuCompte(int idCompte)
    {
        var retour = SQLiteLicenceHelper.LoadCompteUsersAndGroups(idCompte);
        if (!retour.IsOperationReussie)
        {
            return retour.ToRetour<(List<UserLicenceDTO>, List<GroupeLicenceDTO>)>();
        }

        var groupesSystemes = retour.Retour!.Item2.Select(ProjectEntityMapper.Create).ToList();

        var users = new List<UserLicenceDTO>();
        foreach (var userEf in retour.Retour.Item1)
        {
            var useLicence = MapUser(userEf, false);
            foreach (var groupEf in userEf.GroupsEF)
            {
                var groupeSysteme = groupesSystemes.FirstOrDefault(g => g.Id == groupEf.Id);
                if (groupeSysteme != null)
                {
                    useLicence.Groupes.Add(groupeSysteme);
                }
            }

            users.Add(useLicence);
        }

        return (users, groupesSystemes);
    }

    /// <summary>
    ///     Méthode pour récupérer le compte et un client ayant un projet donné.
    /// </summary>
    /// <param name="clientId">Nom du projet.</param>
    /// <returns>Le compte et le client si il est trouvé.</returns>
    public RetourAvecErreur<InfoAccountEmbedded> GetAccountEmbedded(string clientId)
    {
        var retour = SQLiteLicenceHelper.GetAccountByClientId(clientId);
        return retour.IsOperationReussie ? new RetourAvecErreur<InfoAccountEmbedded>(retour.Retour!.Value) : retour.ToRetour<InfoAccountEmbedded>();
    }

    /// <summary>
    ///     Méthode pour récupérer le nombre d'accès autorisé.
    /// </summary>
    /// <param name="idAccount">Id du compte.</param>
    /// <returns>Le nombre d'accès autorisé utilisé et total.</returns>
    public RetourAvecErreur<NombreAccesAutorisedEmbedded> GetAccesEmbeddedAutorised(int idAccount)
    {
        return SQLiteLicenceHelper.CountAuthorizedAccess(idAccount);
    }

    /// <summary>
    ///     Méthode pour récupérer le compte et un client ayant un projet donné.
    /// </summary>
    /// <param name="clientId">ClientId du projet à chercher.</param>
    /// <returns>Le compte et le client si il est trouvé.</returns>
    public RetourAvecErreur<InfoProjetEmbedded> GetProjetEmbedded(string clientId)
    {
        var retour = SQLiteLicenceHelper.GetProjectByClientId(clientId);
        return retour.IsOperationReussie ? new RetourAvecErreur<InfoProjetEmbedded>(retour.Retour!.Value) : retour.ToRetour<InfoProjetEmbedded>();
    }

    /// <summary>
    ///     Méthode pour récupérer le compte en base de données en fonction du nom du projet.
    /// </summary>
    /// <param name="nomProjet">Nom du projet.</param>
    /// <returns>L'information du compte récupérée.</returns>
    public RetourAvecErreur<InfoCompteDTO> GetCompteByProjet(string nomProjet)
    {
        var retour = SQLiteLicenceHelper.GetCompteByProjet(nomProjet);
        return !retour.IsOperationReussie
            ? retour.ToRetour<InfoCompteDTO>()
            : new InfoCompteDTO(retour.Retour!.NomCompte,
                                retour.Retour.Id,
                                retour.Retour.CleLicence,
                                retour.Retour.Edition,
                                retour.Retour.IdentityProvider.ToConfigurationIdentityProvider(),
                                retour.Retour.IsSynchroAuto);
    }

    /// <summary>
    ///     Méthode pour récupérer les projets en base de données.
    /// </summary>
    /// <returns>L'information des projets récupérée.</returns>
    public RetourAvecErreur<List<ProjectDTO>> GetProjects()
    {
        var retour = SQLiteLicenceHelper.GetProjects();
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<ProjectDTO>>()
            : retour.Retour!.Select(ProjectEntityMapper.Create).ToList();
    }

    /// <summary>
    ///     Méthode pour enregistrer le projet en base de données.
    /// </summary>
    /// <param name="projet">Projet à enregistrer.</param>
    /// <returns>Le Projet ajouté.</returns>
    public RetourAvecErreur<ProjectDTO> EnregistrerSource(ProjectDTO projet)
    {
        var retour = SQLiteLicenceHelper.AddProject(projet);
        return !retour.IsOperationReussie
            ? retour.ToRetour<ProjectDTO>()
            : ProjectEntityMapper.Create(retour.Retour!);
    }

    /// <summary>
    ///     Méthode pour supprimer le projet en base de données.
    /// </summary>
    /// <param name="nom">Nom du projet.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur SupprimerSource(string nom)
    {
        return SQLiteLicenceHelper.SupprimerSource(nom);
    }

    /// <summary>
    ///     Méthode pour ajouter les projets en base de données.
    /// </summary>
    /// <param name="projects">Liste des projets.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur AjouterProjets(List<ProjectDTO> projects)
    {
        return SQLiteLicenceHelper.SaveProduitProject(projects);
    }

    /// <summary>
    ///     Méthode pour récupérer la liste des utilisateurs du compte, la valeur de IsActif, et le nom du compte.
    /// </summary>
    /// <param name="idCompte">Id du compte.</param>
    /// <returns>La liste des utilisateurs et si oui ou non c'est une migration.</returns>
    public RetourAvecErreur<(List<UtilisateurLicenceMigration>, bool)> GetUtilisateurLicenceMigration(int idCompte)
    {
        return SQLiteLicenceHelper.LoadMigrationUsers(idCompte);
    }

    /// <summary>
    ///     Méthode pour enregistrer la liste des utilisateurs de la migration.
    /// </summary>
    /// <param name="usersLicence">Liste des utilisateurs migrés.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur EnregistrerUtilisateurLicenceMigred(IEnumerable<UtilisateurLicenceMigration> usersLicence)
    {
        return SQLiteLicenceHelper.ImportMigratedUsers(usersLicence);
    }

    /// <summary>
    ///     Méthode pour récupérer les utilisateurs et non utilisateurs du compte ainsi que les groupes associés.
    /// </summary>
    /// <param name="idAccount">Id du compte.</param>
    /// <returns>La liste des utilisateurs et des non utilisateurs.</returns>
    public RetourAvecErreur<List<UserLicenceDTO>> GetUserAndGroupLicenceByAccountId(int idAccount)
    {
        var retour = SQLiteLicenceHelper.GetUsersByAccountId(idAccount);
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<UserLicenceDTO>>()
            : retour.Retour!.Select(ProjectEntityMapper.Create).ToList();
    }

    /// <summary>
    ///     Méthode pour obtenir le numéro de série serveur.
    /// </summary>
    /// <returns>Le numéro de série serveur.</returns>
    public RetourAvecErreur<string> GetSerialServer()
    {
        return SQLiteLicenceHelper.GetStoredParameterValue();
    }

    /// <summary>
    ///     Méthode pour récupérer la liste des utilisateurs actifs.
    /// </summary>
    /// <returns>Liste des utilisateurs du serveur.</returns>
    public RetourAvecErreur<List<UserLicenceDTO>> GetUsersActif()
    {
        var retour = SQLiteLicenceHelper.GetUsersWithLicences();
        return !retour.IsOperationReussie
            ? retour.ToRetour<List<UserLicenceDTO>>()
            : retour.Retour!.Select(ProjectEntityMapper.Create).ToList();
    }

    /// <summary>
    ///     Méthode pour synchroniser les licences.
    /// </summary>
    /// <param name="cleLicence">Clé de licence.</param>
    /// <param name="idsLicenceToDelete">Licence a venir retirer de l'utilisateur.</param>
    /// <param name="affectation">Licence a venir ajouter à l'utilisateur.</param>
    /// <returns>Résultat de l'opération.</returns>
    public RetourAvecErreur SynchroniserLicences(string cleLicence,List<string> idsLicenceToDelete, List<SortieAttributionLicence> affectation)
    {
        return SQLiteLicenceHelper.SynchroniserLicences( cleLicence,idsLicenceToDelete, affectation);
    }

    /// <summary>
    ///     Méthode pour obtenir le nombre d'utilisateurs actifs.
    /// </summary>
    /// <returns>Le nombre d'utilisateurs actif.</returns>
    public RetourAvecErreur<int> GetCountUsersActif()
    {
        return SQLiteLicenceHelper.CountUsersWithLicences();
    }

    /// <summary>
    ///     Méthode permettant de modifier le mot de passe crypté.
    /// </summary>
    /// <param name="passwordCrypted">Mot de passe crypté.</param>
    /// <returns>Le résultat de l'opération.</returns>
    public RetourAvecErreur SetPasswordAdministrationServeur(string passwordCrypted)
    {
        return SQLiteLicenceHelper.SetBaseParameterValue(passwordCrypted);
    }

    /// <summary>
    ///     Methode qui permet d'indiquer si le serveur est installé en version NFR.
    /// </summary>
    /// <returns>Le résultat de l'opération.</returns>
    public RetourAvecErreur SetIsNFR(bool value)
    {
        return SQLiteLicenceHelper.SetIsNFR(value);
    }

    /// <summary>
    ///     Méthode pour initialiser la base de données
    /// </summary>
    public RetourAvecErreur InitialiserBase()
    {
        try
        {
            SQLiteLicenceHelper.InitializeDatabase();
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    ///     Méthode pour tester l'état de la base de données
    /// </summary>
    public RetourAvecErreur VerifierEtatBase()
    {
        try
        {
            SQLiteLicenceHelper.VerifierEtatBase(string.Empty);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    ///     Méthode pour tester l'état de la base de données
    /// </summary>
    /// <param name="path">Chemin de la base de données.</param>
    public RetourAvecErreur VerifierEtatBase(string path)
    {
        try
        {
            SQLiteLicenceHelper.VerifierEtatBase(path);
            return RetourAvecErreur.OperationReussie;
        }
        catch (Exception ex)
        {
            Journal.EcrireException(ex);
            return new RetourAvecErreur(ex);
        }
    }

    /// <summary>
    ///     Méthode pour fermer les connexions au projet.
    /// </summary>
    /// <returns> retour.</returns>
    public RetourAvecErreur FermerConnexion()
    {
        return RetourAvecErreur.OperationReussie;
    }

    /// <summary>
    ///     Méthode pour vider les caches du projet.
    /// </summary>
    /// <param name="nomProjet">Nom du projet</param>
    public Task<RetourAvecErreur> ViderCacheProjetAsync(string nomProjet)
    {
        return Task.FromResult(RetourAvecErreur.OperationReussie);
    }

    /// <summary>
    ///     Méthode pour récupérer l'openId.
    /// </summary>
    public RetourAvecErreur<MyOpenId> GetOpenId()
    {
        try
        {
            return SQLiteLicenceHelper.GetLicenceOpenId();
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur<MyOpenId>(ex);
        }
    }

    /// <summary>
    ///     Méthode pour récupérer un utilisateur par son sid.
    /// </summary>
    /// <param name="sid">Sid de l'utilisateur.</param>
    /// <returns>L'utilisateur récupéré. Null si non retrouvé.</returns>
    public RetourAvecErreur<UserLicenceDTO> GetUserBySid(string sid)
    {
        try
        {
            var retourAvecErreur = SQLiteLicenceHelper.FindUserBySid(sid);
            return !retourAvecErreur.TryGetRetour(out var userEF)
                       ? retourAvecErreur.ToRetour<UserLicenceDTO>()
                       : MapUser(userEF, false);
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur<UserLicenceDTO>(ex);
        }
    }

    /// <summary>
    ///     Methode pour purger les projets a null
    /// </summary>
    public RetourAvecErreur PurgerAccountProjectNull()
    {
        try
        {
            return SQLiteLicenceHelper.RemoveOrphanProjects();
        }
        catch (Exception ex)
        {
            return new RetourAvecErreur(ex);
        }
    }



    /// <summary>
    ///     Méthode statique pour Create un objet DTO avec les informations d'un compte.
    /// </summary>
    /// <param name="a">Compte a transformer.</param>
    /// <returns>Objet DTO.</returns>
    private static CompteDTO Create(CompteEF a)
    {
        return new CompteDTO(a.Id,
                                  a.CleLicence,
                                  a.NomCompte,
                                  a.Edition,
                                  a.IdentityProvider.ToConfigurationIdentityProvider(),
                                  a.IsSynchroAuto);
    }

    private static CompteSystemeDTO CreateInfoAccountFromAccount(CompteEF a)
    {
        CompteSystemeDTO compteDTO = new(a.Id,
                                               a.CleLicence,
                                               a.NomCompte,
                                               a.Edition,
                                               a.IdentityProvider.ToConfigurationIdentityProvider(),
                                               a.IsSynchroAuto);
        foreach (UserEF user in a.UsersEF)
        {
            compteDTO.Users.Add(MapUser(user, true));
        }

        foreach (var groupeEF in a.GroupesEF)
        {
            compteDTO.Groups.Add(Create(groupeEF));
        }

        SynchroniserRattachements(a.UsersEF, compteDTO.Users, a.GroupesEF, compteDTO.Groups);
        foreach (var embeddedEf in a.EmbeddedsEF)
        {
            var embeddedDTO = Create(embeddedEf, true);
            embeddedDTO.Groupe = compteDTO.Groups.FirstOrDefault(g => g.Id == embeddedEf.IdGroup);
            compteDTO.Embeddeds.Add(embeddedDTO);
        }

        return compteDTO;
    }
    
     private static void SynchroniserRattachements(IEnumerable<UserEF> usersEF, IReadOnlyList<UserLicenceDTO> users, IEnumerable<GroupEF> groups,
                                                  IReadOnlyList<GroupeLicenceDTO> groupesSystemes)
    {
        foreach (var userEF in usersEF)
        {
            var userLicence = users.First(d => d.Id == userEF.Id);
            var groupsAssocies = userEF.GroupsEF
                                       .Select(g => groupesSystemes.First(d => d.Id == g.Id))
                                       .Where(g => g != null);
            
            // A mettre un par un sinon cela remplace la référence dans la liste des groupes du client d'IdentityEditor
            // et donc celui-ci ne voit plus le rajout du groupe est demande tout le cache en recherchant.
            userLicence.Groupes.AddRange(groupsAssocies);
        }

        foreach (var groupEF in groups)
        {
            var groupeSystemeLicence = groupesSystemes.First(d => d.Id == groupEF.Id);
            var usersAssocies = groupEF.UsersEF
                                       .Select(o => users.First(d => d.Id == o.Id))
                                       .Where(g => g != null);

            // A mettre un par un sinon cela remplace la référence dans la liste des users du client d'IdentityEditor et donc celui-ci 
            // ne voit plus le rajout du users pour un groupe.
            groupeSystemeLicence.Users.AddRange(usersAssocies);
        }
    }

    internal static GroupeLicenceDTO Create(GroupEF a)
    {
        GroupeLicenceDTO dto = new()
                               {
                                   Id = a.Id,
                                   Nom = a.Name,
                                   IsAD = a.IsAD,
                                   Sid = a.SID
                               };
        foreach (var category in a.Categories)
        {
            var categorieGroupeLicenceDTO = new CategorieGroupeLicenceDTO
                                            {
                                                IsLocatif = category.IsRent,
                                                Type = category.TypeLicence,
                                                Inside = category.Inside,
                                                CleEditeurInside = category.CleEditeurInside,
                                                NomEditeurInside = category.NomEditeurInside
                                            };
            dto.Categories.Add(categorieGroupeLicenceDTO);
        }

        return dto;
    }

    /// <summary>
    ///     Méthode statique pour Create un objet DTO avec les informations d'un utilisateur.
    /// </summary>
    /// <param name="a">Utilisateur a transformer.</param>
    /// <returns>Objet DTO.</returns>
    internal static UserLicenceDTO MapUser(UserEF a, bool isWithInactive)
    {
        UserLicenceDTO dto = new()
                             {
                                 Id = a.Id,
                                 IdCompte = a.IdCompte,
                                 Login = a.Login,
                                 Nom = a.LastName,
                                 Prenom = a.FirstName,
                                 Email = a.Email,
                                 IsAD = a.IsAD,
                                 IsActive = a.IsActive,
                                 EndEvaluationDate = a.EndEvaluationDate,
                                 IsLocked = a.IsLocked,
                                 IsProjectCreator = a.IsProjectCreator,
                                 MotDePasseCrypted = a.MotDePasseCrypted,
                                 Sid = a.Sid
                             };
        foreach (var licence in from licence in a.Licences
                                where isWithInactive || licence.IsActive()
                                select licence)
        {
            var categorieUserLicenceDTO = new CategorieUserLicenceDTO
                                          {
                                              IdLicence = licence.IdLicence,
                                              Type = licence.Category.TypeLicence,
                                              IsLocatif = licence.Category.IsRent,
                                              Inside = licence.Category.Inside,
                                              CleEditeurInside = licence.Category.CleEditeurInside,
                                              NomEditeurInside = licence.Category.NomEditeurInside
                                          };
            dto.Categories.Add(categorieUserLicenceDTO);
        }

        dto.Sessions.AddRange(a.Sessions.Select(ProjectEntityMapper.Create));
        return dto;
    }
    
     private static EmbeddedLicenceDTO Create(EmbeddedEF a, bool isWithInactive)
     {
         EmbeddedLicenceDTO dto = new()
                                  {
                                      Id = a.Id,
                                      AccountId = a.IdCompte
                                  };
         if (a.Licence != null)
         {
             if (isWithInactive || LicenceHelper.IsActive(a.Licence))
             {
                 if (a.Licence.Category.IsRent)
                 {
                     if (a.Licence.Category.TypeLicence == EnumLicence.EmbeddedEditeur)
                     {
                         dto.IsEmbeddedRent = true;
                         dto.IdLicenceEmbeddedRent = a.Licence.IdLicence;
                     }
                 }
                 else
                 {
                     if (a.Licence.Category.TypeLicence == EnumLicence.EmbeddedEditeur)
                     {
                         dto.IsEmbedded = true;
                         dto.IdLicenceEmbedded = a.Licence.IdLicence;
                     }
                 }
             }
         }

         return dto;
     }

     /// <summary>
     /// Convert userDTO to UserEF
     /// </summary>
     /// <param name="a">UserDTO</param>
     /// <returns>UserEF</returns>
     internal static UserEF ToUserEntity(UserDTO a, SerialContext serialContext)
     {
         UserEF userEF = new()
                              {
                                  IdCompte = a.IdCompte,
                                  Login = a.Login,
                                  FirstName = a.Prenom,
                                  LastName = a.Nom,
                                  Email = a.Email,
                                  MotDePasseCrypted = string.IsNullOrEmpty(a.MotDePasseCrypted) ? MyDES.Crypter(string.Empty, a.Login) : a.MotDePasseCrypted,
                                  IsProjectCreator = a.IsProjectCreator.GetValueOrDefault(),
                                  IsAD =  a.IsAD.GetValueOrDefault(),
                                  Sid = a.Sid,
                                  IsActive = a.IsActif.GetValueOrDefault()
                              };

         foreach (CategorieUserDTO categorie in a.Categories)
         {
             userEF.GroupsEF.Add(SQLiteLicenceHelper.FindOrCreateGroup(categorie.Type, a.IdCompte, serialContext, categorie.IsRent, categorie.Inside, categorie.CleEditeurInside));
         }

         return userEF;
     }


    #endregion

    #region Implement IDisposable

    /// <summary>
    /// Dispose persistance layer
    /// </summary>
    public void Dispose()
    {

    }

    #endregion
}
