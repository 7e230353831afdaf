using System.Net;
using System.Net.Sockets;
using System.Text;
using GalroVik.FW.Helper;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Authentification;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Securite.Classe;
using MyKernel.Engine.Moteur;
using Xunit;

public class ExpediteurEmailInformationTests
{
    /// <summary>Minimal SMTP server on loopback that keeps the envelope and the DATA part of one message.</summary>
    private static async Task<string> RecevoirUnMessage(TcpListener ecoute)
    {
        using var client = await ecoute.AcceptTcpClientAsync();
        using var flux = client.GetStream();
        using var lecteur = new StreamReader(flux, Encoding.ASCII);
        using var ecrivain = new StreamWriter(flux, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
        var recu = new StringBuilder();
        await ecrivain.WriteLineAsync("220 localhost");
        string ligne;
        while ((ligne = await lecteur.ReadLineAsync()) != null)
        {
            if (ligne.StartsWith("DATA"))
            {
                await ecrivain.WriteLineAsync("354 go");
                while ((ligne = await lecteur.ReadLineAsync()) != ".")
                    recu.AppendLine(ligne);
                await ecrivain.WriteLineAsync("250 queued");
            }
            else if (ligne.StartsWith("QUIT"))
            {
                await ecrivain.WriteLineAsync("221 bye");
                break;
            }
            else
            {
                recu.AppendLine(ligne);
                await ecrivain.WriteLineAsync("250 ok");
            }
        }
        return recu.ToString();
    }

    private static ServeurSMTP Serveur(int port)
    {
        // The kernel builds its SMTP settings itself (internal constructor); the test takes the same default instance.
        var serveur = (ServeurSMTP)Activator.CreateInstance(typeof(ServeurSMTP), nonPublic: true);
        serveur.AuthentificationParametres.Serveur = "127.0.0.1";
        serveur.AuthentificationParametres.Port = port;
        serveur.AuthentificationParametres.Protocole = EnumProtocole.SMTP;
        serveur.NomExpediteur = "Rapports";
        serveur.EmailExpediteur = "rapports@exemple.fr";
        return serveur;
    }

    private static async Task<(string message, MyException.FW.Classe.RetourAvecErreurEtWarning retour)> Expedier(EmailInformation email, Utilisateur destinataire, bool isErreur, string log)
    {
        Assert.True(AuthentificationStrategieHelper.IsInitialized);
        var ecoute = new TcpListener(IPAddress.Loopback, 0);
        ecoute.Start();
        try
        {
            var reception = RecevoirUnMessage(ecoute);
            var retour = ExpediteurEmailInformation.ExpeditionEmailInformation(email, Serveur(((IPEndPoint)ecoute.LocalEndpoint).Port), null, destinataire, "Ventes", log, isErreur,
                                                                               string.Empty, "ventes.xlsx", string.Empty, string.Empty, false);
            return (await reception.WaitAsync(TimeSpan.FromSeconds(10)), retour);
        }
        finally
        {
            ecoute.Stop();
        }
    }

    private static Utilisateur Destinataire()
    {
        var projet = new Projet(EnumProduit.Data);
        return new Utilisateur(projet, projet.GestionUtilisateurs, "jdupont") { Email = "jdupont@exemple.fr" };
    }

    [Fact]
    public async Task LEmailDInformationVaAuDestinataireAuNomDuServeur()
    {
        var email = new EmailInformation { Destinataire = "support@exemple.fr", Objet = "Rapport du jour", Corps = "Bonjour" };

        var (message, retour) = await Expedier(email, Destinataire(), false, string.Empty);

        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
        Assert.Contains("RCPT TO:<jdupont@exemple.fr>", message);
        Assert.DoesNotContain("support@exemple.fr", message);
        Assert.Contains("Subject: Rapport du jour", message);
        Assert.Contains("From: Rapports <rapports@exemple.fr>", message);
    }

    [Fact]
    public async Task LEmailDErreurVaALAdresseDeLEmailAvecLeJournal()
    {
        var email = new EmailInformation { Destinataire = "support@exemple.fr", Objet = "Echec", Corps = "Bonjour" };

        var (message, retour) = await Expedier(email, Destinataire(), true, "ligne 1\nligne 2");

        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
        Assert.Contains("RCPT TO:<support@exemple.fr>", message);
        Assert.DoesNotContain("jdupont@exemple.fr", message);
    }

    [Fact]
    public async Task LaCopieDemandeeVaALExpediteur()
    {
        var email = new EmailInformation { Destinataire = "support@exemple.fr", Objet = "Rapport du jour", Corps = "Bonjour" };
        var projet = new Projet(EnumProduit.Data);
        var expediteur = new Utilisateur(projet, projet.GestionUtilisateurs, "mdurand") { Email = "mdurand@exemple.fr" };
        var ecoute = new TcpListener(IPAddress.Loopback, 0);
        ecoute.Start();
        try
        {
            // The copy is sent first, then the message itself.
            var reception = Task.Run(async () => { string copie = await RecevoirUnMessage(ecoute); await RecevoirUnMessage(ecoute); return copie; });
            ExpediteurEmailInformation.ExpeditionEmailInformation(email, Serveur(((IPEndPoint)ecoute.LocalEndpoint).Port), expediteur, Destinataire(), "Ventes", string.Empty, false,
                                                                  string.Empty, "ventes.xlsx", string.Empty, string.Empty, true);

            Assert.Contains("RCPT TO:<mdurand@exemple.fr>", await reception.WaitAsync(TimeSpan.FromSeconds(10)));
        }
        finally
        {
            ecoute.Stop();
        }
    }
}
