using Xunit;

namespace TelbeZa.Tests;

/// <summary>
/// A project created on the server by the command line.
/// </summary>
public partial class ServeurTests
{
    [Fact]
    public async Task Un_projet_cree_se_liste_et_est_servi()
    {
        await EnregistrerLogin(MotDePasseCrypte);
        Assert.Equal(0, (await ProgramTests.Lancer("server", "conf", "set", "--mysystems-path", Path.Combine(_dossier, "projets"))).code);
        Assert.Equal(0, (await ProgramTests.Lancer("licenses", "users", "add", "--login", "admin.achats", "--password", "secret", "--lastName", "Achats", "--firstName", "Admin")).code);
        try
        {
            var (code, sortie) = await ProgramTests.Lancer("server", "projects", "create", "--name", "Achats", "--login-admin", "admin.achats");
            Assert.True(code == 0, sortie);

            (code, sortie) = await ProgramTests.Lancer("server", "projects", "list");
            Assert.Contains("Achats", sortie);
            Assert.True(ProjectServerCache.GetProjet("Achats").IsOperationReussie);
            Assert.True(File.Exists(Path.Combine(_dossier, "projets", "Achats", "Project.xml")));
        }
        finally
        {
            await ProgramTests.Lancer("server", "projects", "remove", "--name", "Achats");
            Assert.Equal(0, (await ProgramTests.Lancer("licenses", "users", "remove", "--login", "admin.achats")).code);
        }
    }
}
