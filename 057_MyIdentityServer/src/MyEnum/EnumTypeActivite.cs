using System.Runtime.Serialization;

namespace MyIdentity.Server.MyEnum
{
    /// <summary>
    /// Liste des types d'activité supportées par Report
    /// </summary>
	[DataContract(Name = "ActivityType", Namespace = "TelbeZa.DataContract")]
    public enum EnumTypeActivite
    {
        /// <summary>
        /// Démarage du service par l'utilisateur
        /// </summary>
        [EnumMember(Value = "ServiceStart")]DemarageService                             = 0,
        /// <summary>
        /// Arrêt du service
        /// </summary>
        [EnumMember(Value = "ServiceStop")]ArretService                                = 1,
        /// <summary>
        /// Connexion à la licence avec succés.
        /// </summary>
        [EnumMember(Value = "LicenseConnectionOk")]LicenceConnexionOk                          = 2,
        /// <summary>
        /// Erreur de connexion à la licence dû au fait qu'aucune licence n'est associée au mail
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorZeroLicenseForMail")]LicenceConnexionErreurPasDeLicencePourMail  = 3,
        /// <summary>
        /// Erreur de connexion à la licence dû à un mauvais mot de passe
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorBadPassword")]LicenceConnexionErreurMauvaisMotDePasse     = 4,
        /// <summary>
        /// Erreur de connexion à la licence dû à l'IP non accessible par le serveur
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorAccessDomain")]LicenceConnexionErreurAccesDomaine          = 5,
        /// <summary>
        /// Erreur de connexion à la licence dû au fait qu'on essaie de se connecter alors qu'il n'y a aucune licence sur le serveur
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorZeroLicenseKey")]LicenceConnexionErreurPasDeCleLicence       = 6,
        /// <summary>
        /// Erreur de connexion à la licence dû au fait que la licence à donc on essaie de se connecter est bloqué sur le serveur
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorLicenseBlocked")]LicenceConnexionErreurLicenceBloqued        = 7,
        /// <summary>
        /// Erreur de connexion à la licence dû au fait que la licence à donc on essaie de se connecter est déjà utilisée sur le serveur
        /// Un autre compte est déjà connecté à cette licence
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorLicenseAlreadyUsed")]LicenceConnexionErreurLicenceDejaUtilised   = 8,
        /// <summary>
        /// Erreur de connexion à la licence dû au fait que la licence à donc on essaie de se connecter est déjà occupée sur le serveur
        /// Il n'y a aucunes sessions libre pour le compte de cette licence
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorAllSessionsUsed")]LicenceConnexionErreurTouteSessionsOccuped  = 9,
        /// <summary>
        /// Erreur de connexion à la licence dû à un problème lié à la base de données ou autre
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorCantAddingSession")]LicenceConnexionErreurProblemeAjoutSession  = 10,
        /// <summary>
        /// Erreur de connexion à la licence dû au fait que la version du Service Web du Report n'est pas la meme que la version du Report Desktop
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorServerVersion")]LicenceConnexionErreurProblemeVersionServeur = 11,
        /// <summary>
        /// Erreur de connexion à la licence dû au fait que la licence à donc on essaie de se connecter est déjà utilisée sur le serveur
        /// Un compte fantome est déjà connecté à cette licence
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorLicenseAlreadyUsedByGost")]LicenceConnexionErreurLicenceDejaUtilisedParFantome = 12,
        /// <summary>
        /// Ferméture du report Desktop (qui entraine la déconnexion)
        /// </summary>
        [EnumMember(Value = "LicenseDeconnection")]LicenceDeconnexion = 13,
        /// <summary>
        /// Connexion au projet avec succés.
        /// </summary>
        [EnumMember(Value = "ProjectConnection")]ConnexionProjetOk = 14,
        /// <summary>
        /// Deconnexion du projet avec succés.
        /// </summary>
        [EnumMember(Value = "ProjectDeconnection")]DeconnexionProjet = 15,
        /// <summary>
        /// Erreur de connexion au projet, dû au fait que le projet est déjà utilisé.
        /// </summary>
        [EnumMember(Value = "ProjectConnectionErrorAlreadyUsed")]ConnexionProjetErreurProjetDejaEnCoursUtilisation = 16,
        /// <summary>
        /// Erreur de connexion au projet, dû au fait que l'un des produits de ce projet est déjà connecté.
        /// </summary>
        [EnumMember(Value = "ProjectConnectionErrorProductAlreadyConnected")]ConnexionProjetErreurDejaConnectedProduit = 17,
        /// <summary>
        /// Erreur de connexion au projet, dû au fait que la version du projet n'est pas compatible avec la version du produit
        /// </summary>
        [EnumMember(Value = "ProjectConnectionErrorBadVersion")]ConnexionProjetErreurProblemeVersion        = 18,
        /// <summary>
        /// Erreur de connexion au projet, dû au fait que le mot de passe du projet n'est pas le bon
        /// </summary>
        [EnumMember(Value = "ProjectConnectionErrorWrongPasswordLogin")]ConnexionProjetErreurMauvaisLoginPassword   = 19,
        /// <summary>
        /// Execution du rapport par l'utilisateur
        /// </summary>
        [EnumMember(Value = "ExecutionReport")]ExecutionReport = 20,
        /// <summary>
        /// Expedition du rapport par diffusion
        /// </summary>
        [EnumMember(Value = "ExpeditionDistribution")]ExpeditionDiffusion = 21,
        /// <summary>
        /// Exécution de l'ETL de transfert de données
        /// </summary>
        [EnumMember(Value = "ETL")]ETL = 22,
        /// <summary>
        /// Enregistrement du Modele
        /// </summary>
        [EnumMember(Value = "SaveModel")]EnregistrementModele = 23,
        /// <summary>
        /// Enregistrement de la Connexion
        /// </summary>
        [EnumMember(Value = "SaveConnection")]EnregistrementConnexion = 24,
		/// <summary>
		/// Undo redo sur modele
		/// </summary>
		[EnumMember(Value = "UndoRedo")]UndoRedo = 25,
        /// <summary>
        /// Enregistrement du Dossier
        /// </summary>
        [EnumMember(Value = "SaveFolder")]EnregistrementDossier = 26,
        /// <summary>
        /// Sauvegarde de l'état de l'activation de la connexion SSL qui n'est pas opérationnel
        /// </summary>
        [EnumMember(Value = "ConnexionSSL")]ConnexionSSLNotOperational = 27,

        /// <summary>
        /// Erreur de connexion à la licence dû au fait que la licence est inactive
        /// </summary>
        [EnumMember(Value = "LicenseConnectionErrorLicenceInactive")]LicenceConnexionErreurLicenceInactive = 28,

        /// <summary>
        /// Début de l'exécution d'un ETL
        /// </summary>
        [EnumMember(Value = "ETLStart")]ETLDebut = 29,
        /// <summary>
        /// Fin de l'exécution d'un ETL réussi uniquement
        /// </summary>
        [EnumMember(Value = "ETLEnd")]ETLFin = 30,
        /// <summary>
        /// Annulation de l'exécution d'un ETL 
        /// </summary>
        [EnumMember(Value = "ETLCancel")]ETLAnnuler = 31,
        /// <summary>
        /// Mettre en pause l'exécution d'un ETL 
        /// </summary>
        [EnumMember(Value = "ETLPause")]ETLMettreEnPause = 32,
        /// <summary>
        /// Reprendre l'exécution d'un ETL 
        /// </summary>
        [EnumMember(Value = "ETLResume")]ETLReprendre = 33,
        /// <summary>
        /// Connexion et déconnexion de la console Web à une session du projet
        /// </summary>
        [EnumMember(Value = "WebConsoleConnection")]CONNEXION_CONSOLEWEB = 34,
        [EnumMember(Value = "WebConsoleDeconnection")]DECONNEXION_CONSOLEWEB = 35,
    }
}
