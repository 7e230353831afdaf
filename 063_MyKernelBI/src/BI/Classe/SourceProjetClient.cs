using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Attribut;
using MyKernel.BI.BI.Interface;
using MyKernel.BI.Service.Persistance.Interface;
using MyKernel.BI.Securite.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using System.Collections.Generic;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using MyException.FW.Interface;
using MyKernel.BI.Persistance.Classe;

namespace MyKernel.BI.BI.Classe;

/// <summary>
/// Représente un projet client MySystem, permettant la gestion des licences, de l'utilisateur, et l'accès au serveur et à la persistance du projet.
/// </summary>
/// <remarks>
/// Cette classe centralise toutes les informations et opérations liées au projet côté client :
/// - Gestion de l'utilisateur connecté.
/// - Gestion des licences et permissions associées.
/// - Authentification via callback.
/// - Accès à la persistance du projet.
/// - Gestion des propriétés spécifiques (Langue, rôles, flags divers comme IsData, IsBuilder, etc.).
/// </remarks>
[ClasseAutomatized(HasPostCharger = true)]
public partial class SourceProjetClient : SourceProjetBase , IEnregistrable , ICopyable
{
    /// <summary>
    /// Persistance spécifique du projet client.
    /// </summary>
    private PersistanceProjetClient _persistanceProjet;
    
   /// <summary>
    /// Obtient la persistance spécifique du projet client.
    /// </summary>
    /// <value>
    /// Donne accès aux opérations de persistance du projet côté client.
    /// </value>
    public PersistanceProjetClient PersistanceProjet
    {
        get => _persistanceProjet;
        private set => _persistanceProjet = value;
    }/// <summary>
    /// Gère les permissions et licences côté client.
    /// </summary>
    private GestionPermissionsByLicences _licenceLogged;

    /// <summary>
    /// Indique si le projet est en mode NFR (Not For Resale / éducatif).
    /// </summary>
    private bool _isNfr;

    #region Référentiel client

    /// <summary>
    /// Indique si le projet est de type Data.
    /// </summary>
    private bool _isData;

    /// <summary>
    /// Indique si le projet est de type Cyritia.
    /// </summary>
    private bool _isCyritia;

    /// <summary>
    /// Indique si le projet est de type Builder.
    /// </summary>
    private bool _isBuilder;

    /// <summary>
    /// Indique si le projet est de type Messenger.
    /// </summary>
    private bool _isMessenger;

    /// <summary>
    /// Indique si le projet est de type Admin.
    /// </summary>
    private bool _isAdministrator;

    /// <summary>
    /// Indique si le projet est de type Pages.
    /// </summary>
    private bool _isPage;

    /// <summary>
    /// Langue principale du projet.
    /// </summary>
    private string _langue;

    /// <summary>
    /// Identifiant de la langue principale.
    /// </summary>
    private string _idLangue;

    /// <summary>
    /// Indique si l’administrateur est manquant pour ce projet.
    /// </summary>
    private bool _isAdminManquant;

    #endregion Référentiel client

    /// <summary>
    /// Serveur associé au projet client.
    /// </summary>
    private readonly ServeurProjet _serveur;
    private IAuthentificationPersistanceMySystemCallback _authentificationCallback;

    #region Constructeur

    /// <summary>
    /// Not used in this file. It leaves _serveur null and builds no persistence, so the
    /// object depends on Charger or Copy to fill it.
    /// </summary>
    private SourceProjetClient()
    {
        
    }
    /// <summary>
    /// Used by copy and load. It calls the base constructor first, so Produit and Nom are ready
    /// before the persistence is built, and that persistence uses the server's account.
    /// </summary>
    public SourceProjetClient( EnumProduit produit,ServeurProjet serveur,string nomProjet = "" ):base(produit,serveur.ConfigurationServeur,nomProjet)
    {
        _serveur = serveur;
        // Built from the values the base constructor has just set, so it follows Produit and Nom,
        // not the raw arguments.
        PersistanceProjet = FabriquePersistanceProjet.Creer(Produit,serveur.ConfigurationServeur,Nom,serveur.Compte);
    }

    #endregion Constructeur

    #region PersistanceProjet

    #region PersistanceProjetOld

    public override PersistanceProjetBase PersistanceProjetOld => PersistanceProjet;

    #endregion PersistanceProjetOld
    
    /// <summary>
    /// Retourne le projet principal du projet client.
    /// </summary>
    /// <returns>Projet principal.</returns>
    public override Projet GetProjet()
    {
        return PersistanceProjet.Projet;
    }

    /// <summary>
    /// Retourne la persistance MySystem côté client pour la lecture.
    /// </summary>
    /// <returns>Persistance client en lecture seule.</returns>
    public override PersistanceMySystemClientLecture GetPersistance()
    {
        return PersistanceProjet.GetPersistance();
    }

    #endregion PersistanceProjet
    

    #region Securite

    #region UtilisateurLogged
    
    /// <summary>
    /// Utilisateur actuellement connecté sur le projet client.
    /// </summary>
    public Utilisateur UtilisateurLogged { get; set; }
    /// <summary>
    /// Indique si l’utilisateur connecté est administrateur du projet.
    /// </summary>
    public bool IsUtilisateurLoggedAdmin => PersistanceProjet.Projet.GestionUtilisateurs.IsUtilisateurAdmin(UtilisateurLogged);

    #endregion UtilisateurLogged

    #region Licence

    /// <summary>
    /// Licence actuellement active pour le projet client.
    /// </summary>
    public GestionPermissionsByLicences LicenceLogged => _licenceLogged;

    #endregion Licence

    #region IsNfr

    /// <summary>
    /// Indique si le projet est en mode NFR (version éducative ou licence spéciale).
    /// </summary>
    public bool IsNfr => _isNfr;

    #endregion IsNfr

    #endregion Securite

    #region RaccourciPersistanceMySystem

    #region SetUtilisateurEtLicence

    /// <summary>
    /// Définit l’utilisateur connecté puis met à jour les licences et extensions du projet.
    /// </summary>
    /// <param name="utilisateurLogged">Utilisateur connecté.</param>
    /// <param name="licence">Licence associée au compte utilisateur.</param>
    /// <param name="isNfr">Indique si le projet est en mode NFR.</param>
    /// <param name="extensions">Liste des extensions disponibles.</param>
    /// <returns>Résultat de la validation des licences.</returns>
    internal RetourAvecListErreurEtWarnings SetUtilisateurEtLicence(Utilisateur utilisateurLogged, AuthUserDTO licence, bool isNfr, List<ExtensionDTO> extensions)
    {
        // Modification de la sécurité
        UtilisateurLogged = utilisateurLogged;
        // The user is assigned even if the licence check that follows reports errors. The two are
        // not rolled back together.
        return SetLicenceLoggedEtIsNfr(licence,isNfr,extensions);
    }

    #endregion SetUtilisateurEtLicence

    #endregion RaccourciPersistanceMySystem

    #region Serveur

    /// <summary>
    /// Serveur associé au projet client.
    /// </summary>
    public ServeurProjet Serveur => _serveur;

    /// <summary>
    /// Configuration du serveur pour la persistance et l’accès.
    /// </summary>
    public ConfigurationServeur Configuration => Serveur.ConfigurationServeur;
    /// <summary>
    /// Callback d'authentification permettant de déconnecter l'utilisateur.
    /// </summary>
    public IAuthentificationPersistanceMySystemCallback AuthentificationCallback
    {
        get => _authentificationCallback;
        set => _authentificationCallback = value;
    }

    #region Verification

    /// <summary>
    /// Vérifie que la configuration du serveur est valide.
    /// </summary>
    /// <returns>Résultat de la validation.</returns>
    public override RetourAvecErreur IsValide()
    {
        return Configuration.IsValide();
    }

    #endregion Verification

    #endregion Serveur

    #region Référentiel client

    /// <summary>
    /// Indique si le projet est de type Data.
    /// </summary>
    [ProprieteAutomatized( Cle = "IsData", ValeurParDefaut = "$false$")]
    public bool IsData
    {
        get => _isData;
        set => _isData = value;
    }

    /// <summary>
    /// Indique si le projet est de type Cyritia.
    /// </summary>
    [ProprieteAutomatized( Cle = "IsCyritia", ValeurParDefaut = "$false$")]
    public bool IsCyritia
    {
        get => _isCyritia;
        set => _isCyritia = value;
    }

    /// <summary>
    /// Indique si le projet est de type Builder.
    /// </summary>
    [ProprieteAutomatized( Cle = "IsBuilder", ValeurParDefaut = "$false$")]
    public bool IsBuilder
    {
        get => _isBuilder;
        set => _isBuilder = value;
    }

    /// <summary>
    /// Indique si le projet est de type Messenger.
    /// </summary>
    [ProprieteAutomatized( Cle = "IsMessenger", ValeurParDefaut = "$false$")]
    public bool IsMessenger
    {
        get => _isMessenger;
        set => _isMessenger = value;
    }

    /// <summary>
    /// Indique si le projet est de type Admin.
    /// </summary>
    [ProprieteAutomatized( Cle = "IsAdministrator", ValeurParDefaut = "$false$")]
    public bool IsAdministrator
    {
        get => _isAdministrator;
        set => _isAdministrator = value;
    }

    /// <summary>
    /// Indique si le projet est de type Pages.
    /// </summary>
    [ProprieteAutomatized( Cle = "IsPage", ValeurParDefaut = "$false$")]
    public bool IsPage
    {
        get => _isPage;
        set => _isPage = value;
    }

    /// <summary>
    /// Langue principale du projet.
    /// </summary>
    [ProprieteAutomatized( Cle = "Language", ValeurParDefaut = "")]
    public string Langue
    {
        get => _langue;
        set => _langue = value;
    }

    /// <summary>
    /// Identifiant de la langue principale.
    /// </summary>
    [ProprieteAutomatized( Cle = "IdLanguage", ValeurParDefaut = "")]
    public string IdLangue
    {
        get => _idLangue;
        set => _idLangue = value;
    }

    /// <summary>
    /// Indique si l’administrateur est manquant pour ce projet.
    /// </summary>
    [ProprieteAutomatized( Cle = "IsAdminManquant", ValeurParDefaut = "$false$")]
    public bool IsAdminManquant
    {
        get => _isAdminManquant;
        set => _isAdminManquant = value;
    }

    #endregion Référentiel client

    #region Pool

    /// <summary>
    /// Déconnecte le projet du serveur et réinitialise l’utilisateur et la licence.
    /// </summary>
    /// <param name="isDeconnecterService">Défini si il faut également déconnecter de la persistance (WCF, ASP .net core,etc) ou juste localement</param>
    /// <returns>Résultat de la déconnexion.</returns>
    public override IRetourAvecErreur Deconnecter(bool isDeconnecterService = true)
    {
        //on reset l'utilisateur
        SetUtilisateurEtLicence(null, null, false, null);
        
        // Runs after the user and licence are reset and before the base disconnect, so no callback
        // is left tied to a signed-out session.
        AuthentificationCallback = null;
        return base.Deconnecter(isDeconnecterService);
    }

    /// <summary>Closes the source for good: disconnected from the service too.</summary>
    public void Dispose() => Deconnecter(true);

    #endregion Pool

    #region Méthodes publiques

    /// <summary>
    /// Rafraîchit la persistance du projet.
    /// </summary>
    /// <returns>Résultat du rafraîchissement.</returns>
    private RetourAvecListErreur RafraichirPersistance()
    {

        // Keeps the account information and configuration of the current persistence. Only the
        // name and product come from this source, so the rebuild does not lose the account.
        var infoCompte = PersistanceProjet.InfoCompte;
        PersistanceProjet = FabriquePersistanceProjet.Creer(Produit,PersistanceProjet.Configuration,Nom,infoCompte);
        

        // Always reports success, so the check in Charger never adds errors.
        return new RetourAvecListErreur();
    }
    
    #endregion Méthodes publiques

    #region Méthodes internes

    /// <summary>
    /// Vérifie l’état des licences et met à jour <see cref="LicenceLogged"/> en fonction de la licence reçue.
    /// </summary>
    /// <param name="licence">Licence de l’utilisateur connecté.</param>
    /// <param name="isNfr">Indique si le projet est en mode NFR (Not For Resale).</param>
    /// <param name="extensions">Liste des extensions supplémentaires associées au projet.</param>
    /// <returns>Résultat de la validation des licences (RetourAvecListErreurEtWarnings).</returns>
    public RetourAvecListErreurEtWarnings SetLicenceLoggedEtIsNfr(AuthUserDTO licence, bool isNfr, List<ExtensionDTO> extensions)
    {
        // Stored before the null check, so the NFR flag is updated even when the licence is
        // cleared.
        _isNfr = isNfr;
                
        // Gestion de la licence du compte
        if (licence == null)
        {
            _licenceLogged = null;
            return new RetourAvecListErreurEtWarnings(false);
        }
                    
        // Permissions are always built for this instance's Produit, whatever the licence holds,
        // and with the extensions given, which may be null.
        _licenceLogged = new GestionPermissionsByLicences(licence.Id,
            licence.AccountId,
            licence.SidUser,
            licence.Licences,
            Produit,
            extensions);
                    
        // Only the login is passed to the check. Identifiers and licences were already handed over
        // when the permissions were built.
        return LicenceLogged.VerifierEtatLicences(licence.Login);
    }

    #endregion Méthodes internes

    #region ICopyable

    /// <summary>
    /// Crée une nouvelle instance vide de SourceProjetClient.
    /// </summary>
    /// <returns>Nouvelle instance de SourceProjetClient.</returns>
    public override ICopyable CreerInstance()
    {
        return new SourceProjetClient(Produit, Serveur, Nom);
    }

    /// <summary>
    /// Order matters. The base data is read first and the project flags next. The persistence is
    /// rebuilt last so it uses the Nom that was just loaded.
    /// </summary>
    public override RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray)
    {
        var retour = new RetourAvecListErreur();
        
        var retourBase = base.Charger(groupe,args,isChargerDepuisGray);
        // If the base load fails, none of the flags are read and the persistence is not rebuilt,
        // so the instance keeps its earlier values.
        if (!retourBase.IsOperationReussie)
        {
            return retourBase;
        }
        // Each key is read and then removed from the group. A missing key gives the default passed
        // here: false for the flags and empty for the languages.
        IsData = groupe.GetProprieteAndRemove(nameof(IsData),null, false);
        IsCyritia = groupe.GetProprieteAndRemove(nameof(IsCyritia),null, false);
        IsBuilder = groupe.GetProprieteAndRemove(nameof(IsBuilder), null, false);
        IsMessenger = groupe.GetProprieteAndRemove(nameof(IsMessenger), null, false);
        IsAdministrator = groupe.GetProprieteAndRemove(nameof(IsAdministrator), null, false);
        IsPage = groupe.GetProprieteAndRemove(nameof(IsPage), null, false);
        Langue = groupe.GetProprieteAndRemove(nameof(Langue), null, string.Empty);
        IdLangue = groupe.GetProprieteAndRemove(nameof(IdLangue), null, string.Empty);
        IsAdminManquant = groupe.GetProprieteAndRemove(nameof(IsAdminManquant), null, default(bool));
        
        // Replaces the persistence object with one built from the current name. Anything held
        // through the old PersistanceProjet no longer matches this source.
        var retourPersistance = RafraichirPersistance();
        if (!retourPersistance.IsOperationReussie)
            retour.AddRange(retourPersistance);
        
        return retour;
    }

    public override void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args)
    {
        base.Enregistrer(groupe,args);
        // The default given to each value matches the one used in Charger, so a value equal to its
        // default and a missing key load the same way.
        groupe.AjouterValeur(IsData, nameof(IsData), false);
        groupe.AjouterValeur(IsCyritia, nameof(IsCyritia), false);
        groupe.AjouterValeur(IsBuilder, nameof(IsBuilder), false);
        groupe.AjouterValeur(IsMessenger, nameof(IsMessenger), false);
        groupe.AjouterValeur(IsAdministrator, nameof(IsAdministrator), false);
        groupe.AjouterValeur(IsPage, nameof(IsPage), false);
        groupe.AjouterValeur(Langue, nameof(Langue), string.Empty);
        groupe.AjouterValeur(IdLangue, nameof(IdLangue), string.Empty);
        groupe.AjouterValeur(IsAdminManquant, nameof(IsAdminManquant), default(bool));


    }

    /// <summary>
    /// Copies only the saved settings. The user, licence, callback and server are not taken from
    /// the source, so they stay as they were on this instance.
    /// </summary>
    public override void Copy(ICopyable elementACopier , CopyArgs copyArgs ) 
    {
        // The base copy runs before the type check. If the source has the wrong type, the base
        // fields are already overwritten when the exception is thrown.
        base.Copy(elementACopier,copyArgs);

        // The source must be a SourceProjetClient. Any other type ends in an InterneException, not
        // a partial silent copy.
        if ( elementACopier is not SourceProjetClient sourceProjetPortail)
        {
            throw new InterneException("On ne peut copier un objet de type " + elementACopier.GetType() + " vers un objet de type " +  GetType());
        }

        IsData                      = sourceProjetPortail.IsData                             ;
        IsCyritia                   = sourceProjetPortail.IsCyritia                          ;
        IsBuilder                   = sourceProjetPortail.IsBuilder                          ;
        IsMessenger                 = sourceProjetPortail.IsMessenger                        ;
        IsAdministrator             = sourceProjetPortail.IsAdministrator                    ;
        IsPage                      = sourceProjetPortail.IsPage                             ;
        Langue                      = sourceProjetPortail.Langue                             ;
        IdLangue                    = sourceProjetPortail.IdLangue                           ;
        IsAdminManquant             = sourceProjetPortail.IsAdminManquant                    ;

        
        
    }
    #endregion ICopyable

    /// <summary>
    /// Resets the flags to false and the languages to empty, not null, which matches the defaults
    /// used on load and save.
    /// </summary>
    protected override void Initialiser()
    {
        base.Initialiser();
        IsData                      = default(bool);
        IsCyritia                   = default(bool);
        IsBuilder                   = default(bool);
        IsMessenger                 = default(bool);
        IsAdministrator             = default(bool);
        IsPage                      = default(bool);
        Langue                      = string.Empty;
        IdLangue                    = string.Empty;
        IsAdminManquant             = default(bool);
    }
    



}
