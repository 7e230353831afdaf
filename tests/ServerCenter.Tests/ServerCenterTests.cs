using System.Net;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using IdentityModel.AspNetCore.OAuth2Introspection;
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using MyKernel.RPC.Client.Converters;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using VelmeRex.BI.Classe.DTO;
using Xunit;

namespace ServerCenter.Tests;

/// <summary>
/// The Center server run in-process from its own Program and Startup. Its tokens are introspected by the handler below,
/// which knows the tokens of <see cref="Jetons"/>; the gRPC settings point at the port of <see cref="ServeurApi"/>.
/// </summary>
[Collection(nameof(ServerCenterTests))]
public sealed class ServerCenterTests : IClassFixture<ServerCenterTests.Serveur>
{
    private static readonly Dictionary<string, object> Jetons = new()
    {
        ["admin"] = new { active = true, sub = "1", sysadmin = "true" },
        ["sans-login"] = new { active = true, sub = "2" },
        ["sans-nom"] = new { active = true, sub = "3", login = "alice" },
        ["carol"] = new { active = true, sub = "5", login = "carol", user_license = "9" },
        ["bob"] = new { active = true, sub = "4", login = "bob", name = "Bob Martin", tenant_id = "7", client_id = "3" },
        // A Center user of account 1 with a Viewer licence, in the licence claim that the identity server writes.
        ["dupont"] = new Dictionary<string, object>
        {
            ["active"] = true, ["sub"] = "6", ["login"] = "jdupont", ["user_license"] = "1",
            [System.Security.Claims.ClaimTypes.Role + "/ClaimsLicences"] = Newtonsoft.Json.JsonConvert.SerializeObject(new MyKernel.BI.BI.Classe.AuthLicenceToken("L1", DateTime.Today, null,
                MyIdentity.BI.MyEnum.EnumLicence.Viewer, MyIdentity.BI.MyEnum.EnumInside.Non, string.Empty, string.Empty, MyIdentity.BI.MyEnum.EnumErreurLicenceLocatives.Ok)),
        },
    };

    public sealed class Serveur : WebApplicationFactory<Program>
    {
        public int PortApi { get; } = PortLibre();

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("PortCenterApiGrpc", PortApi.ToString());
            builder.ConfigureTestServices(services =>
            {
                services.PostConfigure<OAuth2IntrospectionOptions>(OAuth2IntrospectionDefaults.AuthenticationScheme,
                    o => o.IntrospectionEndpoint = "http://127.0.0.1:5001/connect/introspect");
                services.AddHttpClient(OAuth2IntrospectionDefaults.BackChannelHttpClientName)
                    .ConfigurePrimaryHttpMessageHandler(() => new Introspection());
            });
        }

        private static int PortLibre()
        {
            using var ecoute = new TcpListener(IPAddress.Loopback, 0);
            ecoute.Start();
            return ((IPEndPoint)ecoute.LocalEndpoint).Port;
        }
    }

    /// <summary>
    /// A Center API server on a loopback port that answers its HelloWorld call, the projects of <see cref="Projets"/> and
    /// a dashboard named after the request, saved as the back end saves it.
    /// </summary>
    private sealed class ServeurApi : CenterAPIService.CenterAPIServiceBase
    {
        public override Task<GetDashboardResponse> GetDashboardById(GetDashboardByIdProto request, ServerCallContext context)
        {
            var utilisateur = request.UtilisateurCenter;
            var dashboard = new DashboardDTO { Id = request.DashboardId, NomProjet = utilisateur.NomProjet, Name = utilisateur.Login + "/" + utilisateur.IdLicence };
            var groupe = new GroupePersistantDico(dashboard.Cle);
            dashboard.Enregistrer(groupe);
            return Task.FromResult(new GetDashboardResponse { Result = new DasboardProto { DashboardDTO = groupe.ToGroupePersistantBinaire().ToProto() } });
        }

        public static string[] Projets = [];

        public static ConfigurationExterne Externe = new();

        public override Task<ConfigurationExterneResponse> GetConfigurationExterne(Empty request, ServerCallContext context)
            => Task.FromResult(new ConfigurationExterneResponse { Configuration = Externe });

        public override Task<RetourListStringProto> GetProjects(GetProjectsRequest request, ServerCallContext context)
            => Task.FromResult(new RetourListStringProto { Valeur = new ListeStringProto { Liste = { Projets.Select(p => p + "-" + request.IdCompte) } } });

        public override Task<RetourStringProto> HelloWorld(HelloWorldRequest request, ServerCallContext context)
            => Task.FromResult(new RetourStringProto { Valeur = "Hello " + request.Prenom + " " + request.Nom });

        public static async Task<WebApplication> Demarrer(int port)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.ConfigureKestrel(k => k.ListenLocalhost(port, o => o.Protocols = HttpProtocols.Http2));
            builder.Services.AddGrpc();
            var app = builder.Build();
            app.MapGrpcService<ServeurApi>();
            await app.StartAsync();
            return app;
        }
    }

    /// <summary>Answers the introspection of the tokens it knows; any other token is inactive.</summary>
    private sealed class Introspection : HttpMessageHandler
    {
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var formulaire = await request.Content!.ReadAsStringAsync(cancellationToken);
            string jeton = Uri.UnescapeDataString(formulaire.Split('&').First(p => p.StartsWith("token=")).Substring(6));
            object reponse = Jetons.TryGetValue(jeton, out var contenu) ? contenu : new { active = false };
            return new HttpResponseMessage(HttpStatusCode.OK)
            {
                Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(reponse), Encoding.UTF8, "application/json")
            };
        }
    }

    private readonly Serveur _serveur;

    public ServerCenterTests(Serveur serveur) => _serveur = serveur;

    private HttpClient Client(string jeton = null)
    {
        var client = _serveur.CreateClient();
        if (jeton != null)
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", jeton);
        return client;
    }

    [Fact]
    public async Task Informations_donne_la_version_et_l_adresse_du_serveur_d_identite()
    {
        var reponse = JObject.Parse(await Client().GetStringAsync("/api/v1/informations"));

        Assert.Equal("http://127.0.0.1:5001", (string)reponse["urlAuthentication"]);
        Assert.False(string.IsNullOrEmpty((string)reponse["version"]));
    }

    [Fact]
    public async Task Health_teste_la_connexion_au_serveur_api()
    {
        async Task<bool> Health()
        {
            var reponse = await Client().GetAsync("/api/v1/health");
            Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
            return (bool)JObject.Parse(await reponse.Content.ReadAsStringAsync())["succes"];
        }

        var api = await ServeurApi.Demarrer(_serveur.PortApi);
        bool joignable = await Health();
        await api.StopAsync();
        await api.DisposeAsync();

        Assert.True(joignable);
        Assert.False(await Health());
    }

    [Theory]
    [InlineData(null)]
    [InlineData("inconnu")]
    public async Task Un_controleur_protege_refuse_sans_jeton_valide(string jeton)
    {
        var reponse = await Client(jeton).GetAsync("/api/v1/projects");

        Assert.Equal(HttpStatusCode.Unauthorized, reponse.StatusCode);
    }

    [Fact]
    public async Task Les_projets_d_un_administrateur_sont_vides_et_un_jeton_sans_login_est_refuse()
    {
        var admin = JObject.Parse(await Client("admin").GetStringAsync("/api/v1/projects"));
        var sansLogin = await Client("sans-login").GetAsync("/api/v1/projects");

        Assert.Empty((JArray)admin.Properties().Single().Value);
        Assert.Equal(HttpStatusCode.NotFound, sansLogin.StatusCode);
    }

    [Fact]
    public async Task Un_jeton_sans_ses_parametres_de_connexion_donne_une_liste_d_erreur()
    {
        var projets = JObject.Parse(await Client("sans-nom").GetStringAsync("/api/v1/projects"));

        var nom = (string)projets.Properties().Single().Value.Single()["name"];
        Assert.StartsWith("0-", nom);
    }

    [Fact]
    public async Task Les_projets_d_un_utilisateur_viennent_du_serveur_api_puis_du_cache_jusqu_au_rafraichissement()
    {
        var client = Client("bob");
        async Task<string[]> Projets(string url)
            => JObject.Parse(await client.GetStringAsync(url)).Properties().Single().Value.Select(p => (string)p["name"]).Order().ToArray();
        await using var api = await ServeurApi.Demarrer(_serveur.PortApi);

        ServeurApi.Projets = ["ventes", "achats"];
        Assert.Equal(["achats-7", "ventes-7"], await Projets("/api/v1/projects?refresh=true"));
        await Task.Delay(1000);
        ServeurApi.Projets = ["rh"];
        Assert.Equal(["achats-7", "ventes-7"], await Projets("/api/v1/projects"));
        Assert.Equal(["rh-7"], await Projets("/api/v1/projects?refresh=true"));
    }

    [Fact]
    public async Task Un_tableau_de_bord_vient_du_serveur_api_pour_l_utilisateur_du_jeton_avec_sa_revision()
    {
        await using var api = await ServeurApi.Demarrer(_serveur.PortApi);
        var client = Client("carol");

        var dashboard = JObject.Parse(await client.GetStringAsync("/api/v1/projects/ventes/dashboards/d7"));
        var revision = JObject.Parse(await client.GetStringAsync("/api/v1/projects/ventes/dashboards/d7/revision"));
        var sansLicence = await Client("sans-nom").GetAsync("/api/v1/projects/ventes/dashboards/d7");

        Assert.Equal("carol/9", (string)dashboard["name"]);
        Assert.Equal("d7", (string)dashboard["id"]);
        Assert.Equal((string)revision["revision"], (string)dashboard["revision"]);
        Assert.Equal(HttpStatusCode.Unauthorized, sansLicence.StatusCode);
    }

    [Fact]
    public async Task Le_serveur_des_projets_est_celui_de_l_api_sinon_celui_des_reglages()
    {
        await using var api = await ServeurApi.Demarrer(_serveur.PortApi);
        var client = Client("bob");

        ServeurApi.Externe = new ConfigurationExterne { Server = "api.exemple", Port = 8443, IsSSL = true };
        var externe = JObject.Parse(await client.GetStringAsync("/api/v1/serverProjects"));
        ServeurApi.Externe = new ConfigurationExterne();
        var local = JObject.Parse(await client.GetStringAsync("/api/v1/serverProjects"));

        Assert.Equal(("api.exemple", "8443", true, true), ((string)externe["url"], (string)externe["port"], (bool)externe["isSSL"], (bool)externe["isServerConfigured"]));
        Assert.Equal(("127.0.0.1", _serveur.PortApi.ToString(), false, false), ((string)local["url"], (string)local["port"], (bool)local["isSSL"], (bool)local["isServerConfigured"]));
        Assert.Equal("bob", (string)local["userLogin"]);
    }

    [Fact]
    public async Task Vider_le_cache_d_un_projet_change_sa_revision()
    {
        var client = Client("admin");
        async Task<string> Revision(string url) => (string)JObject.Parse(await client.GetStringAsync(url))["revision"];

        string avant = await Revision("/api/v1/projects/ventes/dashboards/revision");
        string tableau = await Revision("/api/v1/projects/ventes/dashboards/d1/revision");
        Assert.Equal(avant, await Revision("/api/v1/projects/ventes/dashboards/revision"));

        (await client.DeleteAsync("/api/v1/projects/ventes/dashboards/cache")).EnsureSuccessStatusCode();

        Assert.NotEqual(avant, await Revision("/api/v1/projects/ventes/dashboards/revision"));
        Assert.NotEqual(tableau, await Revision("/api/v1/projects/ventes/dashboards/d1/revision"));
    }

    [Fact]
    public async Task L_index_des_tableaux_de_bord_sans_identifiant_d_utilisateur_repond_404()
    {
        var reponse = await Client("admin").GetAsync("/api/v1/projects/ventes/dashboards");

        Assert.Equal(HttpStatusCode.NotFound, reponse.StatusCode);
    }

    [Fact]
    public async Task Une_erreur_de_l_interface_est_acceptee_sans_jeton()
    {
        var reponse = await Client().PostAsync("/api/v1/errorLog",
            new StringContent("{\"error\":\"ligne 1\\\\nligne 2\"}", Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
    }
}
