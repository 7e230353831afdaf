/*
 * Sends one email over SMTP with MailKit and reports the outcome as a RetourAvecErreurEtWarning
 * instead of throwing. Envoyer first checks the server setting and the sender, reply and recipient
 * addresses, and returns early without opening a connection if any is missing. It then connects,
 * authenticates through AuthentificationService, builds the message with ConstruireEmail, sends it
 * and disconnects. Each exception is logged through Journal and turned into an error or warning
 * result. The class holds no state, so one instance can serve any number of calls.
 */
using MailKit.Net.Smtp;
using MailKit.Security;
using MimeKit;
using MyCore.FW.Helper;
using MyException.FW.Classe;
using MyException.FW.Interface;
using GalroVik.FW;
using GalroVik.FW.Authentification;
using GalroVik.FW.Helper;
using GalroVik.FW.Interface;
using MyTranslation.FW;
using System;
using System.IO;
using System.Linq;
using System.Net.Security;

namespace MyEmail.FW.Classe
{
    public class MailService
    {
        #region Constructeur

        public MailService()
        {
        }

        #endregion Constructeur

        #region Méthode Private - Methods

        /// <summary>
        /// Builds the MIME message; the display name nomExpediteur is reused for both the From and
        /// the Reply-To mailbox.
        /// </summary>
        private MimeMessage ConstruireEmail(string nomExpediteur, string from, string replyTo, string to, string sujet, string corps, Boolean isCorpsHtml, params Tuple<string, string, bool>[] pieceJointes)
        {
            MimeMessage email = new MimeMessage();
            email.From.Add(new MailboxAddress(nomExpediteur, from));
            email.ReplyTo.Add(new MailboxAddress(nomExpediteur, replyTo));
            foreach (string destinatiare in to.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Trim removes the space left after each semicolon; recipients get no display
                // name.
                email.To.Add(new MailboxAddress(string.Empty, destinatiare.Trim()));
            }
            email.Subject = sujet;

            BodyBuilder bodyBuilder = new BodyBuilder();
            // Only one body part is set, either HTML or plain text, depending on the flag.
            if (isCorpsHtml)
                bodyBuilder.HtmlBody = corps;
            else
                bodyBuilder.TextBody = corps;

            if (pieceJointes != null)
            {
                // Paths that do not exist on disk are skipped silently, so a missing attachment
                // never stops the send.
                foreach (Tuple<string, string, bool> pieceJointe in pieceJointes.Where(pieceJointe => File.Exists(pieceJointe.Item1)))
                {
                    // Item1 : Le chemin complet sur disque de la pièce jointe
                    // Item2 : Le nom de la pièce jointe.
                    byte[] binary = File.ReadAllBytes(pieceJointe.Item1);
                    // The whole file is read into memory and attached under the name in Item2, not
                    // under its disk file name.
                    bodyBuilder.Attachments.Add(pieceJointe.Item2, binary);
                }
            }

            email.Body = bodyBuilder.ToMessageBody();
            return email;
        }

        #endregion Méthode Private - Methods

        #region API - Methods

        /// <summary>
        /// Envoi un Email
        /// </summary>
        /// <param name="serveurSMTP">L'instance du serveur SMTP d'envoi</param>
        /// <param name="nomExpediteur">Nom d'affichage de l'expediteur</param>
        /// <param name="from">Adresse mail expéditeur</param>
        /// <param name="replyTo">Adresse mail auquel seront envoyés les réponses</param>
        /// <param name="to">Adresse mail du ou des destinatairess</param>
        /// <param name="sujet">Sujet du mail</param>
        /// <param name="corps">Corps du mail</param>
        /// <param name="isCorpsHtml">Indique si le mail est envoyé au format texte standart ou html</param>
        /// <param name="pieceJointes">Les pièces jointes à ajouter au mail</param>
        public RetourAvecErreurEtWarning Envoyer(IServeurSMTP serveurSMTP, string nomExpediteur, string from, string replyTo, string to, string sujet, string corps, Boolean isCorpsHtml, params Tuple<string, string, bool>[] pieceJointes)
        {
            // The server must be set and must differ, ignoring case, from the translated key that
            // marks an unset server.
            if (serveurSMTP.AuthentificationParametres.Serveur.IsStringNullOrEmpty() ||
               serveurSMTP.AuthentificationParametres.Serveur.Equals(Traduction.rs_CleServeurNonRenseigner, StringComparison.InvariantCultureIgnoreCase))
            {
                return new RetourAvecErreurEtWarning(EnumRetour.Erreur, Traduction.rs_LeServeurSMTPEstPasRenseigneEnvoiMailImpossible, string.Empty);
            }

            if (string.IsNullOrWhiteSpace(from))
            {
                // from is replaced by the translated empty label only so that the error message
                // shows readable text.
                from = Traduction.rs_Vide;
                return new RetourAvecErreurEtWarning(EnumRetour.Erreur, string.Format(Traduction.rs_AdresseExpediteurInvalide, from), string.Empty);
            }

            if (string.IsNullOrWhiteSpace(replyTo))
            {
                replyTo = Traduction.rs_Vide;
                return new RetourAvecErreurEtWarning(EnumRetour.Erreur, string.Format(Traduction.rs_AdresseExpediteurInvalide, replyTo), string.Empty);
            }

            // A missing recipient is returned as a warning (Avertissement), while a missing sender
            // or reply address is an error.
            if (string.IsNullOrWhiteSpace(to))
            {
                to = Traduction.rs_Vide;
                return new RetourAvecErreurEtWarning(EnumRetour.Avertissement, string.Format(Traduction.rs_AdresseDestinataireInvalide, to), string.Empty);
            }

            using (SmtpClient smtpClient = new SmtpClient())
            {
                try
                {
                    // The server certificate is accepted only when validation reports no SSL
                    // policy errors.
                    smtpClient.ServerCertificateValidationCallback = (s, c, h, e) => e == SslPolicyErrors.None;
                    // When IsSmtps() is true, port 465 uses TLS from the start and any other port
                    // (the default 587) starts in plain text and is upgraded with STARTTLS;
                    // otherwise it stays unencrypted throughout.
                    SecureSocketOptions sslOptions = !serveurSMTP.IsSmtps() ? SecureSocketOptions.None
                        : serveurSMTP.AuthentificationParametres.ServeurURI.Port == 465 ? SecureSocketOptions.SslOnConnect : SecureSocketOptions.StartTls;
                    smtpClient.Connect(serveurSMTP.AuthentificationParametres.ServeurURI.Host, serveurSMTP.AuthentificationParametres.ServeurURI.Port, sslOptions);
                    // Authentication runs right after connecting; if it fails, its result is
                    // returned as is and the using block disposes the client.
                    IRetourAvecErreur retourOpeartionAuthentification = new AuthentificationService().Authentifier(smtpClient, serveurSMTP.AuthentificationParametres);
                    if (!retourOpeartionAuthentification.IsOperationReussie)
                        return new RetourAvecErreurEtWarning(retourOpeartionAuthentification);

                    // The message is built only after authentication succeeds, so an error while
                    // reading an attachment falls into the general catch below.
                    MimeMessage email = ConstruireEmail(nomExpediteur, from, replyTo, to, sujet, corps, isCorpsHtml, pieceJointes);

                    smtpClient.Send(email);
                    // Disconnect(true) ends the SMTP session cleanly once the message has been
                    // sent.
                    smtpClient.Disconnect(true);
                }
                catch (MailKit.ServiceNotAuthenticatedException exception)
                {
                    Journal.EcrireException(exception);
                    // These fragments are matched against the upper-cased server message to detect
                    // a server that requires login.
                    string[] motClesPossiblesAuthentificationServeur = new string[] { "BAD COMMAND SEQUENCE", "NOT AUTHENTICATED", "AUTHENTICATION REQUIRED" };
                    if (motClesPossiblesAuthentificationServeur.Any(motCle => exception.Message.ToUpper().Contains(motCle)))
                        return new RetourAvecErreurEtWarning(EnumRetour.Erreur, Traduction.rs_LeServeurSortantRequiertAuthentification, exception.Message);
                    // Any other authentication message is passed back as the main text, with no
                    // detail.
                    return new RetourAvecErreurEtWarning(EnumRetour.Erreur, exception.Message, null);
                }
                catch (MailKit.Net.Smtp.SmtpProtocolException exception)
                {
                    Journal.EcrireException(exception);
                    return new RetourAvecErreurEtWarning(EnumRetour.Erreur, Traduction.rs_ErreurSmtpProtocolExceptionMessageGenerique, exception.Message);
                }
                catch (MailKit.Security.AuthenticationException exception)
                {
                    Journal.EcrireException(exception);
                    // SmtpHelper turns the exception into a translated message, and the raw
                    // message is kept as the detail.
                    return new RetourAvecErreurEtWarning(EnumRetour.Erreur, SmtpHelper.TraduireSmtpErreur(exception), exception.Message);
                }
                catch (MailKit.Net.Smtp.SmtpCommandException exception)
                {
                    Journal.EcrireException(exception);
                    // A rejected SMTP command, such as a refused address, is reported as a warning
                    // rather than an error.
                    return new RetourAvecErreurEtWarning(EnumRetour.Avertissement, SmtpHelper.TraduireSmtpErreur(exception), exception.Message);
                }
                catch (Exception exception)
                {
                    Journal.EcrireException(exception);
                    return new RetourAvecErreurEtWarning(EnumRetour.Erreur, exception.Message, null);
                }
            }
            // This is reached only when sending and disconnecting finished without an exception.
            return RetourAvecErreurEtWarning.OperationReussie;
        }

        #endregion API - Methods
    }
}
