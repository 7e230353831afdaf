using System.Net;
using System.Security.Claims;
using Duende.IdentityServer.Models;
using Duende.IdentityServer.Validation;
using Duende.IdentityServer.Services;
using Duende.IdentityServer.Stores;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using ServerIdentity.Repository;
using Xunit;

namespace ServerIdentity.Tests;

/// <summary>The sign-in server run in-process on the licence and grant stores of a temporary data folder.</summary>
public class ServerIdentityTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("identity-").FullName;
    private readonly WebApplicationFactory<Program> _factory;

    public ServerIdentityTests()
    {
        _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(web => web
            .UseSetting("DataFolder", _dossier)
            .UseSetting("WireEnabled", "false")
            .UseSetting("UrlClient", "http://client.test/app"));
    }

    public void Dispose()
    {
        _factory.Dispose();
        SqliteConnection.ClearAllPools();
        Directory.Delete(_dossier, true);
    }

    [Fact]
    public async Task Health_AnswersThroughTheLicenceStore()
    {
        using HttpClient client = _factory.CreateClient();

        HttpResponseMessage reponse = await client.GetAsync("/health");

        Assert.True(reponse.StatusCode == HttpStatusCode.OK, reponse.StatusCode + " " + await reponse.Content.ReadAsStringAsync());
        Assert.Contains("true", await reponse.Content.ReadAsStringAsync(), StringComparison.OrdinalIgnoreCase);
    }

    [Fact]
    public async Task ErrorPage_IsShown()
    {
        using HttpClient client = _factory.CreateClient();

        HttpResponseMessage reponse = await client.GetAsync("/Home/Error?errorId=inconnu");

        Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
        Assert.Contains("<h1>Error</h1>", await reponse.Content.ReadAsStringAsync());

        string effacement = reponse.Headers.TryGetValues("Clear-Site-Data", out var valeurs) ? string.Join(",", valeurs) : "";
        Assert.DoesNotContain("cookies", effacement);
    }

    [Fact]
    public async Task LicenceCache_IsClearedOnDelete()
    {
        using HttpClient client = _factory.CreateClient();

        HttpResponseMessage reponse = await client.DeleteAsync("/licences/cache");

        Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
    }

    [Theory]
    [InlineData("http://client.test/app/callback?x=1", true)]
    [InlineData("http://client.test/application", false)]
    [InlineData("http://other.test/app", false)]
    public async Task ReturnUrl_OfTheAuthorizeStep_IsKeptOnlyForARegisteredRedirect(string redirectUri, bool attendu)
    {
        var interaction = _factory.Services.GetRequiredService<IIdentityServerInteractionService>();
        string returnUrl = "/connect/authorize?client_id=page_preview&login_hint=jean&redirect_uri=" + Uri.EscapeDataString(redirectUri);

        AuthorizationRequest contexte = await interaction.GetAuthorizationContextAsync(returnUrl);

        Assert.Equal(attendu, contexte != null);
        Assert.Equal(attendu ? "jean" : null, contexte?.LoginHint);
    }

    [Fact]
    public async Task GrantStore_StoresOnLiteDbAndReadsBackAfterARestart()
    {
        var store = _factory.Services.GetRequiredService<IPersistedGrantStore>();
        var grant = new PersistedGrant
        {
            Key = "cle-1", Type = "refresh_token", SubjectId = "7", ClientId = "page_preview", SessionId = "s1",
            CreationTime = DateTime.UtcNow, Expiration = DateTime.Now.AddHours(1), Data = "{}",
        };

        await store.StoreAsync(grant);
        await store.StoreAsync(new PersistedGrant { Key = "cle-2", Type = "refresh_token", SubjectId = "8", CreationTime = DateTime.UtcNow, Expiration = DateTime.Now.AddHours(1) });

        var option = _factory.Services.GetRequiredService<IPersistedGrantRepositoryOption>();
        var relu = new PersistedGrantRepository(NullLogger<PersistedGrantRepository>.Instance, option).TryGetValue("cle-1");
        Assert.Equal("7", relu?.SubjectId);
        Assert.Equal("page_preview", relu?.ClientId);

        var duSujet = await store.GetAllAsync(new PersistedGrantFilter { SubjectId = "7" });
        Assert.Equal("cle-1", Assert.Single(duSujet).Key);

        await store.RemoveAllAsync(new PersistedGrantFilter { SubjectId = "7" });
        Assert.Null(await store.GetAsync("cle-1"));
        Assert.NotNull(await store.GetAsync("cle-2"));
    }

    [Fact]
    public async Task GrantStore_DropsExpiredGrantsOnStart()
    {
        var store = _factory.Services.GetRequiredService<IPersistedGrantStore>();
        await store.StoreAsync(new PersistedGrant { Key = "perime", Type = "code", SubjectId = "7", CreationTime = DateTime.UtcNow, Expiration = DateTime.Now.AddMinutes(-1) });

        var option = _factory.Services.GetRequiredService<IPersistedGrantRepositoryOption>();
        Assert.Null(new PersistedGrantRepository(NullLogger<PersistedGrantRepository>.Instance, option).TryGetValue("perime"));
    }

    [Fact]
    public async Task Login_WithAReturnUrl_ShowsTheSignInPage()
    {
        using HttpClient client = _factory.CreateClient();

        HttpResponseMessage reponse = await client.GetAsync("/Account/Login?returnUrl=" + Uri.EscapeDataString(RetourAutorisation));

        string page = await reponse.Content.ReadAsStringAsync();
        Assert.True(reponse.StatusCode == HttpStatusCode.OK, reponse.StatusCode + " " + page);
        Assert.Contains("action=\"/Account/ValidateAccount\"", page);
    }

    [Fact]
    public async Task Authenticate_WithAnUnknownLogin_ShowsTheError()
    {
        using HttpClient client = _factory.CreateClient();
        string choix = await client.GetStringAsync("/Account/Login?returnUrl=" + Uri.EscapeDataString(RetourAutorisation));
        // The store takes an account only once the licensing service has validated its key: the test writes it in.
        var contexte = SerialContext.GetInstance();
        contexte.Comptes.Add(new CompteEF { CleLicence = "CLE-1", NomCompte = "Societe A", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.a" });
        contexte.SaveChanges();

        HttpResponseMessage compte = await client.PostAsync("/Account/ValidateAccount", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["NomCompte"] = "Societe A", ["__RequestVerificationToken"] = Jeton(choix),
        }));
        string connexion = await compte.Content.ReadAsStringAsync();
        Assert.Contains("<h1>Sign in</h1>", connexion);

        HttpResponseMessage reponse = await client.PostAsync("/Account/Authenticate", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["Username"] = "inconnu", ["Password"] = "secret", ["button"] = "login", ["__RequestVerificationToken"] = Jeton(connexion),
        }));

        string page = await reponse.Content.ReadAsStringAsync();
        Assert.Equal(HttpStatusCode.OK, reponse.StatusCode);
        Assert.Contains("<h1>Sign in</h1>", page);
        Assert.DoesNotContain("<p></p>", page);
    }

    [Fact]
    public async Task Profile_OfAUserWithoutLicence_IsInactiveOnceTheEvaluationIsOver()
    {
        var profil = _factory.Services.GetRequiredService<IProfileService>();
        var contexte = SerialContext.GetInstance();
        var utilisateur = new UserEF { Login = "jean", FirstName = "Jean", LastName = "Martin", IsActive = true, EndEvaluationDate = DateTime.Now.AddDays(-1),
            Compte = new CompteEF { CleLicence = "CLE-1", NomCompte = "Societe A", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.a" } };
        contexte.Users.Add(utilisateur);
        contexte.SaveChanges();
        var sujet = new ClaimsPrincipal(new ClaimsIdentity([new Claim("sub", utilisateur.Id.ToString())]));

        var donnees = new ProfileDataRequestContext { Subject = sujet };
        await profil.GetProfileDataAsync(donnees);
        var actif = new IsActiveContext(sujet, null, "test");
        await profil.IsActiveAsync(actif);

        Assert.Contains(donnees.IssuedClaims, c => c.Type == "username" && c.Value == "jean");
        Assert.Contains(donnees.IssuedClaims, c => c.Type == "HasLicence" && c.Value == "False");
        Assert.False(actif.IsActive);
    }

    [Fact]
    public async Task TokenRequest_TakesTheLicencesOfItsClientsInsideExtensionsOnly()
    {
        var validateur = _factory.Services.GetRequiredService<ICustomTokenRequestValidator>();
        var contexte = SerialContext.GetInstance();
        var projet = new ProjectEF { Name = "P", LocalPath = "/p", EmbeddedClientId = "client-p" };
        ExtensionEF Extension(string editeur, bool inside) => new()
        {
            Nom = editeur, CleProduit = "produit", CleLicence = "licence", Commentaire = "", NomServeur = "", Version = "1", ProLicenseId = "pro",
            Project = projet, IsInside = inside, CleEditeurInside = editeur, NomEditeurInside = editeur,
        };
        contexte.Extensions.AddRange(Extension("ED-1", true), Extension("ED-2", false));
        contexte.SaveChanges();
        var requete = new ValidatedTokenRequest { ClientId = "client-p" };

        await validateur.ValidateAsync(new CustomTokenRequestValidationContext { Result = new TokenRequestValidationResult(requete) });

        Assert.Contains("ED-1", Assert.Single(requete.ClientClaims).Value);
    }

    private static readonly string RetourAutorisation = "/connect/authorize?client_id=page_preview&redirect_uri=" + Uri.EscapeDataString("http://client.test/app/callback");

    private static string Jeton(string page) =>
        System.Text.RegularExpressions.Regex.Match(page, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
}
