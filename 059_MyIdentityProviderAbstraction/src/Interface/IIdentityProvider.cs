using System.Collections.Generic;
using System.Threading.Tasks;
using MyException.FW.Classe;
using MyIdentityProvider.Abstraction.Classe;

namespace MyIdentityProvider.Abstraction.Interface
{
    /// <summary>
    /// Contract that each directory provider implements. Lookups return a wrapper that carries
    /// either the value or the error, so callers read the error from the result rather than
    /// catching an exception.
    /// </summary>
    public interface IIdentityProvider
    {
        #region Gestion Connexion

        /// <summary>
        /// Testeur de connexion
        /// </summary>
        public RetourAvecErreur TesterConnexion();

        #endregion

        #region Recuperation d'info

        /// <summary>
        /// Récupérer la liste des sid des utilisateurs ayant le groupe en primary group
        /// </summary>
        /// <param name="sid">Identifiant du groupe</param>
        /// <returns>La liste des SID s'ils existent</returns>
        public RetourAvecErreurIdentityProvider<List<string>> GetSidUtilisateursFromGroupeBySid(string sid);

        /// <summary>
        /// Obtenir les informations de l'utilisateur via son Sid
        /// </summary>
        /// <param name="sid">Sid d'un utilisateur</param>
        /// <param name="isRecupererGroupes">Inclure les groupes de l'utilisateur recherché</param>
        /// <param name="isChargementHorsCache">Si non chargé déjà dans le cache, autoriser le chargement hors cache de l'utilisateur</param>
        /// <param name="isChargerGroupesParents">Si les groupes retournés doivent inclure les groupes parents</param>
        /// <returns>Un objet associé</returns>
        public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurBySid(string sid,
            bool isRecupererGroupes,
            bool isChargementHorsCache = false,
            bool isChargerGroupesParents = false);

        /// <summary>
        /// Obtenir les informations d'un groupe via son nom
        /// </summary>
        /// <param name="nomGroupe">Nom du groupe</param>
        /// <returns>Un objet associé</returns>
        public RetourAvecErreurIdentityProvider<InfoGroupeIdentityProvider> GetInfoGroupeBySid(string nomGroupe);

        /// <summary>
        /// Obtenir les informations d'un utilisateur par son login
        /// </summary>
        /// <param name="nomUtilisateur">Nom d'utilisateur Login</param>
        /// <param name="isRecupererGroupes">Inclure les groupes de l'utilisateur recherché</param>
        /// <param name="isChargerGroupesParents">Si les groupes retournés doivent inclure les groupes parents</param>
        /// <returns>Un objet associé</returns>
        public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByNom(string nomUtilisateur, bool isRecupererGroupes, bool isChargerGroupesParents = false);

        /// <summary>
        /// Obtenir les informations des utilisateurs via un text de recherche
        /// La recherche se fait sur le GivenName, le SamaAccountName, l'Email et le DisplayName
        /// </summary>
        /// <param name="recherche">Text de recherche</param>
        /// <param name="isRecupererGroupes">Inclure les groupes des utilisateurs recherché</param>
        /// <returns>Des objets associés</returns>
        public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySearch(string recherche,
            bool isRecupererGroupes);

        /// <summary>
        /// Obtenir les informations des utilisateurs via un text de recherche
        /// La recherche se fait sur le mail qui peut retourner plusieurs utilisateurs
        /// </summary>
        /// <param name="email">Text de recherche</param>
        /// <param name="retournerUniquementPremierResultat">Lancer uniquement une recherche sur l'email pour retourner le premier resultat</param>
        /// <returns>Des objets associés</returns>
        public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursByEmail(string email,
            bool retournerUniquementPremierResultat);

        /// <summary>
        /// Obtenir les utilisateurs liés aux sid fournis
        /// </summary>
        /// <param name="sidsUtilisateurs">Liste des sid d'utilisateurs</param>
        public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetInfosUtilisateursBySids(IList<string> sidsUtilisateurs);

        /// <summary>
        /// Obtenir les informations des groupes via un text de recherche
        /// La recherche se fait sur le GivenName, le SamaAccountName, l'Email et le DisplayName
        /// </summary>
        /// <param name="recherche">Text de recherche</param>
        /// <returns>Des objets associés</returns>
        public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetInfosGroupesBySearch(string recherche);

        /// <summary>
        /// Obtenir tous les groupes
        /// </summary>
        /// <returns>Des objets associés</returns>
        public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetAllGroupes();

        /// <summary>
        /// Obtenir les groupes correspondant aux noms fournis
        /// </summary>
        /// <param name="groupNames">Noms des groupes recherchés</param>
        /// <returns>La collection des groupes</returns>
        public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetGroupesByNoms(List<string> groupNames);

        /// <summary>
        /// Returns the groups that match the given sids. The list may be null or empty, and each
        /// sid may match no group, so the result can hold fewer groups than sids were passed.
        /// </summary>
        public RetourAvecErreurIdentityProvider<List<InfoGroupeIdentityProvider>> GetGroupesBySids(IList<string> sidsGroupes);

        /// <summary>
        /// Obtenir les utilisateurs liés aux groupes (Aussi bien les utilisateurs Primary que Member of)
        /// </summary>
        /// <param name="sidGroupe">Le code sid du groupe</param>
        /// <param name="getOnlyIsActive">Si true, ne retournera que les utilisateurs actifs</param>
        /// <returns>Une liste des utilisateurs appartenant à ce groupe</returns>
        public RetourAvecErreurIdentityProvider<List<InfoUtilisateurIdentityProvider>> GetUtilisateursDuGroupe(string sidGroupe, bool getOnlyIsActive);

        #endregion

        #region V2

        /// <summary>
        /// Obtenir les informations de l'utilisateur via son login
        /// </summary>
        /// <param name="login">Login de l'utilisateur</param>
        /// <param name="isChargementHorsCacheAutorise">Permet de charger l'utilisateur s'il n'est pas chargé dans le cache</param>
        /// <param name="isChargerGroupesParents">Si les groupes retournés doivent inclure les groupes parents</param>
        /// <returns>Un objet associé</returns>
        public RetourAvecErreurIdentityProvider<InfoUtilisateurIdentityProvider> GetInfoUtilisateurByLogin(string login,
            bool isChargementHorsCacheAutorise = false,
            bool isChargerGroupesParents = false);

        /// <summary>
        /// Vérifier l'existence des utilisateurs à partir de leur login
        /// </summary>
        /// <param name="logins">Liste de logins à vérifier</param>
        /// <returns>Liste des logins erronés</returns>
        public RetourAvecListErreur VerifierExistenceUtilisateurs(List<string> logins);

        /// <summary>
        /// Vérifier l'existence des groupes à partir de leur noms
        /// </summary>
        /// <param name="groupNames">Liste de noms de groupes à vérifier</param>
        /// <returns>Liste des noms Erronés</returns>
        public RetourAvecListErreur VerifierExistenceGroupes(List<string> groupNames);

        /// <summary>
        /// Verifier le mot de passe pour un compte AD
        /// </summary>
        /// <param name="login">Login de l'utilisateur</param>
        /// <param name="passwordCrypted">Mot de passe crypté</param>
        /// <param name="sel">Sel de cryptage du mot de passe</param>
        /// <param name="isVerifierChargementCache">Autoriser le chargement du cache pour le client</param>
        public RetourAvecErreurIdentityProvider<bool> VerifierMotDePasse(string login, string passwordCrypted, string sel, bool isVerifierChargementCache);

        /// <summary>
        /// Charger le cache des identités fournis
        /// </summary>
        /// <returns>Retour succes ou erreur en charge du chargement du cache</returns>
        public Task<RetourAvecErreur> ChargerCacheIdentityProviderAsync();

        /// <summary>
        /// Obtenir les informations du chargement du cache
        /// </summary>
        public RetourAvecErreur<InfoChargementCacheIdentityProvider> GetInfoChargementCacheIdentityProvider();

        #endregion
    }
}
