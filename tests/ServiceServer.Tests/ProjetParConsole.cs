using Microsoft.AspNetCore.Mvc.Testing;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Converters;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyServer.Service.Classe;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// A project served as a user adds one: its project file in its own folder of the data folder, then that folder added
/// through the console service (Console.AjouterProjet, 082's ConsoleSimpleService), which records the source with the
/// server's projects and loads it into the served-project cache.
/// </summary>
internal static class ProjetParConsole
{
    /// <summary>The served project of that name, added through the console unless the server already serves it.</summary>
    internal static ProjetServeur Ajouter(WebApplicationFactory<Program> factory, string nom)
    {
        _ = factory.Server;
        if (ProjectServerCache.GetProjet(nom).TryGetRetour(out var servi))
            return servi;
        var configuration = new ConfigurationMySystemLocal(Directory.CreateDirectory(Path.Combine(ServeurDeTest.DossierDonnees, nom)).FullName, EnumProduit.MySystem_4_0);
        var projetEnregistre = new Projet(EnumProduit.MySystem_4_0) { Nom = nom };
        var groupe = new GroupePersistantDico(projetEnregistre.Cle);
        projetEnregistre.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);
        Assert.True(FabriquePersistanceMySystem.Fabriquer(configuration).EnregistrerProjectInf(groupe.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);

        var console = new ConsoleService.ConsoleServiceClient(ServeurDeTest.CanalDeSession(factory));
        Assert.True(console.Initialiser(new Empty()).ToRetour().IsOperationReussie);
        var ajout = console.AjouterProjet(new AjouterProjetRequest { Chemin = configuration.CheminMySystem }).ToRetour();
        console.Deconnecter(new Empty());
        Assert.True(ajout.IsOperationReussie, ajout.MessageErreur + ajout.DetailErreur);
        var projet = ProjectServerCache.GetProjet(nom);
        Assert.True(projet.IsOperationReussie, projet.MessageErreur);
        return projet.Retour;
    }
}
