using System;
using System.Collections.Generic;
using MyCore.FW.Classe;
using MyCore.FW.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Helper;
using MyKernel.BI.Securite.Classe;
using MyEmail.FW.Classe;
using MyException.FW.Classe;

namespace MyKernel.Engine.Moteur
{
    /// <summary>
    /// Classe d'expedition d'un email de type EmailInformation.
    /// </summary>
    public static class ExpediteurEmailInformation
    {
        /// <summary>
        /// Méthode qui permet d'expédier un email de type EmailInformation.
        /// </summary>
        /// <param name="emailInfo">EmailInformation.</param>
        /// <param name="serveur">Serveur SMTP.</param>
        /// <param name="expediteur">Expéditeur.</param>
        /// <param name="destinataire">Destinataire.</param>
        /// <param name="nomElement">Nom de l'élément.</param>
        /// <param name="logErrors">Log des erreurs.</param>
        /// <param name="isErreur">Vrai s'il s'agit des emails envoyés suite à une erreur, faux sinon.</param>
        /// <param name="dossierServeur">Dossier serveur .</param>
        /// <param name="nomFichier">Nom du fichier .</param>
        /// <param name="versionCenter">Version du center.</param>
        /// <param name="lienCenter">Lien center.</param>
        /// <param name="isCopySender">Est-ce que l'expediteur doit recevoir une copie de l'email.</param>
        /// <param name="pieceJointes">Pièces jointes.</param>
        /// <returns>Retour de l'expedition d'email avec avertissements éventuels.</returns>
        public static RetourAvecErreurEtWarning ExpeditionEmailInformation(
            EmailInformation emailInfo,
            ServeurSMTP serveur,
            Utilisateur expediteur,
            Utilisateur destinataire,
            string nomElement,
            string logErrors,
            bool isErreur,
            string dossierServeur,
            string nomFichier,
            string versionCenter,
            string lienCenter,
            bool isCopySender,
            params Tuple<string, string, bool>[] pieceJointes)
        {
            // For error e-mails the address configured on the e-mail wins over the recipient
            // user's address.
            string destinataireEmail = isErreur ? emailInfo.Destinataire : destinataire.Email;

            // Line breaks in the log become HTML breaks because the body is sent as HTML.
            logErrors = StringHelper.ReplaceNewLine(logErrors, "<br>");

            if (!string.IsNullOrEmpty(lienCenter))
            {
                lienCenter = @$"<br><br><a href=""{lienCenter}"">{MyTranslation.FW.Traduction.rs_Ici}</a>"; // Le mot "ici" sera encapsusé par un lien dirigeant vers MyKernel Center à l'ETL.
            }

            // The subject and the body each call DateTime.Now, so their date variables can differ
            // by a few milliseconds.
            string sujet = EnumVariablesHelper.TraiterChaineAvecVariables(emailInfo.Objet, destinataire, nomElement, nomFichier, logErrors, DateTime.Now, false, dossierServeur, null,
                                                                          versionCenter, lienCenter, new List<EnumVariables>());

            string corps = EnumVariablesHelper.TraiterChaineAvecVariables(emailInfo.Corps, destinataire, nomElement, nomFichier, logErrors, DateTime.Now, false, dossierServeur, null,
                                                                          versionCenter, lienCenter, new List<EnumVariables>());

            // The server's sender address is used as the reply or copy address.
            string destinataireCopie = serveur.EmailExpediteur;

            // Without an e-mail or a user name on the sender, the server's configured address and
            // name are used instead.
            string emailExpediteur = string.IsNullOrEmpty(expediteur?.Email) ? serveur.EmailExpediteur : expediteur.Email;
            string nomExpediteur = string.IsNullOrEmpty(expediteur?.NomUtilisateur) ? serveur.NomExpediteur : GestionUtilisateursHelper.GetNomAffichedModulable(expediteur, false, false);
            MailService mailService = new MailService();

            // The copy is sent first and its result is dropped; only the main send's result is
            // returned.
            if (isCopySender)
            {
                mailService.Envoyer(serveur, nomExpediteur, destinataireCopie, emailExpediteur, emailExpediteur, sujet, corps, true, pieceJointes);
            }

            return mailService.Envoyer(serveur, nomExpediteur, destinataireCopie, emailExpediteur, destinataireEmail, sujet, corps, true, pieceJointes);
        }
    }
}
