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
    /// <summary>The served project of that name, added through the console (under the account given, else the store's only
    /// account, if any) unless the server already serves it.</summary>
    internal static ProjetServeur Ajouter(WebApplicationFactory<Program> factory, string nom, int? idCompte = null)
    {
        _ = factory.Server;
        if (ProjectServerCache.GetProjet(nom).TryGetRetour(out var servi))
            return servi;
        var configuration = new ConfigurationMySystemLocal(Dossier(nom), EnumProduit.MySystem_4_0);
        var projet = new Projet(EnumProduit.MySystem_4_0) { Nom = nom };
        var groupe = new GroupePersistantDico(projet.Cle);
        projet.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);
        Assert.True(FabriquePersistanceMySystem.Fabriquer(configuration).EnregistrerProjectInf(groupe.ToGroupePersistantBinaire(), EnumTypeStockageFichier.XML).IsOperationReussie);
        return AjouterDossier(factory, nom, idCompte);
    }

    /// <summary>The project already saved in its folder of the data folder, added through the console.</summary>
    internal static ProjetServeur AjouterDossier(WebApplicationFactory<Program> factory, string nom, int? idCompte = null)
    {
        var console = new ConsoleService.ConsoleServiceClient(ServeurDeTest.CanalDeSession(factory));
        Assert.True(console.Initialiser(new Empty()).ToRetour().IsOperationReussie);
        var ajout = console.AjouterProjet(new AjouterProjetRequest { Chemin = Dossier(nom), IdCompte = idCompte }).ToRetour();
        console.Deconnecter(new Empty());
        Assert.True(ajout.IsOperationReussie, ajout.MessageErreur + ajout.DetailErreur);
        var projet = ProjectServerCache.GetProjet(nom);
        Assert.True(projet.IsOperationReussie, projet.MessageErreur);
        return projet.Retour;
    }

    internal static string Dossier(string nom) => Directory.CreateDirectory(Path.Combine(ServeurDeTest.DossierDonnees, nom)).FullName;
}
