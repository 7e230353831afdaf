using System;
using System.Net;
using MyKernel.BI.BI.MyEnum;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;

/// <summary>
/// Classe assurant les échanges avec les serveurs FTP.
/// </summary>
internal static partial class FtpSupport
{
    /// <summary>
    /// Sémaphore assurant l'unicité des échanges en cours.
    /// </summary>
    private static readonly object _lock = new();

    /// <summary>
    /// Portée d'une connexion FTP.
    /// </summary>
    private static partial class FtpConnectionScope
    {
        /// <summary>
        /// Session FTP.
        /// </summary>
        internal sealed partial class FtpSession : IDisposable
        {
            /// <summary>
            /// Adresse complète de la cible.
            /// </summary>
            private readonly string _url;

            /// <summary>
            /// Mode de transfert.
            /// </summary>
            private readonly EnumModeTransfert _modeTransfert;

            /// <summary>
            /// Indique d'une connexion sécurisée.
            /// </summary>
            private readonly bool _isFtps;

            /// <summary>
            /// Mode de validation du certificat.
            /// </summary>
            private readonly EnumValidationCertificat _validationCertificat;

            /// <summary>
            /// Certificat présenté par le serveur.
            /// </summary>
            private CertificatFTP _certificat;

            /// <summary>
            /// Construit la session.
            /// </summary>
            /// <param name="serveur">Serveur FTP.</param>
            /// <param name="chemin">Chemin sur le serveur.</param>
            public FtpSession(ServeurFTP serveur, string chemin)
            {
                _url = serveur.Hote;
                // Port 21 is the standard FTP port and is left out of the address. Any other port
                // is added after a separator.
                if (serveur.Port != 21)
                {
                    _url = _url + TextResources.GetString(-1519981307) + serveur.Port.ToString();
                }

                // The path is appended as given, so it has to supply its own leading separator.
                _url += chemin;
                _modeTransfert = serveur.ModeTransfert;
                _isFtps = serveur.Protocole == EnumProtocolFTP.FTPS;
                _validationCertificat = serveur.ValidationCertificat;
                if (serveur.Protocole == EnumProtocolFTP.FTPS)
                {
                    // The certificate validation callback is global to the process, so an FTPS
                    // session replaces the callback for every HTTPS or FTPS connection until
                    // Dispose runs.
                    ServicePointManager.ServerCertificateValidationCallback = ValiderCertificatServeur;
                }
            }

            /// <summary>
            /// Libère la session.
            /// </summary>
            public void Dispose()
            {
                // Only an FTPS session resets the stored certificate and the global callback. A
                // plain FTP session leaves them unchanged, even if another FTPS session set them.
                if (_isFtps)
                {
                    DefinirCertificat(null);
                    ServicePointManager.ServerCertificateValidationCallback = null;
                }
            }
        }
    }
}
