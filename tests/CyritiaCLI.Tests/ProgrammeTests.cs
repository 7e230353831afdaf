using System.Reflection;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.MyManager.Classe;
using Xunit;

namespace CyritiaCLI.Tests;

/// <summary>
/// CyritiaCLI through its own Main, on a temporary application-data folder holding the servers that Cyritia saved.
/// </summary>
public class ProgrammeTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("cyritia-cli").FullName;

    public ProgrammeTests()
    {
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dossier);
    }

    public void Dispose() => Directory.Delete(_dossier, true);

    private static (int code, string sortie) Lancer(params string[] args)
    {
        var sortie = new StringWriter();
        var console = Console.Out;
        var erreur = Console.Error;
        Console.SetOut(sortie);
        Console.SetError(sortie);
        try
        {
            var main = Assembly.Load("CyritiaCLI").EntryPoint!;
            return ((int)main.Invoke(null, [args])!, sortie.ToString());
        }
        finally
        {
            Console.SetOut(console);
            Console.SetError(erreur);
        }
    }

    /// <summary>A server saved as Cyritia saves it, on a port where nothing answers, with or without the "stay connected" login.</summary>
    private static void EnregistrerServeur(bool isResterConnecte)
    {
        var configuration = new ConfigurationServeur("localhost") { Port = 1, Login = "jdupont", IsResterConnected = isResterConnecte, PasswordCrypted = "mot-de-passe-crypte" };
        var manager = new ManagerProjetClient(false, EnumProduit.Cyritia);
        manager.ServeursProjets.Add(new ServeurProjet(configuration, new InfoCompte { Nom = "Societe T" }));
        Assert.True(manager.EnregistrerServeursProjets().IsOperationReussie);
    }

    [Fact]
    public void Execute_se_connecte_au_projet_avec_le_login_enregistre()
    {
        // Without the saved login no window can ask for one: the sign-in fails before reaching the server.
        EnregistrerServeur(false);
        var (code, sortie) = Lancer("Execute", "--Server", "localhost", "--Project", "Ventes", "--Items", "Clients");
        Assert.Equal(1, code);
        Assert.DoesNotContain("localhost:1", sortie);

        // With it, the sign-in calls the server's authentication, which doesn't answer.
        EnregistrerServeur(true);
        (code, sortie) = Lancer("Execute", "--Server", "localhost", "--Project", "Ventes", "--Items", "Clients");
        Assert.Equal(1, code);
        Assert.Contains("Connection refused (localhost:1)", sortie);
    }
}
