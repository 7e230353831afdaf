using System;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;

/// <summary>
/// Membres de la session FTP que FtpSupport.cs appelle sans les déclarer (l'autre partie de la classe n'est pas dans
/// l'instantané), écrits depuis leurs appels.
/// </summary>
internal static partial class FtpSupport
{
    private static partial class FtpConnectionScope
    {
        internal sealed partial class FtpSession
        {
            /// <summary>
            /// Garde le certificat présenté par le serveur ; un certificat sans erreur passe toujours, un certificat
            /// en erreur seulement si la validation du serveur est Accepted.
            /// </summary>
            private bool ValiderCertificatServeur(object sender, X509Certificate certificat, X509Chain chaine, SslPolicyErrors erreurs)
            {
                if (certificat != null)
                {
                    var x509 = new X509Certificate2(certificat);
                    DefinirCertificat(new CertificatFTP(x509.NotBefore, x509.NotAfter, x509.SerialNumber, x509.GetPublicKeyString(), x509.Thumbprint, x509.Subject, x509.Issuer));
                }

                return erreurs == SslPolicyErrors.None || _validationCertificat == EnumValidationCertificat.Accepted;
            }

            private void DefinirCertificat(CertificatFTP certificat)
            {
                _certificat = certificat;
            }
        }
    }
}

/// <summary>
/// Hider of the texts of 070 (called signature only): every text reads as an empty string.
/// </summary>
internal static class TextResources
{
    internal static string GetString(int id) => string.Empty;

    internal static string rc(int id) => string.Empty;
}
