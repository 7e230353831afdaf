/*
 * The static constructor registers three strategies with AuthentificationService: no
 * authentication, SMTP login/password, and SMTP client credentials. Reading IsInitialized runs the
 * static constructor first, so that read is what triggers the registration, and it happens once.
 */
using MailKit.Net.Smtp;
using GalroVik.FW.Authentification;
namespace MyKernel.BI.Authentification;
public static class AuthentificationStrategieHelper
{
    public static readonly bool IsInitialized;
    static AuthentificationStrategieHelper()
    {
        IsInitialized = true;
        AuthentificationService.AddStrategie(new AuthentificationAucuneStrategie());
        AuthentificationService.AddStrategie(new AuthentificationLoginMotDePasseStrategieSMTP<SmtpClient, AuthentificationLoginMotDePasseParametres>());
        AuthentificationService.AddStrategie(new AuthentificationClientCredentialStrategieSMTP<SmtpClient, AuthentificationClientCredentialParametresSMTP>());
    }
}
