/*
 * Asks the user whether to trust an unrecognized FTP server certificate and returns the chosen
 * dialog result. The dialog shows a translated question. When the certificate has already expired,
 * it adds an explicit line with the expiry date. A details block lists the validity dates, SHA-1
 * fingerprint, serial number, subject, issuer and public key, one per line.
 */
using GalroVik.FW.Classe;
using GalroVik.FW.MyEnum;
using MyMessenger.BI.Service;
using MyTranslation.FW;
using System;
using System.Globalization;

namespace MyMessenger.RUI.Helper
{
    public static class CertificatFTPHelper
    {
        public static EnumDialogResult ShowCertificat(CertificatFTP certificat)
        {
            // Compared with local time; a certificate whose expiry equals the current instant does
            // not count as expired. Expired ones also switch the dialog icon from Question to
            // Warning.
            var estExpire = certificat.ExpirationDateTime < DateTime.Now;
            var message = Traduction.rs_CertificatInconnuVoulezVousFaireConfiance + Environment.NewLine;
            // Left empty while the certificate is still valid, so the dialog gets no explicit
            // line.
            var messageExplicite = string.Empty;
            if (estExpire)
            {
                // Here the expiry date is formatted by the resource string itself, not with the
                // long date pattern used in the details.
                messageExplicite = string.Format(Traduction.rs_CertificatExpiredDepuis0, certificat.ExpirationDateTime);
            }

            // Both validity dates use the current culture's long date pattern.
            var details = string.Format(Traduction.rs_ValableDepuisLe, certificat.EffectiveDateTime.ToString(DateTimeFormatInfo.CurrentInfo?.LongDatePattern)) + Environment.NewLine;
            details += string.Format(Traduction.rs_ValableJusqua, certificat.ExpirationDateTime.ToString(DateTimeFormatInfo.CurrentInfo?.LongDatePattern)) + Environment.NewLine;
            details += string.Format(Traduction.rs_EmpreinteSHA1, certificat.Empreinte) + Environment.NewLine;
            details += string.Format(Traduction.rs_NumeroSerie, certificat.NumeroSerie) + Environment.NewLine;
            details += string.Format(Traduction.rs_ObjetCertificat, certificat.Subject) + Environment.NewLine;
            details += string.Format(Traduction.rs_EmetteurCertificat, certificat.Issuer) + Environment.NewLine;
            details += string.Format(Traduction.rs_ClePublique, certificat.PublicKey) + Environment.NewLine;

            return Prompt.ShowMessageAvecMessageExplicite(message, messageExplicite, estExpire ? EnumCustomDialogIcons.Warning : EnumCustomDialogIcons.Question, EnumBoutonsDialog.OkCancel, Traduction.rs_CertificatInconnu, details, false, null, null, Traduction.rs_ValiderCertificat, null, false);
        }
    }
}
