using MyException.FW.Classe;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEnum;
using MyIdentity.BI.Service;
using MyKernel.BI.Classe;

namespace MyIdentity.BI.Interface;

/// <summary>
/// Interface des service de communication avec le serveur d'identité
/// </summary>
public interface IAuthentificationSimple
{
    /// <summary>
    /// Initialisation 
    /// </summary>
    RetourAvecErreur Initialiser(CancellationToken cancelToken);

    /// <summary>
    /// Version de l'application
    /// </summary>
    string GetVersion();

    /// <summary>
    /// Multi compte ?
    /// </summary>
    RetourAvecErreur<bool> IsMultiCompte();

    /// <summary>
    /// Récupère le nom du compte.
    /// </summary>
    RetourAvecErreur<string> GetNomCompte();

    /// <summary>
    /// Récupération des infos d'un compte
    /// </summary>
    RetourAvecErreur<InfoCompteDTO> GetInfoCompte(string nomCompte, string login);

    /// <summary>
    /// Récupération des infos Licence d'un user du Serveur d'Identité
    /// </summary>
    /// <param name="nomCompte">Le nom du site sur le Serveur d'Identité</param>
    /// <param name="login">Le login du user</param>
    /// <remarks>Si on est sous CENTER et que le compte a été supprimé. Un message trace soit levé</remarks>
    RetourAvecErreur<InfoUserLicenceDTO> GetInfoUserLicence(string nomCompte, string login, bool isChargementIdPHorsCacheAutorise = false);

    /// <summary>
    /// Validation de la compatibilité serveur + licence
    /// </summary>
    /// <param name="jeton">Le jeton de la session</param>
    /// <param name="nomServeur">le nom du serveur (REST ou Central)</param>
    RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Jeton jeton, string nomServeur);

    /// <summary>
    /// Validation de la compatibilité serveur + licence
    /// </summary>
    /// <param name="jeton">Le jeton de la session</param>
    /// <param name="nomServeur">le nom du serveur (REST ou Central)</param>
    RetourAvecErreurEtWarning ValiderCompatibiliteVersion(Jeton jeton, string nomServeur, CancellationToken cancelToken);

    /// <summary>
    /// Authentification legacy
    /// </summary>
    /// <param name="login">Le login du user</param>
    /// <param name="motDePassCrypted">Le mot de passe crypté</param>
    /// <param name="jeton">Jeton de la session</param>
    /// <param name="nomServeur">le nom du serveur (REST ou Central ou autre)</param>
    /// <param name="isPourConnexion">La méthode si elle est appelée lors d'une connexion (et non pour la mise à jour des jetons)</param>
    /// <returns></returns>
    RetourAvecErreurEtWarning AuthentifierLegacy(string login, string motDePassCrypted, Jeton jeton, string nomServeur,
        bool isPourConnexion);

    /// <summary>
    /// Authentification 
    /// </summary>
    /// <param name="compte">Le compte à sélectionner</param>
    /// <param name="login">Le login du user</param>
    /// <param name="motDePasseCrypted">Le mot de passe crypté</param>
    /// <param name="isDroitProduitCreation">A le droit de créer des projets et des produits</param>
    /// <param name="jeton">Le jeton de session</param>
    /// <param name="isTestPassword">Le mot de passe sert juste à valider le login (vérifier la reconnexion a réussi)</param>
    /// <param name="isVerifierDroitProjet">3.6.106. L'utilisateur doit t il avoir un droit sur le projet pour se connecter </param>
    /// <param name="isVerifierSession">3.6.106. Vérification des sessions de connexion </param>
    /// <param name="isAuthorizedInViewer">La connexion est-elle autorisée à partir du viewer (W2S)</param>
    RetourAvecErreur<Tuple<EnumErreurLicence, AuthUserDTO>> Authentifier(string compte, string login, string motDePasseCrypted,
        bool isDroitProduitCreation, Jeton jeton, bool isTestPassword, bool isVerifierDroitProjet, bool isVerifierSession, bool isAuthorizedInViewer);

    /// <summary>
    /// Récupère la liste des projets disponible pour l'utilisateur connecté (`login` dans le token).
    /// Si c'est un admin il peut voir tous les projets
    /// </summary>
    /// <remarks>
    /// Si c'est un utilisateur AD dont la license n'est pas disaponible ou expirée,
    /// la liste retournera les projets qu'il a le droit de voir.
    /// </remarks>
    Task<RetourAvecErreur<List<ProjetDTO>>> GetProjetsAsync();
    
    /// <summary>
    /// Récupère la liste des projets disponible pour l'utilisateur connecté (`login` dans le token).
    /// Si c'est un amdin il peut voir tous les projets
    /// </summary>
    /// <remarks>
    /// Si c'est un utilisateur AD dont la license n'est pas disaponible ou expirée,
    /// la liste retournera les projets qu'il a le droit de voir.
    /// </remarks>
    RetourAvecErreur<List<ProjetDTO>> GetProjets();

    /// <summary>
    /// Récupérer un compte avec seulement le nom du compte
    /// </summary>
    /// <param name="nomCompte">Le nom du site sur le Serveur d'Identité</param>
    RetourAvecErreur<InfoCompteDTO> GetCompteByName(string nomCompte);

    /// <summary>
    /// Ajout d'un nouveau projet distant - tout les projets non embedded
    /// </summary>
    RetourAvecErreur CreerProjetDistant(string nom, int idCompte);
    
    /// <summary>
    /// Ajout d'un nouveau projet distant - tout les projets non embedded
    /// </summary>
    /// <param name="nom">Le nom du projet</param>
    /// <param name="idCompte">Le ID du compte (celui auquel l'utilisateur courant est rattaché)</param>
    /// <param name="infosCreateur">Les infos du compte de l'utilisateur courant (avec la liste des projets du compte)</param>
    RetourAvecErreur CreerProjetDistantNew(string nom, int idCompte, InfoUserLicenceDTO infosCreateur);

    /// <summary>
    /// Vérifie si l'utilisateur peut créer un projet en consultant les notifications côté SID
    /// Retourne eNotificationStatus.Success si l'utilisateur peut créer un projet
    /// </summary>
    RetourAvecErreur TesterCreerProjetDistant();

    /// <summary>
    /// Récupération des informations du paramétrage du Center
    /// </summary>
    RetourAvecErreur<InfosCenterDTO> GetInfosCenter();

    /// <summary>
    /// Le client Center doit t il utiliser une iframe pour l'affichage des rapports (true par défaut)
    /// Sinon construction directe du lien
    /// </summary>
    RetourAvecErreur<bool> GetIsAutoriserIframeCenter();

    /// <summary>
    /// Génére un Id clinet pour un Projet Embedded et l'enregistre
    /// </summary>
    RetourAvecErreur<string> GenererEtGetClientIdEmbedded(int idCompte, string nomProjet);

    /// <summary>
    /// Génére un Secret clinet pour un Projet Embedded et l'enregistre
    /// </summary>
    /// <param name="isReinitialiser">Reinitialiser et ecraser la clé existante</param>
    RetourAvecErreur<string> GenererEtGetClientSecretEmbedded(int idCompte, string nomProjet, bool isReinitialiser);

    /// <summary>
    /// Retourne seulement le Secret clinet pour un Projet Embedded sans le regénérer
    /// </summary>
    RetourAvecErreur<string> GetClientSecretEmbedded(int idCompte, string nomProjet);

    /// <summary>
    /// Retourne la liste des extensions associées à un projet
    /// </summary>
    /// <param name="nomProjet">Le projet en question</param>
    RetourAvecErreur<List<ExtensionDTO>> GetExtensions(string nomProjet);

    /// <summary>
    /// Vérifie la clé produit d'une extension
    /// </summary>
    /// <param name="cleProduit">La clé produit à vérifier</param>
    RetourAvecErreur<SortieVerifCleProduitExtensions> VerifierCleProduit(string cleProduit);

    /// <summary>
    /// Exporter les infos d'une extension
    /// </summary>
    RetourAvecErreur<SortieCheckExtensionExport> ExporterInfosExtension(EntreeCheckExtensionExport export);

    /// <summary>
    /// Déconnexion
    /// </summary>
    void Deconnecter();

    /// <summary>
    /// Fonction de changement de mot de passe
    /// </summary>
    /// <param name="idCompte">L'id du compte (peut etre null pour ident locale)</param>
    /// <param name="loginUser">Login de l'utilisateur</param>
    /// <param name="nouveauMotDePasse">Le nouveau mot de passe en clair</param>
    RetourAvecErreur ModifierMotDePasse(int idCompte, string loginUser, string nouveauMotDePasse);

    /// <summary>
    /// La licence est elle de type NFR (Not For Resale)
    /// </summary>
    RetourAvecErreur<bool> GetIsNFR();

    /// <summary>
    /// Liste des projets pour lesquels il n'y a aucun administrateur.
    /// </summary>
    RetourAvecErreur<List<string>> GetProjetsSansAdmin(int idCompte);

    /// <summary>
    /// Applique la liste des administrateurs sur le projet avec la bonne casse.
    /// </summary>
    RetourAvecErreur DefinirAdminsProjet(string nomProjet, List<UserLicenceDTO> admins, int accountId);

    /// <summary>
    /// Liste des utilisateurs éligibles au role d'administrateur.
    /// </summary>
    RetourAvecErreur<List<UserLicenceDTO>> GetUsersCompteEligiblesAdmin(int idCompte);
}
