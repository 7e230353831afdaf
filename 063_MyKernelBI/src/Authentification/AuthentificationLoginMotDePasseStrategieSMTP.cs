/*
 * Authenticates a MailKit SMTP client with a login and password. PeutGerer accepts a client and
 * parameter pair only when the client is a TClient and the parameters are a
 * TAuthentificationParametres. Authentifier decrypts the stored password and picks the user name.
 * It then calls the client's Authenticate and turns the outcome into a RetourAvecErreur: success,
 * a translated SMTP message, or a generic unreachable-mailbox message.
 */
using System;
using MyException.FW.Classe;
using GalroVik.FW.Cryptage;
using GalroVik.FW.Helper;
using MyTranslation.FW;
namespace MyKernel.BI.Authentification;
public sealed class AuthentificationLoginMotDePasseStrategieSMTP<TClient, TAuthentificationParametres> : AuthentificationLoginMotDePasseStrategieBase<TAuthentificationParametres> where TClient : MailKit.Net.Smtp.SmtpClient where TAuthentificationParametres : AuthentificationLoginMotDePasseParametres
{
    public override bool PeutGerer<TClientAuthentification, TParametres>(TClientAuthentification clientAuthentification, TParametres authentificationParametres)
    {
        // Both type tests must pass; a matching client with other parameter types is refused.
        if (clientAuthentification is TClient)
        {
            return authentificationParametres is TAuthentificationParametres;
        }
        return false;
    }
    protected override RetourAvecErreur Authentifier<TClientAuthentification>(TClientAuthentification clientAuthentification, AuthentificationLoginMotDePasseParametres parametres)
    {
        // The parameters must be the SMTP subtype, not just the base login/password type; any
        // other pair reaches the InterneException at the end.
        if (clientAuthentification is MailKit.Net.Smtp.SmtpClient client && parametres is AuthentificationLoginMotDePasseParametresSMTP parametresSmtp)
        {
            // MyDES.DeCrypter gets the encrypted password, with the login passed as its second
            // argument.
            string clear = MyDES.DeCrypter(parametresSmtp.MotDePasseCrypted, parametresSmtp.Login);
            // An empty or null login falls back to the sender address, so a blank login still
            // authenticates as the sender.
            string utilisateurMail = (string.IsNullOrEmpty(parametresSmtp.Login) ? parametresSmtp.EmailExpediteur : parametresSmtp.Login);
            try
            {
                client.Authenticate(utilisateurMail, clear);
                return RetourAvecErreur.OperationReussie;
            }
            catch (MailKit.Security.AuthenticationException ex)
            {
                return new RetourAvecErreur(false, SmtpHelper.TraduireSmtpErreur(ex), ex.Message);
            }
            catch (MailKit.Net.Smtp.SmtpCommandException ex2)
            {
                return new RetourAvecErreur(false, SmtpHelper.TraduireSmtpErreur(ex2), ex2.Message);
            }
            catch (Exception ex3)
            {
                // Any other exception, such as a connection error, gives the unreachable-mailbox
                // message, with the exception text as detail.
                return new RetourAvecErreur(false, Traduction.rs_ErreurSMTPBoiteMailInjoignable, ex3.Message);
            }
        }
        throw new MyCore.FW.Classe.InterneException($"Type d'authentification {clientAuthentification.GetType()}, attendu {typeof(TClient)}");
    }
}
