using MailKit.Net.Smtp;
using Microsoft.Identity.Client;
using GalroVik.FW.Authentification;
using GalroVik.FW.Interface;
using MyTranslation.FW;
using System;

namespace GalroVik.FW.Helper
{
    /// <summary>Classe statique d'aide pour la connexion aux SMTP classiques</summary>
    public static partial class SmtpHelper
    {
        #region OAuth
        /// <summary>
        /// The {0} placeholder takes the tenant ID in GetExchangeAuthority; keep exactly one
        /// placeholder or the format call changes meaning.
        /// </summary>
        public const String EXCHANGE_AUTORITY_DEFAUT = "https://login.microsoftonline.com/{0}";
        public const String EXCHANGE_SCOPE_DEFAUT    = "https://outlook.office365.com/.default";

        /// <summary>
        /// Retourne l'url de l'autorité pour l'échange (url avec le tenant ID donné)
        /// </summary>
        /// <param name="tenantId">Tenant ID de l'échange</param>
        public static String GetExchangeAuthority(string tenantId) {
            return string.Format(SmtpHelper.EXCHANGE_AUTORITY_DEFAUT, tenantId);
        }
        #endregion OAuth

        /// <summary>
        /// Port standard des serveurs SMTP
        /// </summary>
        public const int PORT_PAR_DEFAUT = 25;

        /// <summary>
        /// Port standard des serveurs SMTP utilisant TLS
        /// </summary>
        public const int PORT_PAR_DEFAUT_TLS = 587;

        /// <summary>
        /// Schéma pour signaler que l'on utilise une connexion SMTPS
        /// </summary>
        public const string SHEMA_SMTPS = "smtps";

        /// <summary>
        /// Schéma pour signaler que l'on utilise une connexion SMTP (pour le bypass de connexion TLS)
        /// </summary>
        public const string SHEMA_SMTP = "smtp";

        /// <summary>
        /// Serveur SMTP ExchangeOnline
        /// </summary>
        public const string SERVEUR_EXCHANGEONLINE = "smtp.office365.com";

        /// <summary>
        /// Serveur SMTP ExchangeOnline pour l'authentification Basique
        /// </summary>
        public const string SERVEUR_EXCHANGEONLINELEGACY = "smtp-legacy.office365.com";

        /// <summary>
        /// Returns true if the serveur is a ExchangeOnLine serveur
        /// </summary>
        /// <param name="parametres">SMTP serveur (can not be seen in IMyMail due to dependency issue)</param>
        /// <returns>Whether on not the serveur is a ExchangeOnline serveur</returns>
        public static bool IsEchangeOnline(this IAuthentificationParametres parametres)
        {
            // This is an exact host match, ignoring case, so the legacy host and any other name
            // return false. A null ServeurURI throws here.
            return parametres.ServeurURI.Host.Equals(SmtpHelper.SERVEUR_EXCHANGEONLINE, StringComparison.OrdinalIgnoreCase);
        }

        #region Gmail complètement obsolete
        /// <summary>
        /// GMail serveur global
        /// </summary>
        public const string SERVEUR_GMAIL = "smtp.gmail.com";

        /// <summary>
        /// Autorité Gmail pour l'authentification
        /// </summary>
        public const String GOOGLE_AUTORITY_DEFAUT = "https://accounts.google.com";

        /// <summary>
        /// Scope Gmail pour l'authentification
        /// </summary>
        public const String GOOGLE_SCOPE_DEFAUT    = "https://mail.google.com/";
        #endregion Gmail complètement obsolete

        /// <summary>
        /// Retourne true si URI pointe sur un montage SMTPS
        /// </summary>
        /// <param name="serveurSMTP">Serveur SMTP</param>
        /// <returns></returns>
        public static bool IsSmtps(this IServeurSMTP serveurSMTP)
        {
            // Only the "smtps" scheme returns true; "smtp" or any other scheme returns false.
            return string.Equals(serveurSMTP.AuthentificationParametres.ServeurURI.Scheme, SHEMA_SMTPS, StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>Retourne le libellé du retour donné par le serveur SMTP</summary>
        /// <param name="ex">Exception envoyée par MailKit</param>
        /// <returns>Libellé traduit du message de retour</returns>
        public static string TraduireSmtpErreur(SmtpCommandException ex)
        {
            // An empty result means the status code has no specific translation.
            string smtpLog = TraductionSmtpErreur(ex.StatusCode);

            // The raw MailKit message is the fallback, so codes without a translation still
            // produce some text.
            if (!string.IsNullOrEmpty(smtpLog))
                return smtpLog;
            else
                return ex.Message;
        }

        /// <summary>Retourne la traduction du status SMTP</summary>
        /// <param name="status">Status SMTP</param>
        /// <returns>Libellé traduit du message de retour</returns>
        private static string TraductionSmtpErreur(SmtpStatusCode status)
        {
            switch (status)
            {
                case SmtpStatusCode.ServiceNotAvailable:
                    return Traduction.rs_ErreurSMTPServiceNonJoignable;
                // These codes are cast from numbers to SmtpStatusCode, so matching depends on the
                // numeric value the server sent.
                case (SmtpStatusCode)422:
                    return Traduction.rs_ErreurSMTPBoiteMailPleine;
                case (SmtpStatusCode)430:
                    return Traduction.rs_ErreurSMTPMapiExceptionLogonFailed;
                case (SmtpStatusCode)441:
                    return Traduction.rs_ErreurSMTPServeurDestinataireNeRepondPas;
                case (SmtpStatusCode)442:
                    return Traduction.rs_ErreurSMTPConnexionPerdueLorsDeLEnvoi;
                case SmtpStatusCode.MailboxBusy:
                    return Traduction.rs_ErreurSMTPBoiteMailInjoignable;
                case SmtpStatusCode.InsufficientStorage:
                    return Traduction.rs_ErreurSMTPStockageInsuffisant;
                case SmtpStatusCode.AuthenticationInvalidCredentials:
                    return Traduction.rs_ErreurSMTPServeurRefuseEnvoi;
                // Several syntax and sequence errors are grouped under one user message on
                // purpose; add new command errors here, not as separate cases.
                case SmtpStatusCode.SyntaxError:
                case SmtpStatusCode.CommandParameterNotImplemented:
                case SmtpStatusCode.BadCommandSequence:
                case SmtpStatusCode.CommandNotImplemented:
                case SmtpStatusCode.CommandUnrecognized:
                    return Traduction.rs_ErreurSMTPCommandeNonReconnue;
                case SmtpStatusCode.AuthenticationRequired:
                    return Traduction.rs_LeServeurSortantRequiertAuthentification;
                case SmtpStatusCode.MailboxUnavailable:
                    return Traduction.rs_ErreurSMTPBoiteMailInexistanteOuBloqued;
                case SmtpStatusCode.ExceededStorageAllocation:
                    return Traduction.rs_ErreurSMTPMailTropVolumineux;
                case SmtpStatusCode.MailboxNameNotAllowed:
                    return Traduction.rs_ErreurSMTPAdresseMailDestinataireIncorrecte;
                case SmtpStatusCode.TransactionFailed:
                    return Traduction.rs_ErreurSMTPMailSpamOuBlacklisted;

                // En dernier (si il n'y a pas d'erreur :
                default:
                    return string.Empty;
                }
        }

        /// <summary>
        /// Retourne le message d'erreur personnalisé pour MSAL
        /// </summary>
        /// <param name="msalEx">Exception retournée par MSAL</param>
        /// <returns>Traduction du message</returns>
        public static string TraduireMsalErreur(MsalServiceException msalEx)
        {
            string message = msalEx.Message;
            // A null message skips every test and gets the generic translation.
            if (message != null)
            {
                // Checks run in order and the first substring found wins, so a message containing
                // several markers gets the earliest one's translation.
                if (message.Contains("The provided value for the input parameter 'client_id' is not valid"))
                {
                    return Traduction.rs_ErreurMsalClientIdInvalide;
                }

                if (message.Contains("AADSTS7000215"))
                {
                    return Traduction.rs_ErreurMsalClientSecretInvalide;
                }

                if (message.Contains("unauthorized_client"))
                {
                    return Traduction.rs_ErreurMsalAccessDenied;
                }

                if (message.Contains("Specified Resource Url values are malformed"))
                {
                    return Traduction.rs_ErreurMsalAuthorityUrlInvalide;
                }

                // Same substring test as above: a message containing this text gets the
                // tenant-not-found translation.
                if (message.Contains("<TENANT_INTROUVABLE_PLACEHOLDER>"))
                {
                    return Traduction.rs_ErreurMsalTenantIntrouvable;
                }
            }

            // Toutes les autres
            return Traduction.rs_ErreurMsalGenerique;
        }
    }
}
