namespace MyTranslation.FW
{
    using System.Resources;

    /// <summary>
    /// Classe de traduction.
    /// </summary>
    public static partial class Traduction
    {
        #region Propriétés statiques

        /// <summary>
        /// Information la bulle sur le scope : WinOnly ou UnixAndWin
        /// </summary>
        public static string rs_InfoBulleScope
        {
            get
            {
                // Each read builds the key with StateHolder.GetString from this integer and passes
                // it, with the resource set from ResourceStrings.GetResources, to GetRessource.
                // Nothing is cached in this class, so every access repeats both calls. The integer
                // is the only link between this property and its text: it must stay unique to this
                // entry, and copying it into another property would make both return the same
                // text.
                return GetRessource(StateHolder.GetString(-2146976345), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Chargement... (détail {0})
        /// </summary>
        public static string rs_InfoChargementFormattedDetail0
        {
            get
            {
                // The returned text keeps its {0} placeholder. The caller must fill it through
                // string formatting, and formatting with no argument throws a FormatException.
                return GetRessource(StateHolder.GetString(-2146976321), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information la date freemium
        /// </summary>
        public static string rs_InfoDateFreemium
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976281), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information la déconnexion cdata
        /// </summary>
        public static string rs_InfoDeconnexionCData
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976263), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information l'embarqué
        /// </summary>
        public static string rs_InfoEmbedded
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976481), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information la maj du graphique n'est pas supportée
        /// </summary>
        public static string rs_InfoGraphiquesNonSupportesDansBuilder
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976459), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Information
        /// </summary>
        public static string rs_Information
        {
            get
            {
                // rs_Information and rs_Informations use different integers and so resolve
                // separately. Merging them would change the text shown wherever either one is
                // used.
                return GetRessource(StateHolder.GetString(-2146976422), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information info com
        /// </summary>
        public static string rs_InformationCommunication
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976399), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information l'info diffusion center : passage d'un message pour diffusion center
        /// </summary>
        public static string rs_InformationDiffusionCenterBE
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977133), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Information Elément : {0}
        /// </summary>
        public static string rs_InformationEltSelected
        {
            get
            {
                // The text contains a {0} placeholder for the element, so callers must format it
                // with one argument before display.
                return GetRessource(StateHolder.GetString(-2146977095), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information L'information de la licence est mauvaise
        /// </summary>
        public static string rs_InformationLicence
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977063), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information informations du pb de recup des couleurs
        /// </summary>
        public static string rs_InformationProblemeRecuperationCouleursCarte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977027), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Informations
        /// </summary>
        public static string rs_Informations
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977237), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Informations complémentaires
        /// </summary>
        public static string rs_InformationsComplementaires
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977215), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Information de la connexion WebService
        /// </summary>
        public static string rs_InformationsConnexionWebService
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977172), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Les informations ont bien été copiées
        /// </summary>
        public static string rs_InformationsCopiee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976873), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations du compte
        /// </summary>
        public static string rs_InformationsDuCompte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976853), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations générales
        /// </summary>
        public static string rs_InformationsGenerales
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976823), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations de la licence
        /// </summary>
        public static string rs_InformationsLicence
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976786), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations d'obsolescence du serveur
        /// </summary>
        public static string rs_InformationsObsolescence
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977011), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations activation
        /// </summary>
        public static string rs_InformationsProduit
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976977), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations du projet
        /// </summary>
        public static string rs_InformationsProjet
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976958), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations du propriétaire de la licence
        /// </summary>
        public static string rs_InformationsProprietaireLicence
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146976922), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations du serveur
        /// </summary>
        public static string rs_InformationsServeur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977655), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations présentent dans le presse papier sont considérées comme chiffrées
        /// </summary>
        public static string rs_InformationsSontDansPressePapier
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977620), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information les informations système
        /// </summary>
        public static string rs_InformationsSysteme
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977578), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information informations utilisateur
        /// </summary>
        public static string rs_InformationUtilisateur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977547), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Informatique
        /// </summary>
        public static string rs_Informatique
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977771), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Informix
        /// </summary>
        public static string rs_Informix
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977757), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information info programmation
        /// </summary>
        public static string rs_InfoServeurProgrammation
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977731), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insérer
        /// </summary>
        public static string rs_Inserer
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977697), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information insérer un filtre sur les colonnes
        /// </summary>
        public static string rs_InsererFiltresSurColonnes
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977682), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insérer un graphique
        /// </summary>
        public static string rs_InsererGraphique
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977397), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information insérer une image
        /// </summary>
        public static string rs_InsererImage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977363), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information insérer image point
        /// </summary>
        public static string rs_InsererImagePoint
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977349), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insérer une jauge
        /// </summary>
        public static string rs_InsererJauge
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977316), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insérer la valeur x
        /// </summary>
        public static string rs_InsererLaValeurX
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977302), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information insérer un libelle CSV
        /// </summary>
        public static string rs_InsererLibelleCSV
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977524), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information insérer lien hypertexte
        /// </summary>
        public static string rs_InsererLienHypertexte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977503), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insérer un tableau
        /// </summary>
        public static string rs_InsererTableau
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977466), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insérer une valeur
        /// </summary>
        public static string rs_InsererUneValeur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977442), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insérer une zone
        /// </summary>
        public static string rs_InsererUneZone
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977424), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insérer un texte
        /// </summary>
        public static string rs_InsererUnTexte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978168), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insérer une variable
        /// </summary>
        public static string rs_InsererVariable
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978144), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information insérer une variable dans le nom de la table
        /// </summary>
        public static string rs_InsererVariableDansNomTable
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978117), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insertion des données
        /// </summary>
        public static string rs_InsertionDesDonnees
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978074), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insertion
        /// </summary>
        public static string rs_InsertionDonnees
        {
            get
            {
                // rs_InsertionDonnees and rs_InsertionRapport share the summary "Insertion" but
                // use different integers. They are separate entries and must not be collapsed into
                // one.
                return GetRessource(StateHolder.GetString(-2146978299), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insertion
        /// </summary>
        public static string rs_InsertionRapport
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978273), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insertion d'un texte
        /// </summary>
        public static string rs_InsertionTexte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978255), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Insert ou update - besoin d'une clé primaire
        /// </summary>
        public static string rs_InsertUpdateBesoinClePrimaire
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978231), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information la maj insert ou update doit avoir une clé primaire
        /// </summary>
        public static string rs_InsertUpdateClePrimaireDoitSQL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978186), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Installation du service
        /// </summary>
        public static string rs_InstallationService
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977890), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Installer
        /// </summary>
        public static string rs_Installer
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977859), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Intégrateur
        /// </summary>
        public static string rs_Integrateur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977842), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information intégrer le groupe précédent
        /// </summary>
        public static string rs_IntegrerGroupePrecedent
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977819), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Intégrer le groupe suivant
        /// </summary>
        public static string rs_IntegrerGroupeSuivant
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978044), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Intégrer un report
        /// </summary>
        public static string rs_IntegrerReport
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978011), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Interbase
        /// </summary>
        public static string rs_Interbase
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977987), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Interdire au groupe sur la base
        /// </summary>
        public static string rs_InterdireDroitGroupeBase
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977970), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Interdit
        /// </summary>
        public static string rs_Interdit
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977944), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Inverser lignes et colonnes
        /// </summary>
        public static string rs_IntervertirLignesColonnes
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146977926), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information invalide !
        /// </summary>
        public static string rs_Invalid
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978649), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La clé d'activation envoyée est invalide
        /// </summary>
        public static string rs_InvalidActivationKey
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978634), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information inverser couleurs
        /// </summary>
        public static string rs_InverserCouleurs
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978604), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information inverser l'ordre des icônes
        /// </summary>
        public static string rs_InverserOrdreIcone
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978578), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information inversion couleurs waterfall
        /// </summary>
        public static string rs_InversionCouleursWaterfall
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978814), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Inversion des Colonnes et des Lignes
        /// </summary>
        public static string rs_InversionDimensionsTableau
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978770), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Invisible
        /// </summary>
        public static string rs_Invisible
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978742), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information invite
        /// </summary>
        public static string rs_Invite
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978713), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information L'invite doit contenir un champ actif
        /// </summary>
        public static string rs_InviteDoitContenirChampActif
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978697), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Invite_
        /// </summary>
        public static string rs_InviteUnderscore
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978403), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Invite x
        /// </summary>
        public static string rs_InviteX
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978377), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Irlande
        /// </summary>
        public static string rs_Irlande
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978362), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Israël
        /// </summary>
        public static string rs_Israel
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978351), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Italique
        /// </summary>
        public static string rs_Italic
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978335), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Italie
        /// </summary>
        public static string rs_Italie
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978319), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information J'ai reçu mon code d'enregistrement
        /// </summary>
        public static string rs_JaiRecuMonCodeEnregistrement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978559), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jalon
        /// </summary>
        public static string rs_Jalon
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978513), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Japon
        /// </summary>
        public static string rs_Japon
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978500), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Jauge
        /// </summary>
        public static string rs_Jauge
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978483), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information la jauge doit contenir un champ actif, une valeur du seuil haut et la valeur du seuil bas
        /// </summary>
        public static string rs_JaugeDoitContenirChampActifSeuilHautSeuilBas
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978478), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Je me connecte en tant que :
        /// </summary>
        public static string rs_JeMeConnecte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979192), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Je n'ai pas de clé de traitement
        /// </summary>
        public static string rs_JeNaiPasDeCleTraitement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979162), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Je n'ai pas de code
        /// </summary>
        public static string rs_JeNaisPasDeCode
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979135), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Je n'ai pas de code d'enregistrement
        /// </summary>
        public static string rs_JeNaisPasDeCodeEnregistrement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979112), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Je souhaite gérer les options d'autorisations sur les projets :
        /// </summary>
        public static string rs_JeSouhaiteGererOptionsAutorisationsSurProjets
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979327), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Je souhaite gérer les serveurs et les comptes utilisateurs des licences
        /// </summary>
        public static string rs_JeSouhaiteGererServeursComptesLicences
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979266), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information je suis administrateur projet
        /// </summary>
        public static string rs_JeSuisAdministrateurProjet
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979218), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information je suis administrateur système
        /// </summary>
        public static string rs_JeSuisAdministrateurSysteme
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978934), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Jeudi
        /// </summary>
        public static string rs_Jeudi
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978895), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information joindre les fichiers diffused
        /// </summary>
        public static string rs_JoindreFichiersDiffused
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978874), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Joindre un fichier
        /// </summary>
        public static string rs_JoindreUnFichier
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978847), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Jointure
        /// </summary>
        public static string rs_Jointure
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978821), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La table de jointure numéro {0} possède des paramètres invalides
        /// </summary>
        public static string rs_Jointure0Invalide
        {
            get
            {
                // The join-table number goes into {0}. The text comes back unformatted, so the
                // caller supplies that argument.
                return GetRessource(StateHolder.GetString(-2146979051), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointure droite
        /// </summary>
        public static string rs_JointureDroite
        {
            get
            {
                // rs_JointureDroite and rs_JointureDroiteUnElement carry the same summary text but
                // distinct keys. Keep both, since each caller resolves its own entry.
                return GetRessource(StateHolder.GetString(-2146979026), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointures droites
        /// </summary>
        public static string rs_JointureDroitePlusieursElements
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979002), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointure droite
        /// </summary>
        public static string rs_JointureDroiteUnElement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146978967), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointure gauche
        /// </summary>
        public static string rs_JointureGauche
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979704), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointures gauches
        /// </summary>
        public static string rs_JointureGauchePlusieursElements
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979680), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointure à gauche
        /// </summary>
        public static string rs_JointureGaucheUnElement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979637), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Jointure {0} protégé par une extension
        /// </summary>
        public static string rs_JointureProtegedParExtension0
        {
            get
            {
                // The {0} placeholder is left for the caller to fill with the join name.
                return GetRessource(StateHolder.GetString(-2146979606), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Jointure {0} protégé par un modèle
        /// </summary>
        public static string rs_JointureProtegedParModele0
        {
            get
            {
                // As with the extension variant, {0} is filled by the caller. The two properties
                // differ only in their key.
                return GetRessource(StateHolder.GetString(-2146979821), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointures
        /// </summary>
        public static string rs_Jointures
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979777), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointure simple
        /// </summary>
        public static string rs_JointureSimple
        {
            get
            {
                // rs_JointureSimple and rs_JointureSimpleUnElement share a summary but not a key.
                // The same holds for the totale pair at 1200 and 1222.
                return GetRessource(StateHolder.GetString(-2146979768), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointures simples
        /// </summary>
        public static string rs_JointureSimplePlusieursElements
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979744), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointure simple
        /// </summary>
        public static string rs_JointureSimpleUnElement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979445), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La jointure a été supprimée suite à un mauvais chargement / Mise à jour : Elle ne sera plus valide
        /// </summary>
        public static string rs_JointureSupprimedMauvaisChargement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979414), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointure totale
        /// </summary>
        public static string rs_JointureTotale
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979362), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointures totales
        /// </summary>
        public static string rs_JointureTotalePlusieursElements
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979338), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jointure totale
        /// </summary>
        public static string rs_JointureTotaleUnElement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979559), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Jour
        /// </summary>
        public static string rs_Jour
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979528), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jour de la semaine
        /// </summary>
        public static string rs_JourDeLaSemaine
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979506), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jour de référence
        /// </summary>
        public static string rs_JourDeReference
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979487), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jour du mois
        /// </summary>
        public static string rs_JourDuMois
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979464), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Jour initiale
        /// </summary>
        public static string rs_JourInitiale
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980204), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Journal
        /// </summary>
        public static string rs_Journal
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980190), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Journal des actions Log d'activité
        /// </summary>
        public static string rs_JournalActivite
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980163), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Journal de bord
        /// </summary>
        public static string rs_JournalDeBord
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980140), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Log des erreurs
        /// </summary>
        public static string rs_JournalDesErreurs
        {
            get
            {
                // The summary reads "Log des erreurs" while rs_JournalErreurs reads "Journal des
                // erreurs". They are separate keys and may hold different wording.
                return GetRessource(StateHolder.GetString(-2146980115), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Journal des Lancements
        /// </summary>
        public static string rs_JournalDesLancements
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980346), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Journal des erreurs
        /// </summary>
        public static string rs_JournalErreurs
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980316), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information logs Commandes
        /// </summary>
        public static string rs_JournalLogsCommandes
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980292), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Journal Logs de diffusions
        /// </summary>
        public static string rs_JournalLogsDiffusions
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980270), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information logs de l'ETL
        /// </summary>
        public static string rs_JournalLogsETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980237), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Journaux
        /// </summary>
        public static string rs_Journaux
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979957), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Journaux du projet
        /// </summary>
        public static string rs_JournauxDuProjet
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979931), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Jours
        /// </summary>
        public static string rs_Jours
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979905), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information (Jours)
        /// </summary>
        public static string rs_JoursParentheses
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979892), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Jours restant
        /// </summary>
        public static string rs_JoursRestant
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979866), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information JSON
        /// </summary>
        public static string rs_JSON
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146979844), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information jusqu'au
        /// </summary>
        public static string rs_JusquAu
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980094), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Justifier
        /// </summary>
        public static string rs_Justifier
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980067), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information justifier le contenu de la page
        /// </summary>
        public static string rs_JustifierContenuPage
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980050), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information KPI
        /// </summary>
        public static string rs_KPI
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980020), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information le KPI doit contenir au moins un indicateur actif et visible.
        /// </summary>
        public static string rs_KPIDoitContenirIndicateurActifVisible
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980013), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information le KPI actif possède des champ perdus, voulez vous continuer ?
        /// </summary>
        public static string rs_KPIPerteChampsVVContinuer
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980736), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information la dimension doit avoir comme paramètrage 2 Points et une image
        /// </summary>
        public static string rs_L2Point
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980691), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information LabelCle
        /// </summary>
        public static string rs_LabelCle
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980676), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information LabelCodeProlongation
        /// </summary>
        public static string rs_LabelCodeProlongation
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980658), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information LabelCodeTempo
        /// </summary>
        public static string rs_LabelCodeTempo
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980625), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Couleur fond
        /// </summary>
        public static string rs_LabelCouleurFond
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980857), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Couleur menu hover
        /// </summary>
        public static string rs_LabelCouleurMenuHover
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980839), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Couleur texte menu hover
        /// </summary>
        public static string rs_LabelCouleurMenuTextHover
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980802), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Couleur texte
        /// </summary>
        public static string rs_LabelCouleurTexte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980773), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Couleur texte bienvenue
        /// </summary>
        public static string rs_LabelCouleurTexteBienvenue
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980740), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Couleur texte titre
        /// </summary>
        public static string rs_LabelCouleurTexteTitre
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980456), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information titre personnalisé
        /// </summary>
        public static string rs_LabelCustomTitle
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980424), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information couleur de fond Footer
        /// </summary>
        public static string rs_LabelFooterBackgroundColor
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980398), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Licence
        /// </summary>
        public static string rs_LabelLicence
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980354), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Couleur de fond 1
        /// </summary>
        public static string rs_LabelListBackgroundColor1
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980588), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Couleur de fond 2
        /// </summary>
        public static string rs_LabelListBackgroundColor2
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980559), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Couleur fond menu
        /// </summary>
        public static string rs_LabelMenuBackgroundColor
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980526), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Profil
        /// </summary>
        public static string rs_LabelProfil
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980484), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Statut
        /// </summary>
        public static string rs_LabelStatut
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981237), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La clé d'enregistrement est incorecte
        /// </summary>
        public static string rs_LaCleEnregistrementEstIncorecte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981210), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information la clé est pas valide
        /// </summary>
        public static string rs_LaCleEstPasValide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981175), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La clé licence X ne semble pas assignée à un compte
        /// </summary>
        public static string rs_LaCleLicenceXPasAssocieACompte
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981150), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La configuration est incomplète
        /// </summary>
        public static string rs_LaConfigurationEstIncomplete
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981366), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La configuration n'est pas valide
        /// </summary>
        public static string rs_LaConfigurationNEstPasValide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981328), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La confirmation de votre mot de passe correspond pas au mot de passe saisi
        /// </summary>
        public static string rs_LaConfirmationVotreMotDePasseCorrespondPasMotDePasseSaisi
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981282), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La connexion 0 n'a pas pu être trouvée
        /// </summary>
        public static string rs_LaConnexion0NonTrouved
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980965), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La connexion n'a pas pu être chargée correctement
        /// </summary>
        public static string rs_LaConnexionAPasPuEtreChargeeCcorrectement
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980933), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La connexion n'est pas configurée
        /// </summary>
        public static string rs_LaConnexionNEstPasConfiguree
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146980876), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La création d'une clé primaire entraînera perte des données modèles/X lors du prochain ETL...
        /// </summary>
        public static string rs_LaCreationUnePKEntraineraPerteDesDonneesModelesXLorsProchainETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981102), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La création d'une clé primaire entraînera perte des données modèle/X lors du prochain ETL...
        /// </summary>
        public static string rs_LaCreationUnePKEntraineraPerteDesDonneesModeleXLorsProchainETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981019), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La diffusion n'a pas de compte OneDrive associé
        /// </summary>
        public static string rs_LaDiffusionPasCompteOneDriveAssocie
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981715), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La diffusion n'a pas de destinataires
        /// </summary>
        public static string rs_LaDiffusionPasDestinataires
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981680), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La diffusion n'a pas de fichiers à diffuser
        /// </summary>
        public static string rs_LaDiffusionPasFichierDiffuses
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981633), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La diffusion n'a pas de serveur FTP renseigné
        /// </summary>
        public static string rs_LaDiffusionPasServeurFTPRenseigne
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981852), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La diffusion XDestinationYZ n'as pas été envoyé car une autre diffusion est en cours
        /// </summary>
        public static string rs_LaDiffusionXDestinationYZPasEnvoye
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981815), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La diffusion X étè recharg car vient d'être modifiée par Y
        /// </summary>
        public static string rs_LaDiffusionXEteRechargCarVientEtreModifieY
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981763), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La diffusion X ne sera plus valide
        /// </summary>
        public static string rs_LaDiffusionXNeSeraPlusValide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981463), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La diffusion X peut pas être modifiée car utilisée par Y
        /// </summary>
        public static string rs_LaDiffusionXPeutPasEtreModifieCarUtiliseY
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981417), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information L'adresse doit être renseignée
        /// </summary>
        public static string rs_LAdresseDoitEtreRenseigned
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981632), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information L'adresse du modèle récent est pas correctement formatée
        /// </summary>
        public static string rs_LAdresseDuModeleRecentEstPasCorrectementFormatee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981588), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information L'adresse email n'est pas valide.
        /// </summary>
        public static string rs_LAdresseEmailPasValide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981530), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La droite
        /// </summary>
        public static string rs_LaDroite
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982266), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La feuille n'existe pas dans le classeur indiqué
        /// </summary>
        public static string rs_LaFeuilleNExistePasDansClasseurIndique
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982256), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La feuille ou la zone X n'existe pas
        /// </summary>
        public static string rs_LaFeuilleOuZoneXNExistePas
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982208), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La formule doit avoir un libelle
        /// </summary>
        public static string rs_LaFormuleDoitAvoirLibelle
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982164), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La fréquence de programmation X à été modifiée par Y
        /// </summary>
        public static string rs_LaFrequenceProgrammationXEteModifieParY
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982391), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La fusion des cellules permet de conserver le report en sup gauche
        /// </summary>
        public static string rs_LaFusionDesCellulesPermetConserverReportSupGauche
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982344), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La gauche
        /// </summary>
        public static string rs_LaGauche
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982275), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La liaison contient des champs de types différents
        /// </summary>
        public static string rs_LaisonChampsTypeDifferent
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982001), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La jauge ne se crée que sur un champ les autres champs seront masqués
        /// </summary>
        public static string rs_LaJaugeNeSeCreeQueSurUnChampLesAutresChampsSerontMasque
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981976), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information L'ajout d'une clé primaire recréera la table DW au prochain ETL
        /// </summary>
        public static string rs_LAjoutClePrimaireRecreeraTableDWProchainETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146981909), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La liaison doit avoir un nom.
        /// </summary>
        public static string rs_LaLiaisonDoitAvoirNom
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982106), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La licence X est déjà utilisé
        /// </summary>
        public static string rs_LaLicenceXEstDejaUtilise
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982073), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La mise à jour des index du modèle X s'est bien déroulée
        /// </summary>
        public static string rs_LaMiseAJourDesIndexDuModeleXSestBienDerouled
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982047), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La modification du nom sql recréera la table DW au prochain ETL
        /// </summary>
        public static string rs_LaModificationNomSQLRecreeraTableDWProchainETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982753), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La modification de la taille du champ recréera la table DW au prochain ETL
        /// </summary>
        public static string rs_LaModificationTailleChampRecreeraTableDWProchainETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982697), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La modification du type de champ recréera la table DW au prochain ETL
        /// </summary>
        public static string rs_LaModificationTypeChampRecreeraTableDWProchainETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982902), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Le lancement de X
        /// </summary>
        public static string rs_LancementDeX
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982833), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Le lancement du service en cours
        /// </summary>
        public static string rs_LancementDuServiceEnCours
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982811), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Lancement ETL
        /// </summary>
        public static string rs_LancementETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982522), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Le lancement de la génération du report
        /// </summary>
        public static string rs_LancementGenerationReport
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982500), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Lancement interface configuration source excel
        /// </summary>
        public static string rs_LancementInterfaceConfigurationSourceExcel
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982471), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Lancement interface gestion source
        /// </summary>
        public static string rs_LancementInterfaceGestionSource
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982411), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Lancement interface MAJ
        /// </summary>
        public static string rs_LancementInterfaceMAJ
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982628), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Lancement interface modification par lot
        /// </summary>
        public static string rs_LancementInterfaceModificationParLot
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982595), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Lancement interface préférence
        /// </summary>
        public static string rs_LancementInterfacePreference
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982557), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Lancement de l'interface principale.
        /// </summary>
        public static string rs_LancementInterfacePrincipale
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983287), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information lancement maj
        /// </summary>
        public static string rs_LancementMiseAJour
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983241), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Lancer
        /// </summary>
        public static string rs_Lancer
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983221), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Lancer ETL
        /// </summary>
        public static string rs_LancerETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983205), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information L'ancien mot de passe est incorrect
        /// </summary>
        public static string rs_LAncienMotdePasseIncorrect
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983180), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Langage par défaut des formules
        /// </summary>
        public static string rs_LanguageParDefautDesFormules
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983408), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Langue
        /// </summary>
        public static string rs_Langue
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983362), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Langue0 Non unique
        /// </summary>
        public static string rs_Langue0NonUnique
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983346), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Langues du projet
        /// </summary>
        public static string rs_LangueDuProjet
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983328), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Langue en cours du produit
        /// </summary>
        public static string rs_LangueEnCoursProduit
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983304), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La langue du navigateur intégré pas pu être modifiée dans la diffusion en cours.
        /// </summary>
        public static string rs_LangueNavigateurIntegredPasPuEtreModified
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983010), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Language Maintenance Traduction
        /// </summary>
        public static string rs_Langues
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982965), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La nouvelle version à bien était activée
        /// </summary>
        public static string rs_LaNouvelleVersionCorrectementActivee
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146982950), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La nouvelle version à bien était activée avec des erreurs, contactez l'administrateur du serveur pour plus d'informations.
        /// </summary>
        public static string rs_LaNouvelleVersionCorrectementActiveeAvecErreurs
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983160), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La plage doit être continue
        /// </summary>
        public static string rs_LaPlageDoitEtreContinue
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983101), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La recherche X n'existe pas sur domaine Y
        /// </summary>
        public static string rs_LaRechercheXNExistePasSurDomaineY
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983070), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Largeur
        /// </summary>
        public static string rs_Largeur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983785), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Largeur de colonne en px
        /// </summary>
        public static string rs_LargeurColonneEnPx
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983770), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Largeur des segments
        /// </summary>
        public static string rs_LargeurDesSegments
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983750), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Largeur fixe
        /// </summary>
        public static string rs_LargeurFixe
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983714), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Largeur graphique
        /// </summary>
        public static string rs_LargeurGraphique
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983691), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information Largeur jauge
        /// </summary>
        public static string rs_LargeurJauge
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983921), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La selection X invalide
        /// </summary>
        public static string rs_LaSelectionXInvalide
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983899), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La source distante 0 n'existe pas
        /// </summary>
        public static string rs_LaSourceDistante0ExistePas
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983877), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La source distante X du modéle Y n'existe pas
        /// </summary>
        public static string rs_LaSourceDistanteXDuModeleYExistePas
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983833), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La source est pas accessible
        /// </summary>
        public static string rs_LaSourceEstPasAccessible
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983542), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La source fichier 0 n'existe pas
        /// </summary>
        public static string rs_LaSourceFichier0ExistePas
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983500), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La source locale n'est pas accessible
        /// </summary>
        public static string rs_LaSourceLocaleNEstPasAccessible
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983471), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La structure a tel changé
        /// </summary>
        public static string rs_LaStructureATElleChange
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983432), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La suppression d'une clé primaire recréera la table DW prochain ETL
        /// </summary>
        public static string rs_LaSuppressionUneClePrimaireRecreeraTableDWprochainETL
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983653), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La syntaxe SQL est différente de la syntaxe par défaut
        /// </summary>
        public static string rs_LaSyntaxeSQLEstDifferenteSyntaxeParDefaut
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146983592), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La table de correspondance X n'a pas de colonne Y
        /// </summary>
        public static string rs_LaTableCorrespondanceXPasColonneY
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146984299), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La table X n'est pas à jour
        /// </summary>
        public static string rs_LaTableXNEstPasAJour
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146984258), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information L'authentification au projet X a été annulée
        /// </summary>
        public static string rs_LAuthentificationProjetXEteAnnule
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146984228), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La valeur X n'est pas convertible en Y
        /// </summary>
        public static string rs_LaValeurXNestPasConvertibleEnYE
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146984447), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La variable X n'existe pas dans connexion
        /// </summary>
        public static string rs_LaVariableXExistePasDansConnexion
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146984408), ResourceStrings.GetResources());
            }
        }

        /// <summary>
        /// Information La version du serveur n'a pas été activée, contactez l'administrateur
        /// </summary>
        public static string rs_LaVersionServeurPasActiveeContactezAdministrateur
        {
            get
            {
                return GetRessource(StateHolder.GetString(-2146984355), ResourceStrings.GetResources());
            }
        }

        #endregion
    }
}
