using MailKit.Net.Smtp;
using MailKit.Security;

namespace GalroVik.FW.Helper
{
    public static partial class SmtpHelper
    {
        /// <summary>
        /// Identifiants refusés par le serveur : même libellé que le statut AuthenticationInvalidCredentials,
        /// le message de MailKit sinon.
        /// </summary>
        public static string TraduireSmtpErreur(AuthenticationException ex)
        {
            string smtpLog = TraductionSmtpErreur(SmtpStatusCode.AuthenticationInvalidCredentials);
            return !string.IsNullOrEmpty(smtpLog) ? smtpLog : ex.Message;
        }
    }
}
