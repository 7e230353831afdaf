using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The projects that the server serves (ProjectServerCache, 082): a project folder added through the console is loaded by
/// name, with its scan, and no longer served once removed; a folder that holds no project is not served.
/// </summary>
public class ProjetsServisTests
{
    [Fact]
    public void Un_projet_ajoute_par_la_console_est_servi_par_son_nom_puis_ne_l_est_plus_une_fois_retire()
    {
        using var factory = ServeurDeTest.Creer();
        var projet = ProjetParConsole.Ajouter(factory, "ProjetServi");

        Assert.Equal(EnumProduit.MySystem_4_0, projet.SourceProjet.Produit);
        Assert.Equal("ProjetServi", ProjectServerCache.GetProjet("ProjetServi").Retour.Nom);
        Assert.Contains(ProjectServerCache.GetProjets(), p => p.Nom == "ProjetServi");

        ProjectServerCache.SupprimerProjet(projet.SourceProjet.Configuration.CheminMySystem);
        Assert.False(ProjectServerCache.GetProjet("ProjetServi").IsOperationReussie);
    }

    [Fact]
    public void Un_dossier_sans_projet_n_est_pas_servi()
    {
        using var factory = ServeurDeTest.Creer();
        _ = factory.Server;
        var console = new ConsoleService.ConsoleServiceClient(ServeurDeTest.CanalDeSession(factory));
        Assert.True(console.Initialiser(new Empty()).ToRetour().IsOperationReussie);

        console.AjouterProjet(new AjouterProjetRequest { Chemin = Directory.CreateDirectory(Path.Combine(ServeurDeTest.DossierDonnees, "Vide")).FullName });
        Assert.False(ProjectServerCache.GetProjet("Vide").IsOperationReussie);
        Assert.DoesNotContain(ProjectServerCache.GetProjets(), p => p.Nom == "Vide");
    }
}
