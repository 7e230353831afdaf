/*
 * SMTP client-credential strategy. It claims a pair when the client is a TClient and the
 * parameters are a TAuthentificationParametres, then signs the MailKit SmtpClient in with OAuth2,
 * using the sender address and a token from GetAccessToken. Control passes from the base
 * Authentifier (parameter check) to this override (client and SMTP-parameter checks) and then to
 * the public static Authentifier. That last method turns every exception into a failed
 * RetourAvecErreur instead of throwing.
 */
using System;
using System.Linq;
using MailKit.Net.Smtp;
using MailKit.Security;
using Microsoft.Identity.Client;
using MyCore.FW.Classe;
using MyException.FW.Classe;
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using MyKernel.BI.Authentification;
using MyTranslation.FW;

namespace MyKernel.BI.Authentification
{
    public sealed class AuthentificationClientCredentialStrategieSMTP<TClient, TAuthentificationParametres>
        : AuthentificationClientCredentialStrategieBase<TAuthentificationParametres>
        where TClient : SmtpClient
        where TAuthentificationParametres : AuthentificationClientCredentialParametresSMTP
    {
        public override bool PeutGerer<TClientAuthentification, TParametres>(TClientAuthentification clientAuthentification, TParametres authentificationParametres)
        {
            // Both tests must pass: a matching client with other parameters, or matching
            // parameters with another client, is declined.
            return clientAuthentification is TClient && authentificationParametres is TAuthentificationParametres;
        }

        protected override RetourAvecErreur Authentifier<TClientAuthentification>(TClientAuthentification clientAuthentification, AuthentificationClientCredentialParametres authentificationParametres)
        {
            // Type mismatches in this override throw InterneException; only failures inside the
            // static method become error results.
            if (clientAuthentification is not SmtpClient parametres)
            {
                throw new InterneException(
                    "Mauvais type d'argument. Donnï¿½=" + clientAuthentification.GetType() + ", Attendu=" +
                    typeof(SmtpClient));
            }
            
            if (authentificationParametres is not AuthentificationClientCredentialParametresSMTP parametresTyped)
            {
                throw new InterneException("Mauvais type d'argument. Donnï¿½=" + authentificationParametres.GetType() + ", Attendu=" + typeof(AuthentificationClientCredentialParametresSMTP));
            }
            
            return Authentifier(parametres, parametresTyped);
        }

        public static RetourAvecErreur Authentifier(SmtpClient clientAuthentification, AuthentificationClientCredentialParametresSMTP parametres)
        {
            try
            {
                // The token is fetched inside the try, so MSAL failures are caught below as well.
                var oauth2 = new SaslMechanismOAuth2(parametres.EmailExpediteur, GetAccessToken(parametres));
                clientAuthentification.Authenticate(oauth2);
            }
            catch (AuthenticationException e1)
            {
                return new RetourAvecErreur(
                    false, 
                    SmtpHelper.TraduireSmtpErreur(e1),
                    e1.Message
                    );
            }            
            catch (SmtpCommandException e)
            {
                return new RetourAvecErreur(
                    false, 
                    SmtpHelper.TraduireSmtpErreur(e),
                    e.Message
                    );
            }
            catch (AggregateException e)
            {
                // Only the first MsalServiceException among the inner exceptions is translated.
                // Any other AggregateException falls back to the mailbox-unreachable message, with
                // the exception attached.
                var e2 = e.InnerExceptions.OfType<MsalServiceException>().FirstOrDefault();
                if (e2 != null)
                {
                    return new RetourAvecErreur(
                        false, 
                        SmtpHelper.TraduireMsalErreur(e2),
                        e2.Message
                    );
                }
                return new RetourAvecErreur(
                    e, 
                    false, 
                    Traduction.rs_ErreurSMTPBoiteMailInjoignable
                );
            }
            catch (Exception e)
            {
                // This last catch covers whatever the more specific catches above let through, so
                // the method itself does not throw.
                return new RetourAvecErreur(
                    e, 
                    false, 
                    Traduction.rs_ErreurSMTPBoiteMailInjoignable
                );
            }

            
            // Reached only when Authenticate returned without throwing.
            return RetourAvecErreur.OperationReussie;
        }
    }
}
