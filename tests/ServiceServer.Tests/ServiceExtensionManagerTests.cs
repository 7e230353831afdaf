using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.ExtensionManagerAPI.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>The extension manager API (082) served by ServiceServer over the projects that the server serves.</summary>
public class ServiceExtensionManagerTests
{
    [Fact]
    public async Task Un_projet_servi_existe_et_ses_extensions_sans_connexion_sont_signalees()
    {
        using var factory = ServeurDeTest.Creer();
        var client = new ExtensionManagerAPIService.ExtensionManagerAPIServiceClient(ServeurDeTest.Canal(factory));
        var configuration = new ConfigurationMySystemLocal(Directory.CreateDirectory(Path.Combine(ServeurDeTest.DossierDonnees, "ProjetExtensions")).FullName, EnumProduit.Server) { StockageMySystem = EnumStockageMySystem.Dossier };
        var projet = new Projet(EnumProduit.Server) { Nom = "ProjetExtensions" };
        var groupe = new GroupePersistantDico(projet.Cle);
        projet.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);
        Assert.True(FabriquePersistanceMySystem.Fabriquer(configuration).EnregistrerProjectInf(groupe.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);
        var source = new SourceProjetServeur(EnumProduit.Server, configuration, "ProjetExtensions", new InfoCompte());
        Assert.True(ProjectServerCache.AjouterProjet(configuration, source).IsOperationReussie);

        Assert.True((await client.CheckProjectExistsAsync(new CheckProjectExistsRequest { IdProjet = "ProjetExtensions" })).Exist);
        Assert.False((await client.CheckProjectExistsAsync(new CheckProjectExistsRequest { IdProjet = "projetextensions" })).Exist);
        var connexions = await client.GetConnectionsByIdExtensionAsync(new ExtensionProjetProto { IdProjet = "ProjetExtensions", IdExtension = "E1" });
        Assert.False(connexions.Error.IsOperationReussie);
        Assert.False((await client.CheckEditRightAsync(new CheckEditRightRequest { IdProjet = "ProjetExtensions", IdUserLicense = "7" })).HasRight);

        ProjectServerCache.SupprimerProjet(configuration.CheminMySystem);
    }
}
