using MyIdentity.BI;
using MyIdentity.BI.MyEnum;
using MyTranslation.FW;
using ServerIdentity.CustomUsers;
using ServerIdentity.Repository;

namespace ServerIdentity.Helper
{
    public static class UserRepositoryHelper
    {
        /// <summary>
        /// Retourne l'état du processus de licence
        /// </summary>
        /// <param name="erreurLicence"></param>
        /// <returns></returns>
        public static EnumEtatProcessusLicence ToEnumEtatProcessusLicence(this EnumErreurLicence erreurLicence)
        {
            // INDETERMINE marks errors that are not final (none, waiting for the login token,
            // reading the builder licence). LICENCE_CSAutreClient and any unlisted value map to
            // NONE; the remaining listed errors map to EN_ERREUR.
            var iconLicence = erreurLicence switch
            {
                EnumErreurLicence.NONE => EnumEtatProcessusLicence.INDETERMINE,
                EnumErreurLicence.ERREUR_ATTENTE_TOKEN_LOGIN => EnumEtatProcessusLicence.INDETERMINE,
                EnumErreurLicence.LICENCE_LECTURE_BUILDER => EnumEtatProcessusLicence.INDETERMINE,
                EnumErreurLicence.LOGIN_INCORRECT => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.PAS_DE_LICENCE_ATTRIBEE => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.SERVEUR_NON_RENSEIGNE => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.ERREUR_EXCEPTION => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.LICENCE_DEJA_UTILISE => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.LICENCE_CSAutreClient => EnumEtatProcessusLicence.NONE,
                EnumErreurLicence.BLOCAGE_LICENCE => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.ERREUR_TIMEOUTSERVEUR => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.LA_LICENCE_CHOISI_N_EST_PAS_COMPATIBLE => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.A_AUTHENTIFIER_EST_INCONNU => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.UTILISATEUR_DESACTIVE => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.UTILISATEUR_N_EXISTE_PAS => EnumEtatProcessusLicence.EN_ERREUR,
                EnumErreurLicence.ERREUR_SERVEUR_INACCESSIBLE => EnumEtatProcessusLicence.EN_ERREUR,
                _ => EnumEtatProcessusLicence.NONE,
            };
            return iconLicence;
        }

        public static string GetMessageErreur(this EnumErreurLicence erreurLicence, string messageErreurSource, AuthentificationLicenceCenter authLicence)
        {
            // --- traduction ---
            var messageErreur = erreurLicence switch
            {
                EnumErreurLicence.NONE => string.Empty,
                EnumErreurLicence.ERREUR_ATTENTE_TOKEN_LOGIN => string.Empty,
                EnumErreurLicence.A_AUTHENTIFIER_EST_INCONNU => Traduction.rs_LaVersionServeurPasActiveeContactezAdministrateur,
                EnumErreurLicence.LOGIN_INCORRECT => Traduction.rs_LoginMdpIncorrect,
                EnumErreurLicence.PAS_DE_LICENCE_ATTRIBEE => Traduction.rs_AucuneLicenceAttribuee,
                EnumErreurLicence.SERVEUR_NON_RENSEIGNE => string.Format(Traduction.rs_XNestPasRenseigneServeur, authLicence.Login),
                EnumErreurLicence.ERREUR_EXCEPTION => string.Format(Traduction.rs_UneErreurProduiteConnexionServeurX, string.Empty),
                EnumErreurLicence.LA_LICENCE_CHOISI_N_EST_PAS_COMPATIBLE => messageErreurSource,
                EnumErreurLicence.UTILISATEUR_N_EXISTE_PAS => string.Format(Traduction.rs_UtilisateurXExistePasPourCompteY, authLicence.Login, authLicence.Compte),
                EnumErreurLicence.BLOCAGE_LICENCE => Traduction.rs_VotreLicenceActuellementBloque,
                EnumErreurLicence.UTILISATEUR_DESACTIVE => Traduction.rs_UtilisateurInactif,
                EnumErreurLicence.LICENCE_DEJA_UTILISE => string.Format(Traduction.rs_LaLicenceXEstDejaUtilise, authLicence.Login),
                EnumErreurLicence.LICENCE_CSAutreClient => Traduction.rs_CetteLicenceEstUtiliseeNombreMaximalAutorisees,
                EnumErreurLicence.ERREUR_TIMEOUTSERVEUR => messageErreurSource,
                EnumErreurLicence.LICENCE_LECTURE_BUILDER => Traduction.rs_LicenceLectureBuilder,
                EnumErreurLicence.ERREUR_SERVEUR_INACCESSIBLE => string.Format(Traduction.rs_ServeurLicenceInaccessibleVerificationImpossible, string.Empty),
                _ => "unkown Error",
            };
            return messageErreur;
        }
    }
}
