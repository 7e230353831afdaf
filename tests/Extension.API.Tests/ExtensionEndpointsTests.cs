extern alias serveurs;
extern alias serveur;

using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;
using IdentityModel.AspNetCore.OAuth2Introspection;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using Xunit;

namespace Extension.API.Tests;

/// <summary>
/// The Extensions API's Program hosted in memory, its tokens checked by the introspection stand-in (stubs/Introspection,
/// in memory too) and its gRPC channel on ServiceServer's Program, hosted in memory as tests/ServiceServer.Tests does;
/// the channel reaches it through a loopback relay, since the gRPC client opens its own connection to ChannelUrl.
/// </summary>
public sealed class ExtensionEndpointsTests : IAsyncLifetime
{
    private readonly WebApplicationFactory<serveurs::Program> _identite = new WebApplicationFactory<serveurs::Program>().WithWebHostBuilder(b => b
        .UseSetting("Details:0:ProductKey", "LUCCA").UseSetting("Details:0:Version", "1").UseSetting("Details:0:Type", "Lucca").UseSetting("Details:0:InitProgrammation", "InitLucca"));
    private readonly WebApplicationFactory<serveur::Program> _serveur = new WebApplicationFactory<serveur::Program>()
        .WithWebHostBuilder(b => b.UseSetting("DataFolder", Directory.CreateTempSubdirectory("extensions-serveur-").FullName));
    private WebApplication _relais;
    private WebApplicationFactory<Program> _api;

    public async Task InitializeAsync()
    {
        _relais = await Relais(_serveur.Server.CreateHandler());
        _api = Api(_relais.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First());
    }

    public async Task DisposeAsync()
    {
        _api.Dispose();
        await _relais.DisposeAsync();
        _serveur.Dispose();
        _identite.Dispose();
    }

    private WebApplicationFactory<Program> Api(string channelUrl) => new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
    {
        builder.UseSetting("ChannelUrl", channelUrl);
        builder.UseSetting("SecrurityServerUrl", "http://localhost");
        builder.ConfigureTestServices(services =>
        {
            services.AddHttpClient(OAuth2IntrospectionDefaults.BackChannelHttpClientName)
                .ConfigurePrimaryHttpMessageHandler(() => _identite.Server.CreateHandler());
            // The extension-detail API of the settings: the stand-in, in memory.
            services.AddHttpClient(nameof(Extension)).ConfigurePrimaryHttpMessageHandler(() => _identite.Server.CreateHandler());
        });
    });

    /// <summary>A loopback HTTP/2 port that hands each request to ServiceServer's in-memory handler, trailers included.</summary>
    private static async Task<WebApplication> Relais(HttpMessageHandler serveur)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, 0, listen => listen.Protocols = HttpProtocols.Http2));
        var app = builder.Build();
        var invoker = new HttpMessageInvoker(serveur);
        app.Run(async context =>
        {
            var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), "http://localhost" + context.Request.Path)
            {
                Version = HttpVersion.Version20,
                Content = new StreamContent(context.Request.Body),
            };
            foreach (var header in context.Request.Headers)
                if (!request.Headers.TryAddWithoutValidation(header.Key, (IEnumerable<string>)header.Value))
                    request.Content.Headers.TryAddWithoutValidation(header.Key, (IEnumerable<string>)header.Value);
            using var response = await invoker.SendAsync(request, context.RequestAborted);
            context.Response.StatusCode = (int)response.StatusCode;
            foreach (var header in response.Headers.Concat(response.Content.Headers))
                context.Response.Headers[header.Key] = header.Value.ToArray();
            await response.Content.CopyToAsync(context.Response.Body);
            foreach (var trailer in response.TrailingHeaders)
                context.Response.AppendTrailer(trailer.Key, trailer.Value.ToArray());
        });
        await app.StartAsync();
        return app;
    }

    /// <summary>A client of the API carrying a token that the identity stand-in issued with these claims.</summary>
    private async Task<HttpClient> Client(WebApplicationFactory<Program> api, params (string Type, string Value)[] claims)
    {
        var form = new Dictionary<string, string> { ["grant_type"] = "client_credentials", ["client_id"] = "extension-client", ["client_secret"] = "extension-client-secret" };
        foreach (var (type, value) in claims)
            form[type] = value;
        var token = await _identite.CreateClient().PostAsync("/connect/token", new FormUrlEncodedContent(form));
        var client = api.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", (await token.Content.ReadFromJsonAsync<Dictionary<string, object>>())!["access_token"].ToString());
        return client;
    }

    [Fact]
    public async Task Sans_jeton_emis_par_le_serveur_d_identite_l_api_repond_401()
    {
        var client = _api.CreateClient();
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/v1/extensions/project/P1")).StatusCode);

        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", "jeton-inconnu");
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync("/api/v1/extensions/project/P1")).StatusCode);
    }

    [Fact]
    public async Task Un_nom_de_projet_vide_repond_400_sans_appel_au_back_end()
    {
        var client = await Client(_api, ("email", "a@exemple.fr"));

        var reponse = await client.GetAsync("/api/v1/extensions/project/%20");

        Assert.Equal(HttpStatusCode.BadRequest, reponse.StatusCode);
        Assert.Equal("Le projet est obligatoire", await reponse.Content.ReadFromJsonAsync<string>());
    }

    [Fact]
    public async Task Seule_la_version_1_de_l_api_est_servie()
    {
        var client = await Client(_api, ("email", "a@exemple.fr"));

        // The same request as the empty project's, which version 1 answers with 400.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/v2/extensions/project/%20")).StatusCode);
    }

    [Fact]
    public async Task Un_enregistrement_sans_droit_d_edition_est_refuse()
    {
        var corps = JsonContent.Create(new { Domaine = "modalv2", AccessTokenEncrypted = "jeton" });

        // No user: the right can't be asked for.
        var anonyme = await Client(_api, ("email", "a@exemple.fr"));
        Assert.Equal(HttpStatusCode.Forbidden, (await anonyme.PostAsync("/api/v1/extensions/test/lucca/P1/E1", corps)).StatusCode);

        // A user whose edit right on the project the back end doesn't confirm.
        var utilisateur = await Client(_api, (ClaimTypes.NameIdentifier, "12"));
        Assert.Equal(HttpStatusCode.Forbidden, (await utilisateur.PostAsync("/api/v1/extensions/test/lucca/P1/E1", corps)).StatusCode);
    }

    [Fact]
    public async Task La_disponibilite_passe_par_le_service_des_extensions_du_back_end()
    {
        var reponse = await _api.CreateClient().GetAsync("/health/ready");

        Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
        Assert.Equal("Healthy", await reponse.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Les_extensions_d_un_projet_servi_sont_listees_avec_les_reglages_de_leur_connexion()
    {
        // A project that the back end serves, with a Lucca connection, and its extension in the licence store.
        var dossier = Directory.CreateTempSubdirectory("extensions-projet-").FullName;
        var configuration = new ConfigurationMySystemLocal(dossier, EnumProduit.Server) { StockageMySystem = EnumStockageMySystem.Dossier };
        var projet = new Projet(EnumProduit.Server) { Nom = "ProjetLucca" };
        var groupe = new GroupePersistantDico(projet.Cle);
        projet.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);
        Assert.True(FabriquePersistanceMySystem.Fabriquer(configuration).EnregistrerProjectInf(groupe.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);
        Assert.True(ProjectServerCache.AjouterProjet(configuration, new SourceProjetServeur(EnumProduit.Server, configuration, "ProjetLucca", new InfoCompte())).IsOperationReussie);
        var servi = ProjectServerCache.GetProjet("ProjetLucca").Retour;
        var connexion = new ConnexionBaseDeDonnee("Lucca", servi);
        ((MyKernel.BI.BI.Interface.IIdentifiableModifiable)connexion).SetIdentifiant("CNX_LUCCA");
        connexion.InfoExtension.CleProduit = "LUCCA";
        connexion.InfoExtension.Version = "1";
        var rest = new BaseDeDonneeCDataRest("Lucca") { URI = "http://lucca.test/api" };
        var entete = new ParametreSupplementaireCData { Libelle = "CustomHeaders" };
        entete.Valeur.SetTexteOrigine("Authorization: Lucca application=jeton", MyTranslation.FW.MyEnum.EnumLangue.Francais);
        rest.ParametreSupplementaireConnecString.Add(entete);
        connexion.BaseDeDonnees.Add(rest);
        if (!servi.Liste.Contains(connexion))
            servi.Liste.Add(connexion);
        var licences = SerialContext.GetInstance();
        licences.Extensions.Add(new ExtensionEF
        {
            Nom = "Lucca", CleProduit = "LUCCA", Version = "1", CleLicence = "licence", Commentaire = "", NomServeur = "serveur", ProLicenseId = "pro",
            Project = new ProjectEF { Name = "ProjetLucca", LocalPath = dossier },
        });
        licences.SaveChanges();
        var client = await Client(_api, ("email", "a@exemple.fr"));

        var reponse = await client.GetAsync("/api/v1/extensions/project/ProjetLucca");

        string corps = await reponse.Content.ReadAsStringAsync();
        Assert.True(reponse.StatusCode == HttpStatusCode.OK, reponse.StatusCode + " " + corps);
        // Listed with the type of the detail API, and configured: the back end gave its connection's URL and token.
        Assert.Contains("\"idExtension\":\"LUCCA_1\"", corps);
        Assert.Contains("\"isFullyConfigured\":true", corps);
        ProjectServerCache.SupprimerProjet(configuration.CheminMySystem);
    }

    [Fact]
    public async Task Un_projet_que_le_back_end_ne_sert_pas_repond_404()
    {
        var client = await Client(_api, ("email", "a@exemple.fr"));

        var reponse = await client.GetAsync("/api/v1/extensions/project/Inconnu");

        Assert.Equal(HttpStatusCode.NotFound, reponse.StatusCode);
    }

    [Fact]
    public async Task Un_back_end_injoignable_revient_en_probleme_avec_son_statut()
    {
        // A port that nothing listens on: the relay's, once stopped.
        var relais = await Relais(_serveur.Server.CreateHandler());
        var adresse = relais.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        await relais.DisposeAsync();
        using var api = Api(adresse);
        var client = await Client(api, ("email", "a@exemple.fr"));

        var reponse = await client.GetAsync("/api/v1/extensions/project/P1");

        Assert.Equal(HttpStatusCode.InternalServerError, reponse.StatusCode);
        Assert.Contains("Unavailable", await reponse.Content.ReadAsStringAsync());
    }
}

public class ExceptionHandlingMiddlewareTests
{
    [Theory]
    [InlineData(typeof(ApplicationException), StatusCodes.Status400BadRequest)]
    [InlineData(typeof(KeyNotFoundException), StatusCodes.Status404NotFound)]
    [InlineData(typeof(UnauthorizedAccessException), StatusCodes.Status401Unauthorized)]
    [InlineData(typeof(InvalidOperationException), StatusCodes.Status500InternalServerError)]
    public async Task Chaque_exception_devient_sa_reponse(Type exception, int statut)
    {
        var context = new DefaultHttpContext { RequestServices = new ServiceCollection().AddLogging().BuildServiceProvider() };
        var middleware = new Extension.API.Middleware.ExceptionHandlingMiddleware(_ => throw (Exception)Activator.CreateInstance(exception)!,
            Microsoft.Extensions.Logging.Abstractions.NullLogger<Extension.API.Middleware.ExceptionHandlingMiddleware>.Instance);

        await middleware.InvokeAsync(context);

        Assert.Equal(statut, context.Response.StatusCode);
    }
}
