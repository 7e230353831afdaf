using MyIdentity.BI.MyEnum;
using MyIdentity.Server.EntityFramework;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.PersistanceConfiguration.Fabrique;
using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace TelbeZa.Tests;

/// <summary>
/// A project created on the server by the command line, and the licence users' export read back by their import.
/// </summary>
public partial class ServeurTests
{
    [Fact]
    public async Task Un_projet_cree_se_liste_et_est_servi()
    {
        try
        {
            await CreerProjet("Achats");

            Assert.Contains("Achats", (await ProgramTests.Lancer("server", "projects", "list")).sortie);
            Assert.True(ProjectServerCache.GetProjet("Achats").IsOperationReussie);
            Assert.True(File.Exists(Path.Combine(_dossier, "projets", "Achats", "Project.xml")));
        }
        finally
        {
            await Retirer("Achats");
        }
    }

    [Fact]
    public async Task Les_utilisateurs_exportes_s_importent_dans_un_autre_compte()
    {
        using var contexte = new SerialContext();
        var autre = new CompteEF { CleLicence = "CLE-U", NomCompte = "Societe U", Edition = EnumEditionProduit.BusinessEvolution, Login = "societe.u" };
        contexte.Comptes.Add(autre);
        contexte.SaveChanges();
        await EnregistrerLogin(MotDePasseCrypte);
        string fichier = Path.Combine(_dossier, "utilisateurs.csv");
        try
        {
            Assert.Equal(0, (await ProgramTests.Lancer("licenses", "users", "add", "--login", "lbernard", "--password", "s1", "--lastName", "Bernard", "--firstName", "Luc", "--email", "luc@t.fr")).code);
            Assert.Equal(0, (await ProgramTests.Lancer("licenses", "users", "add", "--login", "cpetit", "--password", "s2", "--lastName", "Petit", "--firstName", "Claire", "--isActive", "false", "--isProjectCreator", "true")).code);
            var (code, sortie) = await ProgramTests.Lancer("licenses", "users", "export", "--file", fichier);
            Assert.True(code == 0, sortie);
            string utilisateurs = (await ProgramTests.Lancer("licenses", "users", "list")).sortie;

            Assert.Equal(0, (await ProgramTests.Lancer("select-account", "--name", "Societe U")).code);
            (code, sortie) = await ProgramTests.Lancer("licenses", "users", "import", "--file", fichier);
            Assert.True(code == 0, sortie);
            Assert.Equal(utilisateurs, (await ProgramTests.Lancer("licenses", "users", "list")).sortie);

            // An existing user is updated only when the import asks for it.
            File.WriteAllText(fichier, File.ReadAllText(fichier).Replace("luc@t.fr", "luc.bernard@t.fr"));
            Assert.Equal(0, (await ProgramTests.Lancer("licenses", "users", "import", "--file", fichier)).code);
            Assert.Equal(utilisateurs, (await ProgramTests.Lancer("licenses", "users", "list")).sortie);
            Assert.Equal(0, (await ProgramTests.Lancer("licenses", "users", "import", "--file", fichier, "--isUpdate", "true")).code);
            Assert.Contains("luc.bernard@t.fr", (await ProgramTests.Lancer("licenses", "users", "list")).sortie);

            // A file with a column that the structure doesn't hold is refused.
            File.WriteAllLines(fichier, File.ReadAllLines(fichier).Select(ligne => ligne + ";Agence"));
            Assert.NotEqual(0, (await ProgramTests.Lancer("licenses", "users", "import", "--file", fichier)).code);
        }
        finally
        {
            contexte.Users.RemoveRange(contexte.Users.Where(u => u.Login == "lbernard" || u.Login == "cpetit"));
            contexte.Comptes.Remove(autre);
            contexte.SaveChanges();
        }
    }

    [Fact]
    public async Task Retirer_un_autre_projet_garde_celui_du_login()
    {
        try
        {
            await CreerProjet("Retire");
            var auth = Helpers.Helper.RecupererAuthentification().Retour;
            auth.Projet = "Ventes";
            Assert.True(FabriquePersistanceConfigurationProjet.Fabriquer().EnregistrerAuthentificationPourCli(auth.Enregistrer().ToGroupePersistantDico()).IsOperationReussie);

            Assert.Equal(0, (await ProgramTests.Lancer("server", "projects", "remove", "--name", "Retire")).code);

            Assert.Equal("Ventes", Helpers.Helper.RecupererAuthentification().Retour.Projet);
        }
        finally
        {
            await Retirer("Retire");
        }
    }
}
