using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using GalroVik.FW.Cryptage;
using MyException.FW.Classe;
using MyKernel.BI.BI.MyEnum;
using MyMessenger.BI.BI.Classe;
using MyMessenger.BI.BI.MyEnum;
using MyMessenger.BI.Service;

#pragma warning disable SYSLIB0014 // FtpWebRequest: the transport whose address and certificate callback FtpSession sets up

/// <summary>
/// The exchanges with an FTP server that the expedition runs, one at a time, each in its session: the connection test, the
/// listing of a folder and the upload of a diffused file.
/// </summary>
internal static partial class FtpSupport
{
    /// <summary>
    /// Connects and reads the working folder: the server's welcome message on success; a certificate that the server's
    /// validation refuses gives ProblemeCertificat with that certificate.
    /// </summary>
    internal static RetourWelcomeFTP TesterConnexion(ServeurFTP serveur)
    {
        lock (_lock)
        {
            using var session = new FtpConnectionScope.FtpSession(serveur, "/");
            try
            {
                using var reponse = (FtpWebResponse)session.CreerRequete(WebRequestMethods.Ftp.PrintWorkingDirectory, serveur).GetResponse();
                return new RetourWelcomeFTP(EnumConnexionFTP.Reussie, reponse.WelcomeMessage, reponse.StatusDescription, session.Certificat);
            }
            catch (Exception ex) when (session.Certificat != null && serveur.ValidationCertificat != EnumValidationCertificat.Accepted)
            {
                return new RetourWelcomeFTP(EnumConnexionFTP.ProblemeCertificat, ex.Message, ex.ToString(), session.Certificat);
            }
            catch (Exception ex)
            {
                return new RetourWelcomeFTP(ex, false);
            }
        }
    }

    /// <summary>The names that the server lists in the folder.</summary>
    internal static RetourAvecErreur<List<string>> ListerDossier(ServeurFTP serveur, string cheminDossier)
    {
        lock (_lock)
        {
            using var session = new FtpConnectionScope.FtpSession(serveur, cheminDossier);
            try
            {
                using var reponse = session.CreerRequete(WebRequestMethods.Ftp.ListDirectory, serveur).GetResponse();
                using var lecteur = new StreamReader(reponse.GetResponseStream());
                var noms = new List<string>();
                for (string? ligne = lecteur.ReadLine(); ligne != null; ligne = lecteur.ReadLine())
                {
                    if (ligne.Length > 0)
                        noms.Add(ligne);
                }

                return new RetourAvecErreur<List<string>>(noms);
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur<List<string>>(ex);
            }
        }
    }

    /// <summary>Uploads the local file to the server's path, in the server's transfer mode.</summary>
    internal static RetourAvecErreur Envoyer(ServeurFTP serveur, string cheminDistant, string fichierLocal)
    {
        lock (_lock)
        {
            using var session = new FtpConnectionScope.FtpSession(serveur, cheminDistant);
            try
            {
                var requete = session.CreerRequete(WebRequestMethods.Ftp.UploadFile, serveur);
                using (var source = File.OpenRead(fichierLocal))
                using (var flux = requete.GetRequestStream())
                    source.CopyTo(flux);
                using var reponse = requete.GetResponse();
                return RetourAvecErreur.OperationReussie;
            }
            catch (Exception ex)
            {
                return new RetourAvecErreur(ex);
            }
        }
    }

    private static partial class FtpConnectionScope
    {
        internal sealed partial class FtpSession
        {
            internal CertificatFTP Certificat => _certificat;

            /// <summary>
            /// A request on the session's address (an FTP address unless the host names its scheme), over TLS for FTPS,
            /// with the server's login and password.
            /// </summary>
            internal FtpWebRequest CreerRequete(string methode, ServeurFTP serveur)
            {
                var requete = (FtpWebRequest)WebRequest.Create(_url.Contains("://") ? _url : Uri.UriSchemeFtp + Uri.SchemeDelimiter + _url);
                requete.Method = methode;
                requete.EnableSsl = _isFtps;
                requete.UseBinary = _modeTransfert == EnumModeTransfert.Binaire;
                requete.KeepAlive = false;
                requete.Credentials = new NetworkCredential(serveur.Login, MyDES.DeCrypter(serveur.MotDePasseCrypyed, serveur.Login));
                return requete;
            }
        }
    }
}
