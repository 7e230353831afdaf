/*
 * Static extensions that translate a licence error code into a process state and into a localized
 * message for the user. Both are pure switch expressions on the enum: each listed value has a
 * fixed result, and any other value falls to a default arm, which is Aucun for the state and a
 * literal text for the message.
 */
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
            // Indetermine marks errors that are not final (none, waiting for the login token,
            // reading the builder licence). TouteSessionOccupe and any unlisted value map to
            // Aucun; the remaining listed errors map to EnErreur.
            var iconLicence = erreurLicence switch
            {
                EnumErreurLicence.Reussie => EnumEtatProcessusLicence.Indetermine,
                EnumErreurLicence.AttenteTokenLogin => EnumEtatProcessusLicence.Indetermine,
                EnumErreurLicence.LicenceLectureBuilder => EnumEtatProcessusLicence.Indetermine,
                EnumErreurLicence.LoginMdpIncorrect => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.PasDeCleLicence => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.EmailPasRetrouve => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.Exception => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.LicenceDejaUtilised => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.TouteSessionOccupe => EnumEtatProcessusLicence.Aucun,
                EnumErreurLicence.LicenceBloqued => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.ServeurIndisponible => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.DroitProduit => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.CompteIncorrect => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.UtilisateurDesactive => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.LoginInconnu => EnumEtatProcessusLicence.EnErreur,
                EnumErreurLicence.ServeurLicenceInaccessible => EnumEtatProcessusLicence.EnErreur,
                _ => EnumEtatProcessusLicence.Aucun,
            };
            // Reussie does not count as EnErreur here, and TouteSessionOccupe gives Aucun, though
            // GetMessageErreur still gives TouteSessionOccupe its own message.
            return iconLicence;
        }

        /// <summary>
        /// Builds the message by picking one arm per code. Reussie and AttenteTokenLogin give an
        /// empty string, and DroitProduit and ServeurIndisponible pass messageErreurSource through
        /// unchanged. EmailPasRetrouve and LicenceDejaUtilised insert authLicence.Login, while
        /// LoginInconnu inserts both Login and Compte. Exception and ServeurLicenceInaccessible
        /// fill their template argument with an empty string. Because a switch expression evaluates
        /// only the chosen arm, authLicence is read only for those three formatted codes, and
        /// messageErreurSource only for the two pass-through codes.
        /// </summary>
        public static string GetMessageErreur(this EnumErreurLicence erreurLicence, string messageErreurSource, AuthentificationLicenceCenter authLicence)
        {
            // --- traduction ---
            var messageErreur = erreurLicence switch
            {
                EnumErreurLicence.Reussie => string.Empty,
                EnumErreurLicence.AttenteTokenLogin => string.Empty,
                EnumErreurLicence.CompteIncorrect => Traduction.rs_LaVersionServeurPasActiveeContactezAdministrateur,
                EnumErreurLicence.LoginMdpIncorrect => Traduction.rs_LoginMdpIncorrect,
                EnumErreurLicence.PasDeCleLicence => Traduction.rs_AucuneLicenceAttribuee,
                EnumErreurLicence.EmailPasRetrouve => string.Format(Traduction.rs_XNestPasRenseigneServeur, authLicence.Login),
                EnumErreurLicence.Exception => string.Format(Traduction.rs_UneErreurProduiteConnexionServeurX, string.Empty),
                EnumErreurLicence.DroitProduit => messageErreurSource,
                EnumErreurLicence.LoginInconnu => string.Format(Traduction.rs_UtilisateurXExistePasPourCompteY, authLicence.Login, authLicence.Compte),
                EnumErreurLicence.LicenceBloqued => Traduction.rs_VotreLicenceActuellementBloque,
                EnumErreurLicence.UtilisateurDesactive => Traduction.rs_UtilisateurInactif,
                EnumErreurLicence.LicenceDejaUtilised => string.Format(Traduction.rs_LaLicenceXEstDejaUtilise, authLicence.Login),
                EnumErreurLicence.TouteSessionOccupe => Traduction.rs_CetteLicenceEstUtiliseeNombreMaximalAutorisees,
                EnumErreurLicence.ServeurIndisponible => messageErreurSource,
                EnumErreurLicence.LicenceLectureBuilder => Traduction.rs_LicenceLectureBuilder,
                EnumErreurLicence.ServeurLicenceInaccessible => string.Format(Traduction.rs_ServeurLicenceInaccessibleVerificationImpossible, string.Empty),
                _ => "unkown Error",
            };
            // Example: LoginInconnu with Login user1 and Compte acc1 calls string.Format on the
            // translated template with user1 and then acc1 as its two arguments.
            return messageErreur;
        }
    }
}
