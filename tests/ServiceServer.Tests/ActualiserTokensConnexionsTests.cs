using System.Net;
using System.Text;
using GalroVik.FW.Authentification;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.BI.MyEnum;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.MyEnum;
using MyKernel.BI.Securite.Classe;
using MyKernel.BI.Service.Persistance;
using MyKernel.RPC.Client;
using MyPersistance.FW.Persistance.Classe;
using MyPersistance.FW.Persistance.Interface;
using MyServer.Service;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The refresh of a served project's web-service OAuth tokens (ActualiserTokensConnexions, 082, through 023's daily
/// actions) asked by the project persistence's client (065): the token that the server registered for the project is exchanged
/// at the connection's token URL, an endpoint that the test serves on this machine.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class ActualiserTokensConnexionsTests
{
    /// <summary>A token endpoint on a free port of this machine, answering a new token pair; the bodies received are kept.</summary>
    private static (HttpListener, string, List<string>) PointDeJeton()
    {
        var port = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        port.Start();
        int numero = ((IPEndPoint)port.LocalEndpoint).Port;
        port.Stop();
        var listener = new HttpListener();
        listener.Prefixes.Add($"http://localhost:{numero}/");
        listener.Start();
        var recus = new List<string>();
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext contexte;
                try { contexte = await listener.GetContextAsync(); } catch { return; }
                using (var lecteur = new StreamReader(contexte.Request.InputStream))
                    recus.Add(await lecteur.ReadToEndAsync());
                contexte.Response.ContentType = "application/json";
                byte[] corps = Encoding.UTF8.GetBytes("{\"access_token\":\"jeton-neuf\",\"refresh_token\":\"rafraichissement-neuf\",\"token_type\":\"Bearer\",\"expires_in\":3600}");
                await contexte.Response.OutputStream.WriteAsync(corps);
                contexte.Response.Close();
            }
        });
        return (listener, $"http://localhost:{numero}", recus);
    }

    [Fact]
    public async Task Le_jeton_OAuth_d_une_connexion_web_service_est_rafraichi_a_son_url_de_jeton()
    {
        var (listener, adresse, recus) = PointDeJeton();
        using var ecoute = listener;
        using var factory = ServeurDeTest.Creer();
        _ = factory.Server;
        const string nom = "ProjetJetonsOAuth";
        var configuration = new ConfigurationMySystemLocal(Directory.CreateDirectory(Path.Combine(ServeurDeTest.DossierDonnees, nom)).FullName, nom, EnumProduit.Server) { StockageMySystem = EnumStockageMySystem.Dossier };

        // The project, its web-service connection signed in by OAuth 2 and the connection's token are saved in the project's folder.
        var persistance = new PersistanceMySystemClientProgramation(null, configuration, new Jeton(nom, "admin", EnumProduit.Server), true);
        var enregistre = new Projet(EnumProduit.Server) { Nom = nom };
        var token = new TokenOAuth { Token = "jeton-ancien", RefreshToken = "rafraichissement-ancien" };
        enregistre.Tokens.Add(token);
        var connexionEnregistree = new ConnexionWebService("Ventes", enregistre) { TypeAuthentification = EnumTypeAuthentification.OAuth20, IdTokenOAuth = token.Identifiant, Login = "client" };
        connexionEnregistree.URLToken.URL = adresse + "/token";
        Assert.True(persistance.EnregistrerProjectInf(enregistre).IsOperationReussie);
        Assert.True(persistance.EnregistrerConnexion(connexionEnregistree, EnumEnregistrerArgs.Enregistrable).IsOperationReussie);
        Assert.True(persistance.EnregistrerConfigsOAuth(enregistre).IsOperationReussie);

        // The project added through the console holds the connection read from its file; the server knows the project's token.
        var projet = ProjetParConsole.AjouterDossier(factory, nom);
        var connexion = Assert.Single(projet.Liste.OfType<ConnexionWebService>());
        ControleurTokenOAuth.AjouterToken(nom, Assert.Single(projet.Tokens));
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        var client = new ServicePersistanceMySystemGRPC(new ConfigurationServeur("localhost"), new ServicePersistanceCallBackBouchon(false));

        var retours = await client.ActualiserTokensConnexions(nom);

        Assert.True(Assert.Single(retours).IsOperationReussie, retours[0].MessageErreur);
        Assert.Contains("refresh_token=rafraichissement-ancien", Assert.Single(recus));
        Assert.Equal("jeton-neuf", connexion.TokenOAuth.Token);
        // The new refresh token (a file keeps no access token) is saved in the project's folder and read back from it.
        var relu = new Projet(EnumProduit.Server);
        Assert.True(persistance.ChargerTokensOAuth(relu).IsOperationReussie);
        Assert.Equal("rafraichissement-neuf", Assert.IsType<TokenOAuth>(Assert.Single(relu.Tokens)).RefreshToken);
    }

    [Fact]
    public async Task Un_projet_que_le_serveur_ne_sert_pas_revient_en_erreur()
    {
        using var factory = ServeurDeTest.Creer();
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        var client = new ServicePersistanceMySystemGRPC(new ConfigurationServeur("localhost"), new ServicePersistanceCallBackBouchon(false));

        var retour = Assert.Single(await client.ActualiserTokensConnexions("ProjetInconnu"));

        Assert.False(retour.IsOperationReussie);
    }
}
