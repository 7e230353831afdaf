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
    public async Task Un_projet_servi_existe_et_les_reglages_de_la_connexion_de_son_extension_s_enregistrent()
    {
        using var factory = ServeurDeTest.Creer();
        var client = new ExtensionManagerAPIService.ExtensionManagerAPIServiceClient(ServeurDeTest.Canal(factory));
        var configuration = ProjetParConsole.Ajouter(factory, "ProjetExtensions").SourceProjet.Configuration;

        Assert.True((await client.CheckProjectExistsAsync(new CheckProjectExistsRequest { IdProjet = "ProjetExtensions" })).Exist);
        Assert.False((await client.CheckProjectExistsAsync(new CheckProjectExistsRequest { IdProjet = "projetextensions" })).Exist);
        var connexions = await client.GetConnectionsByIdExtensionAsync(new ExtensionProjetProto { IdProjet = "ProjetExtensions", IdExtension = "E1" });
        Assert.False(connexions.Error.IsOperationReussie);
        Assert.False((await client.CheckEditRightAsync(new CheckEditRightRequest { IdProjet = "ProjetExtensions", IdUserLicense = "7" })).HasRight);

        // A Lucca connection of the project (CData REST), set through the API as the Extensions API saves it.
        var servi = ProjectServerCache.GetProjet("ProjetExtensions").Retour;
        var connexion = new ConnexionBaseDeDonnee("Lucca", servi);
        ((MyKernel.BI.BI.Interface.IIdentifiableModifiable)connexion).SetIdentifiant("CNX_LUCCA");
        connexion.InfoExtension.CleProduit = "LUCCA";
        connexion.InfoExtension.Version = "1";
        connexion.BaseDeDonnees.Add(new BaseDeDonneeCDataRest("Lucca") { URI = "http://lucca.test/api" });
        if (!servi.Liste.Contains(connexion))
            servi.Liste.Add(connexion);
        var liste = (await client.GetConnectionsByIdExtensionAsync(new ExtensionProjetProto { IdProjet = "ProjetExtensions", IdExtension = "LUCCA_1" })).ConnectionList;
        string idConnexion = Assert.Single(liste.List).IdConnection;
        var enregistrement = await client.SetConnectionUrlAsync(new SetConnectionUrlRequest { IdProjet = "ProjetExtensions", IdConnection = idConnexion, Url = "http://lucca.test/v2" });
        Assert.True(enregistrement.IsOperationReussie, "[" + idConnexion + "] " + enregistrement.MessageErreur);
        Assert.Equal("http://lucca.test/v2", (await client.GetConnectionUrlAsync(new GetConnectionUrlRequest { IdProjet = "ProjetExtensions", IdConnection = idConnexion })).Result.Url);
        Assert.True((await client.SetConnectionCustomHeaderAsync(new SetConnectionCustomHeaderRequest { IdProjet = "ProjetExtensions", IdConnection = idConnexion, CustomHeader = "Authorization: lucca application=jeton" })).IsOperationReussie);
        Assert.Equal("Authorization: lucca application=jeton", (await client.GetConnectionCustomHeaderAsync(new GetConnectionCustomHeaderRequest { IdProjet = "ProjetExtensions", IdConnection = idConnexion })).Result.CustomHeader);

        ProjectServerCache.SupprimerProjet(configuration.CheminMySystem);
    }
}
