using GalroVik.FW.Helper;
using Microsoft.Data.Sqlite;
using MyIdentity.BI.DTO;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Server.ServicePersistanceLicence;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using Xunit;

namespace MyKernel.Server.Tests;

/// <summary>
/// The server's project manager: it serves the project folders that its licence store references, in a temporary
/// data folder.
/// </summary>
public class ManagerProjetServerTests : IDisposable
{
    private readonly string _dossier = Directory.CreateTempSubdirectory("serveur-projets-").FullName;

    public ManagerProjetServerTests()
    {
        AppDataHelper.DossierServeur = Path.Combine(_dossier, "Donnees");
        SQLiteLicenceHelper.VerifierEtatBase(Path.Combine(_dossier, "Licences.db"));
        FabriquePersistanceLicence.Initialiser(() => new PersistanceLicence());
    }

    public void Dispose()
    {
        SqliteConnection.ClearAllPools();
        AppDataHelper.DossierServeur = null;
        Directory.Delete(_dossier, true);
    }

    private string ProjetEnregistre(string nom)
    {
        string chemin = Path.Combine(_dossier, nom);
        Directory.CreateDirectory(chemin);
        var persistance = FabriquePersistanceMySystem.Fabriquer(new ConfigurationMySystemLocal(chemin, EnumProduit.Server) { StockageMySystem = EnumStockageMySystem.Dossier });
        Assert.True(persistance.EnregistrerProjectInf(new GroupePersistantDico("Projet").ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);
        return chemin;
    }

    [Fact]
    public void LeServeurSertLesProjetsQueSaConfigurationReference()
    {
        Assert.True(new PersistanceLicence().EnregistrerSource(new ProjectDTO(0, null, "Ventes", ProjetEnregistre("Ventes"))).IsOperationReussie);

        var manager = new ManagerProjetServer(EnumProduit.Server);

        SourceProjetServeur source = Assert.Single(manager.Sources);
        Assert.Equal("Ventes", source.Nom);
        Assert.True(source.IsValide().IsOperationReussie);
    }

    [Fact]
    public void UnProjetAjouteEstServiPuisRetire()
    {
        var manager = new ManagerProjetServer(EnumProduit.Server);
        var configuration = new ConfigurationMySystemLocal(ProjetEnregistre("Achats"), EnumProduit.Server);
        var ajout = manager.EnregistrerSource(new SourceProjetServeur(configuration, "Achats"), new InfoCompte(), true);
        Assert.True(ajout.IsOperationReussie, ajout.MessageErreur + ajout.DetailErreur);
        Assert.Equal("Achats", Assert.Single(new ManagerProjetServer(EnumProduit.Server).Sources).Nom);

        Assert.True(manager.SupprimerSource("Achats").IsOperationReussie);

        Assert.Empty(manager.Sources);
        Assert.Empty(new ManagerProjetServer(EnumProduit.Server).Sources);
    }

    [Fact]
    public void UnReglageEnregistreEstReluAuDemarrageSuivant()
    {
        Assert.True(new ManagerProjetServer(EnumProduit.Server).SetPortPourCenter(9443).IsOperationReussie);

        Assert.Equal(9443, new ManagerProjetServer(EnumProduit.Server).ConfigurationServer.PortPourCenter);
    }

    [Fact]
    public void UnProjetDontLeDossierManqueNEstPasServiEtEstSignale()
    {
        var licences = new PersistanceLicence();
        Assert.True(licences.EnregistrerSource(new ProjectDTO(0, null, "Ventes", ProjetEnregistre("Ventes"))).IsOperationReussie);
        Assert.True(licences.EnregistrerSource(new ProjectDTO(0, null, "Achats", Path.Combine(_dossier, "Achats"))).IsOperationReussie);

        var retour = ServerProjetGateway.ChargerSources(EnumProduit.Server);

        Assert.Equal("Ventes", Assert.Single(retour.Retour).Nom);
        Assert.Contains("Achats", retour.MessageErreur);
    }
}
