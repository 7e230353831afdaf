using System.Reflection;
using MyIdentity.BI.MyEditeur;
using Xunit;

namespace TelbeZa.Tests;

/// <summary>
/// The command line through its own Main, on a temporary application-data folder; the server ones
/// against ServiceServer hosted in memory.
/// </summary>
[Collection(nameof(ProgramTests))]
public class ProgramTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("telbeza-cli").FullName;

    public ProgramTests()
    {
        // ApplicationData, where the command line keeps its language file and its saved login.
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", _dossier);
    }

    public void Dispose() => Directory.Delete(_dossier, true);

    internal static async Task<(int code, string sortie)> Lancer(params string[] args)
    {
        var sortie = new StringWriter();
        var console = Console.Out;
        var erreur = Console.Error;
        Console.SetOut(sortie);
        Console.SetError(sortie);
        try
        {
            // Program.Main itself (the entry point is the compiler's blocking wrapper around it).
            var main = Assembly.Load("TelbeZa").EntryPoint!.DeclaringType!.GetMethod("Main", BindingFlags.Public | BindingFlags.Static)!;
            int code = await (Task<int>)main.Invoke(null, [args])!;
            return (code, sortie.ToString());
        }
        finally
        {
            Console.SetOut(console);
            Console.SetError(erreur);
        }
    }

    [Fact]
    public async Task Version_affiche_la_version_du_produit()
    {
        var (code, sortie) = await Lancer("--version");

        Assert.Equal(0, code);
        Assert.Contains(Editeur.VersionComplete, sortie);
    }

    [Fact]
    public async Task Une_option_requise_absente_donne_l_erreur_du_parseur()
    {
        var (code, sortie) = await Lancer("select-account");

        Assert.Equal(1, code);
        Assert.Contains("Option '--name' is required.", sortie);
    }

    [Fact]
    public async Task Un_nom_retire_passe_a_l_ancien_lanceur()
    {
        // Only the old launcher answers 100; the server is out of reach, so the verb ends in its error.
        var (code, _) = await Lancer("EXPORT-LICENSE-USERS", "--host", "127.0.0.1", "--port", "1", "--File", Path.Combine(_dossier, "users.csv"));

        Assert.Equal(100, code);
    }

    [Fact]
    public async Task Sans_login_enregistre_une_commande_serveur_donne_l_erreur_d_authentification()
    {
        Assert.Equal(0, (await Lancer("logout")).code);

        Assert.Equal(301, (await Lancer("login")).code);
        Assert.Equal(301, (await Lancer("server", "projects", "list")).code);
    }

    [Fact]
    public async Task Les_imports_et_exports_d_attributs_du_projet_demandent_la_connexion_au_projet()
    {
        Assert.Equal(0, (await Lancer("logout")).code);
        string fichier = Path.Combine(_dossier, "attributs.csv");

        // Registered commands (a missing one would end in the parser's 1) that stop at the project sign-in.
        foreach (string objet in new[] { "users", "groups" })
            foreach (string verbe in new[] { "export", "import" })
                Assert.Equal(301, (await Lancer("project", objet, "attributes", verbe, "--file", fichier)).code);
    }

    [Fact]
    public async Task Login_refuse_un_projet_sans_son_login_et_son_mot_de_passe()
    {
        // The login command's validator: the three project options are given together or not at all.
        var (code, _) = await Lancer("login", "--password", "secret", "--project", "Ventes");

        Assert.Equal(1, code);
    }

    [Fact]
    public async Task Un_parametre_de_connexion_mal_forme_arrete_la_configuration_avant_le_serveur()
    {
        // Without a saved login the command would end in 301; the malformed pair stops it first.
        var (code, _) = await Lancer("project", "connections", "configure", "--parameters", "Server=a=b");

        Assert.Equal(500, code);
    }

    [Fact]
    public async Task Un_drapeau_seul_suffit_a_server_conf_set()
    {
        Assert.Equal(0, (await Lancer("logout")).code);

        // Past the parser's "at least one parameter" check, the command stops at the missing login.
        Assert.Equal(301, (await Lancer("server", "conf", "set", "--activity-log")).code);
    }
}
