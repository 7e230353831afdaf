namespace MyIdentity.BI.MyEnum;

/// <summary>
/// ENUM des erreurs lors de de la récupérationsur la validité des licences utilisateurs lors de l'authentification
/// </summary>
public enum EnumErreurLicence
{
    /// <summary>
    /// Modification réussie
    /// </summary>
    Reussie,
    /// <summary>
    /// Le login et le mot de passe envoyés pour le rechargement de session sont incorrects (ce devrait pas arriver car déjà verifier dans le server cyritia)
    /// </summary>
    LoginMdpIncorrect,
    /// <summary>
    /// La personne ne possède aucune clé de licence
    /// </summary>
    PasDeCleLicence,
    /// <summary>
    /// Le mail du login envoyé n'a pas été trouvé quand on demande l'accès au service Identification
    /// </summary>
    EmailPasRetrouve,
    /// <summary>
    /// Le service des identification n'a pas été trouvé quand on demande l'accès au service Identification
    /// </summary>
    ServeurIndisponible,
    /// <summary>
    /// Les licences sont bloqués par le client
    /// </summary>
    LicenceBloqued,
    /// <summary>
    /// les licences sont toutes utilisés et il veut accèder à un nouveau projet
    /// </summary>
    LicenceDejaUtilised,
    /// <summary>
    /// Le nombre de session est atteint
    /// </summary>
    TouteSessionOccupe,
    /// <summary>
    /// cas d'erreur sur les exceptions où on récupère un statut d'erreur 505 (pour les activations de licences, machines)
    /// </summary>
    Exception,
    /// <summary>
    /// problème de version de fichier
    /// </summary>
    ProblemeVersion,
    /// <summary>
    /// Erreur de vrification
    /// </summary>
    ErreurVersion,
    /// <summary>
    /// <example>
    ///  Erreur de version du server -  Cyritia v3.x.x
    /// doit
    ///  Pour des raison de sécurité (corruption, anti chargement des faux rapports MD), la compatibilité entre le Product Cyritia v3.x.x et les Viewers est obligatoire.
    ///  La version du Viewer doit être supérieure ou égal à 3.x.x
    /// </example>
    /// </summary>
    ErreurVersionServeur,
    /// <summary>
    /// L'utilisateur ne possède pas le droit de modifier ou de créer le produit
    /// </summary>
    DroitProduit,
    /// <summary>
    /// L'utilisateur ne pssède pas le droit de créer une licence de type viewer depuis le site center
    /// </summary>
    LicenceViewer,
    /// <summary>
    /// L'Identity provider n'est pas accessible
    /// </summary>
    IdpNonAccessible,
    /// <summary>
    /// Le login n'existe en base de donnees et/ou dans l'AD
    /// </summary>
    LoginInconnu,
    /// <summary>
    /// Le nom du serveur d'identité est autre que localhost et la licence est de type NFR
    /// </summary>
    ServeurNfrQueLocalhost,
    /// <summary>
    /// Licence interdite par l'admin (21.2.22)
    /// </summary>
    LicenceInactive,
    /// <summary>
    /// Le nombre de projets actifs pour le compte est atteint pour les licences de type Starter (21.2.22)
    /// </summary>
    LimiteProjetsDepassee,
    /// <summary>
    /// Le compte n'est pas présent dans le serveur d'identité
    /// </summary>
    CompteIncorrect,
    /// <summary>
    /// le serveur de licence flexNet est innaccessible
    /// </summary>
    ServeurLicenceInaccessible,

    /// <summary>
    /// La synchronisation de l'utilisateur avec le fournisseur d'identité a échoué (057 Authentification)
    /// </summary>
    ErreurSynchronisation,
    // named by the sign-in server (093)
    AttenteTokenLogin,
    LicenceLectureBuilder,
    UtilisateurDesactive,
    LicencesUtilisateurExpirees,
    LicencesUtilisateurPresqueExpirees,
    LicenceAConsommationDepassee
}
