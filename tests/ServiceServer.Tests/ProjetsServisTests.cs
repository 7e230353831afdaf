using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The projects that the server serves (ProjectServerCache, 082): a project folder added to the server is loaded by
/// name, with its scan, and no longer served once removed.
/// </summary>
public class ProjetsServisTests
{
    private static SourceProjetServeur Source(string nom)
    {
        var configuration = new ConfigurationMySystemLocal(Directory.CreateDirectory(Path.Combine(ServeurDeTest.DossierDonnees, nom)).FullName, EnumProduit.Server) { StockageMySystem = EnumStockageMySystem.Dossier };
        var projet = new Projet(EnumProduit.Server) { Nom = nom };
        var groupe = new GroupePersistantDico(projet.Cle);
        projet.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);
        Assert.True(FabriquePersistanceMySystem.Fabriquer(configuration).EnregistrerProjectInf(groupe.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);
        return new SourceProjetServeur(EnumProduit.Server, configuration, nom, new InfoCompte());
    }

    [Fact]
    public void Un_projet_ajoute_au_serveur_est_servi_par_son_nom_puis_ne_l_est_plus_une_fois_retire()
    {
        using var factory = ServeurDeTest.Creer();
        _ = factory.Server;
        var source = Source("ProjetServi");

        var ajout = ProjectServerCache.AjouterProjet(source.Configuration, source);
        Assert.True(ajout.IsOperationReussie, ajout.MessageErreur + ajout.DetailErreur);
        Assert.Equal("ProjetServi", ProjectServerCache.GetProjet("ProjetServi").Retour.Nom);
        Assert.Contains(ProjectServerCache.GetProjets(), p => p.Nom == "ProjetServi");

        ProjectServerCache.SupprimerProjet(source.Configuration.CheminMySystem);
        Assert.False(ProjectServerCache.GetProjet("ProjetServi").IsOperationReussie);
    }

    [Fact]
    public void Un_dossier_sans_projet_n_est_pas_servi()
    {
        using var factory = ServeurDeTest.Creer();
        _ = factory.Server;
        var configuration = new ConfigurationMySystemLocal(Directory.CreateDirectory(Path.Combine(ServeurDeTest.DossierDonnees, "Vide")).FullName, EnumProduit.Server) { StockageMySystem = EnumStockageMySystem.Dossier };

        Assert.False(ProjectServerCache.AjouterProjet(configuration, new SourceProjetServeur(EnumProduit.Server, configuration, "Vide", new InfoCompte())).IsOperationReussie);
        Assert.False(ProjectServerCache.GetProjet("Vide").IsOperationReussie);
        Assert.DoesNotContain(ProjectServerCache.GetProjets(), p => p.Nom == "Vide");
    }
}
