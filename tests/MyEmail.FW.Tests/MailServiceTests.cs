using System.Net;
using System.Net.Sockets;
using System.Text;
using GalroVik.FW.Authentification;
using GalroVik.FW.Interface;
using GalroVik.FW.Helper;
using MyEmail.FW.Classe;
using MyException.FW.Classe;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

public class MailServiceTests
{
    private sealed class Parametres : IAuthentificationParametres
    {
        public string Serveur { get; set; }
        public int Port { get; set; }
        public EnumProtocole Protocole { get; set; }
        public Uri ServeurURI => new Uri($"smtp://{Serveur}:{Port}");
        public EnumTypeAuthentification Type => EnumTypeAuthentification.Aucun;
        public string Cle => nameof(Parametres);
        public void Enregistrer(GroupePersistantDico groupe, EnumEnregistrerArgs args) { }
        public RetourAvecListErreur Charger(GroupePersistantDico groupe, EnumEnregistrerArgs args, bool isChargerDepuisGray = false) => null;
    }

    private sealed class Serveur : IServeurSMTP
    {
        public IAuthentificationParametres AuthentificationParametres { get; init; }
        public string NomExpediteur => "Rapports";
        public string EmailExpediteur => "rapports@exemple.fr";
    }

    /// <summary>Accepts any client without authenticating (the loopback server asks for none).</summary>
    private sealed class SansAuthentification : IAuthentificationStrategie
    {
        public bool PeutGerer<TClient, TParametres>(TClient client, TParametres parametres) where TParametres : IAuthentificationParametres => parametres is Parametres;
        public RetourAvecErreur Authentifier<TClient, TParam>(TClient client, TParam parametres) where TParam : IAuthentificationParametres => RetourAvecErreur.OperationReussie;
    }

    /// <summary>Minimal SMTP server on loopback that keeps the DATA part of one message.</summary>
    private static async Task<string> RecevoirUnMessage(TcpListener ecoute)
    {
        using var client = await ecoute.AcceptTcpClientAsync();
        using var flux = client.GetStream();
        using var lecteur = new StreamReader(flux, Encoding.ASCII);
        using var ecrivain = new StreamWriter(flux, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
        var donnees = new StringBuilder();
        await ecrivain.WriteLineAsync("220 localhost");
        string ligne;
        while ((ligne = await lecteur.ReadLineAsync()) != null)
        {
            if (ligne.StartsWith("DATA"))
            {
                await ecrivain.WriteLineAsync("354 go");
                while ((ligne = await lecteur.ReadLineAsync()) != ".")
                    donnees.AppendLine(ligne);
                await ecrivain.WriteLineAsync("250 queued");
            }
            else if (ligne.StartsWith("QUIT"))
            {
                await ecrivain.WriteLineAsync("221 bye");
                break;
            }
            else
            {
                await ecrivain.WriteLineAsync("250 ok");
            }
        }
        return donnees.ToString();
    }

    [Fact]
    public async Task Envoyer_construit_et_remet_le_message()
    {
        AuthentificationService.AddStrategie(new SansAuthentification());
        var ecoute = new TcpListener(IPAddress.Loopback, 0);
        ecoute.Start();
        var reception = RecevoirUnMessage(ecoute);
        var pieceJointe = Path.GetTempFileName();
        File.WriteAllText(pieceJointe, "a;b");
        try
        {
            var serveur = new Serveur { AuthentificationParametres = new Parametres { Serveur = "127.0.0.1", Port = ((IPEndPoint)ecoute.LocalEndpoint).Port } };

            var retour = new MailService().Envoyer(serveur, "Rapports", "rapports@exemple.fr", "reponse@exemple.fr", "a@exemple.fr; b@exemple.fr;", "Rapport du jour", "Bonjour", false,
                Tuple.Create(pieceJointe, "ventes.csv", false), Tuple.Create(pieceJointe + ".absent", "absent.csv", false));

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            var message = await reception.WaitAsync(TimeSpan.FromSeconds(10));
            Assert.Contains("Subject: Rapport du jour", message);
            Assert.Contains("a@exemple.fr, b@exemple.fr", message);
            Assert.Contains("Reply-To: Rapports <reponse@exemple.fr>", message);
            Assert.Contains("ventes.csv", message);
            Assert.DoesNotContain("absent.csv", message);
        }
        finally
        {
            ecoute.Stop();
            File.Delete(pieceJointe);
        }
    }

    [Fact]
    public void Envoyer_controle_serveur_et_adresses_avant_de_se_connecter()
    {
        var sansServeur = new Serveur { AuthentificationParametres = new Parametres { Serveur = "", Port = 25 } };
        var serveur = new Serveur { AuthentificationParametres = new Parametres { Serveur = "127.0.0.1", Port = 1 } };

        Assert.Equal(EnumRetour.Erreur, new MailService().Envoyer(sansServeur, "n", "de@x.fr", "de@x.fr", "a@x.fr", "s", "c", false).Resultat);
        Assert.Equal(EnumRetour.Erreur, new MailService().Envoyer(serveur, "n", " ", "de@x.fr", "a@x.fr", "s", "c", false).Resultat);
        Assert.Equal(EnumRetour.Avertissement, new MailService().Envoyer(serveur, "n", "de@x.fr", "de@x.fr", "", "s", "c", false).Resultat);
    }
}
