using GalroVik.FW.Classe;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using MyIdentity.Service.Helper;
using MyKernel.BI.PersistanceConfiguration.Fabrique;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace TelbeZa.Tests;

/// <summary>
/// The command line's server commands against ServiceServer hosted in memory on a new data folder.
/// The account and the server's administration password stand in the licence store behind its checks, written by
/// the store's own code: MyDES, which encrypts the password typed at login, is hidden, so the saved login carries
/// the encrypted form as the store holds it.
/// </summary>
[Collection(nameof(ProgramTests))]
public partial class ServeurTests : IClassFixture<ServeurTests.Serveur>, IDisposable
{
    private const string MotDePasseCrypte = "mot-de-passe-crypte";
    private readonly string _dossier = Directory.CreateTempSubdirectory("telbeza-serveur").FullName;

    /// <summary>
    /// One server and its data folder for the class (the store's path is the process's), with one account.
    /// </summary>
    public sealed class Serveur : IDisposable
    {
        private readonly WebApplicationFactory<global::Program> _factory;
        private readonly SerialContext _contexte;
        private readonly CompteEF _compte;

        public Serveur()
        {
            _factory = new WebApplicationFactory<global::Program>().WithWebHostBuilder(b => b.UseSetting("DataFolder", Directory.CreateTempSubdirectory("telbeza-donnees").FullName));
            Handler = _factory.Server.CreateHandler();
            _contexte = new SerialContext();
            _compte = new CompteEF { CleLicence = "CLE-T", NomCompte = "Societe T", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.t" };
            _contexte.Comptes.Add(_compte);
            _contexte.SaveChanges();
            Assert.True(new PersistanceLicence().SetPasswordAdministrationServeur(MotDePasseCrypte).IsOperationReussie);
        }

        internal HttpMessageHandler Handler { get; }

        public void Dispose()
        {
            _contexte.Comptes.Remove(_compte);
            _contexte.SaveChanges();
            _contexte.Dispose();
            _factory.Dispose();
        }
    }

    public ServeurTests(Serveur serveur)
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dossier);
        // Each channel carries its own session key, as MyGrpcClientHelper's channels do.
        FabriqueGrpcChannel.Initialiser(() =>
        {
            var http = new HttpClient(serveur.Handler, false);
            http.DefaultRequestHeaders.Add(CleSession.SESSION_KEY, CleSession.Creer().Cle);
            return GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpClient = http });
        });
    }

    public void Dispose()
    {
        FabriqueGrpcChannel.Initialiser(null);
        Directory.Delete(_dossier, true);
    }

    /// <summary>
    /// The login as LoginCommand saves it, with the server password in its encrypted form.
    /// </summary>
    private static async Task EnregistrerLogin(string motDePasseCrypte)
    {
        // The program's start sets up the configuration persistence that the login is saved through.
        Assert.Equal(0, (await ProgramTests.Lancer("logout")).code);
        var authentification = new TelbeZa.BI.Classe.Authentification { Serveur = "localhost", Port = 9089, PasswordSysteme = motDePasseCrypte, Compte = "Societe T" };
        Assert.True(FabriquePersistanceConfigurationProjet.Fabriquer().EnregistrerAuthentificationPourCli(authentification.Enregistrer().ToGroupePersistantDico()).IsOperationReussie);
    }

    [Fact]
    public async Task Login_retient_le_seul_compte_du_serveur()
    {
        var (code, sortie) = await ProgramTests.Lancer("login", "--host", "localhost");
        Assert.True(code == 0, sortie);

        (code, sortie) = await ProgramTests.Lancer("login");
        Assert.Equal(0, code);
        Assert.Contains("Societe T", sortie);
    }

    [Fact]
    public async Task Un_mauvais_mot_de_passe_serveur_est_refuse()
    {
        await EnregistrerLogin("autre");

        var (code, _) = await ProgramTests.Lancer("licenses", "users", "list");

        Assert.Equal(301, code);
    }

    [Fact]
    public async Task Un_utilisateur_ajoute_se_liste_se_modifie_puis_se_retire()
    {
        await EnregistrerLogin(MotDePasseCrypte);

        var (code, sortie) = await ProgramTests.Lancer("licenses", "users", "add", "--login", "jdupont", "--password", "secret", "--lastName", "Dupont", "--firstName", "Jean");
        Assert.True(code == 0, sortie);
        (code, sortie) = await ProgramTests.Lancer("licenses", "users", "list");
        Assert.True(code == 0, sortie);
        Assert.Contains("jdupont", sortie);

        (code, sortie) = await ProgramTests.Lancer("licenses", "users", "modify", "--login", "jdupont", "--email", "jean.dupont@t.fr");
        Assert.True(code == 0, sortie);
        (code, sortie) = await ProgramTests.Lancer("licenses", "users", "list");
        Assert.Contains("jean.dupont@t.fr", sortie);

        (code, sortie) = await ProgramTests.Lancer("licenses", "users", "remove", "--login", "jdupont");
        Assert.True(code == 0, sortie);
        (code, sortie) = await ProgramTests.Lancer("licenses", "users", "list");
        Assert.True(code == 0, sortie);
        Assert.DoesNotContain("jdupont", sortie);
    }

    [Fact]
    public async Task Les_projets_du_serveur_se_listent_sous_leur_compte()
    {
        await EnregistrerLogin(MotDePasseCrypte);
        using var contexte = new SerialContext();
        var compte = contexte.Comptes.Single(c => c.NomCompte == "Societe T");
        var projet = new ProjectEF { Name = "Ventes", LocalPath = Path.Combine(_dossier, "Ventes"), IdCompte = compte.Id, Edition = EnumEditionProduit.BusinessEvolution };
        contexte.Projects.Add(projet);
        contexte.SaveChanges();
        try
        {
            var (code, sortie) = await ProgramTests.Lancer("server", "projects", "list");

            Assert.True(code == 0, sortie);
            Assert.Contains("Ventes", sortie);
        }
        finally
        {
            contexte.Projects.Remove(projet);
            contexte.SaveChanges();
        }
    }

    [Fact]
    public async Task Le_compte_sans_fournisseur_d_identite_s_enregistre_par_la_serialisation()
    {
        await EnregistrerLogin(MotDePasseCrypte);

        var (code, sortie) = await ProgramTests.Lancer("server", "accounts", "configure-idp", "remove");

        Assert.True(code == 0, sortie);
    }
}
