/*
 * Turns each EnumTypeActivite value into a fixed French label for display or logging. A single
 * extension method does this with a switch: each listed member returns a constant string, and any
 * other value throws.
 */
using System;

namespace MyIdentity.Server.MyEnum
{
    /// <summary>
    /// Static so that GetLibelle can be declared as an extension method. The class holds no state,
    /// so calls from any thread give the same result.
    /// </summary>
    public static class EnumTypeActiviteHelper
    {
        /// <summary>
        /// Callers write value.GetLibelle(). The switch compares by enum value, so two members
        /// sharing one underlying number would hit whichever case is matched first. No labels are
        /// looked up elsewhere, so changing a string here changes it everywhere the method is used.
        /// </summary>
        public static string GetLibelle(this EnumTypeActivite etatTraitement)
        {
            switch (etatTraitement)
            {
                case EnumTypeActivite.DemarageService:
                    return "Serveur d'identité démarré !";

                case EnumTypeActivite.ArretService:
                    return "Serveur d'identité arrêté !";

                case EnumTypeActivite.LicenceConnexionOk:
                    return "Connexion à la licence accordé.";

                case EnumTypeActivite.LicenceConnexionErreurPasDeLicencePourMail:
                    return "Aucune licence pour cet email";

                case EnumTypeActivite.LicenceConnexionErreurMauvaisMotDePasse:
                    return "Mauvais mot de passe";

                case EnumTypeActivite.LicenceConnexionErreurAccesDomaine:
                    return "Connexion refusée : Différents Domaines (Mode Normal, Simulation, Formation)";

                case EnumTypeActivite.LicenceConnexionErreurPasDeCleLicence:
                    return "Licence non trouvé";

                case EnumTypeActivite.LicenceConnexionErreurLicenceBloqued:
                    return "Connexion refusée : Licence Bloquée (Contactez le distributeur)";

                case EnumTypeActivite.LicenceConnexionErreurLicenceDejaUtilised:
                    return "Connexion refusée : Licence déjà utilisée";

                case EnumTypeActivite.LicenceConnexionErreurTouteSessionsOccuped:
                    return "Connexion refusée : Toutes les licences sont occupées";

                case EnumTypeActivite.LicenceConnexionErreurProblemeAjoutSession:
                    return "Connexion refusée : Problème ajout de session";

                case EnumTypeActivite.LicenceConnexionErreurProblemeVersionServeur:
                    return "Connexion refusée bad Version Serveur";

                case EnumTypeActivite.LicenceConnexionErreurLicenceInactive:
                    return "Connexion refusée : Licence Inactive (Contactez le distributeur)";

                // The text is nearly the same as the LicenceConnexionErreurLicenceDejaUtilised
                // label, differing only by one accent. A log line built from the label alone
                // therefore cannot tell the two refusals apart; record the enum value too if that
                // difference matters.
                case EnumTypeActivite.LicenceConnexionErreurLicenceDejaUtilisedParFantome:
                    return "Connexion refusée : Licence déjà utilisé";

                case EnumTypeActivite.LicenceDeconnexion:
                    return "Deconnexion Licence";

                case EnumTypeActivite.ConnexionProjetOk:
                    return "Connexion au projet accordé.";

                case EnumTypeActivite.DeconnexionProjet:
                    return "Déconnexion du projet.";

                case EnumTypeActivite.ConnexionProjetErreurProjetDejaEnCoursUtilisation:
                    return "Erreur : Projet déjà en cours d'utilisation";

                case EnumTypeActivite.ConnexionProjetErreurDejaConnectedProduit:
                    return "Erreur : Déjà connecté";

                // The returned text ends with a colon and no detail. Any version information has
                // to be appended by the caller.
                case EnumTypeActivite.ConnexionProjetErreurProblemeVersion:
                    return "Erreur : Problème de Version :";

                case EnumTypeActivite.ConnexionProjetErreurMauvaisLoginPassword:
                    return "Login ou Password incorect";

                case EnumTypeActivite.EnregistrementModele:
                    return "Enregistrement d'un modèle";

                case EnumTypeActivite.EnregistrementConnexion:
                    return "Connexion à une source de données";

                case EnumTypeActivite.EnregistrementDossier:
                    return "Enregistrement d'un dossier";

                case EnumTypeActivite.UndoRedo:
                    return "Modification de l’enregistrement";

                case EnumTypeActivite.ExecutionReport:
                    return "Création d’un rapport";

                case EnumTypeActivite.ExpeditionDiffusion:
                    return "Expedition / Diffusion";

                case EnumTypeActivite.ETL:
                    return "Extraction Transformation Load";

                case EnumTypeActivite.ConnexionSSLNotOperational:
                    return "Connexion SSL non opérationnelle";

                case EnumTypeActivite.ETLDebut:
                    return "Début ETL";

                case EnumTypeActivite.ETLFin:
                    return "Fin ETL";

                // Unlike the other ETL labels, this one does not mention ETL. Shown on its own, it
                // reads as a generic cancellation.
                case EnumTypeActivite.ETLAnnuler:
                    return "Annulé";

                case EnumTypeActivite.ETLMettreEnPause:
                    return "Pause ETL";

                case EnumTypeActivite.ETLReprendre:
                    return "Reprise ETL";

                case EnumTypeActivite.CONNEXION_CONSOLEWEB:
                    return "Connexion console Web";

                case EnumTypeActivite.DECONNEXION_CONSOLEWEB:
                    return "Déconnexion console Web";

                // Reached by any value without a case above, such as an integer cast to the enum
                // with no named member, or a member added to EnumTypeActivite without a matching
                // case here. It throws ArgumentOutOfRangeException with the parameter name and the
                // offending value and uses the default message. Every new enum member therefore
                // needs a case here, or callers fail at run time.
                default:
                    throw new ArgumentOutOfRangeException(nameof(etatTraitement), etatTraitement, null);
            }
        }
    }
}
