using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using TelbeZa.Programmation.RPC;
using GalroVik.FW.Classe;
using Grpc.Core;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The scheduling service (ServiceProgrammationServeur, ProgrammationScheduler, 082) as the extensions' client (010)
/// calls it: a planning saved in a served project is launched by its name and runs its step on the server.
/// </summary>
public class ServiceProgrammationTests
{
    [Fact]
    public async Task Une_programmation_lancee_par_son_nom_est_annoncee_aux_abonnes_puis_terminee()
    {
        using var factory = ServeurDeTest.Creer();
        var source = ProjetParConsole.Ajouter(factory, "ProjetProgramme").SourceProjet;
        var programmation = new Programmation("Nuit", new MyAdministrator.BI.Classe.ProjetAdministrator(EnumProduit.Administrator));
        var enregistrement = ((PersistanceMySystemClientProgramation)source.PersistanceProjet.GetPersistance()).EnregistrerProgrammation(programmation, true);
        Assert.True(enregistrement.IsOperationReussie, enregistrement.MessageErreur);
        var canal = ServeurDeTest.Canal(factory);
        using var abonnement = new TelbeZa.RPC.ProgrammationService.ProgrammationServiceClient(canal).Initialiser(
            new TelbeZa.RPC.InitialiserProgrammationRequest { IsAbonnerCallback = true },
            new Metadata { { CleSession.SESSION_KEY, Guid.NewGuid().ToString() } });
        await Task.Delay(500);

        var retour = await new ProgrammationService.ProgrammationServiceClient(canal).LaunchProgrammationByNameAsync(new LaunchProgrammationByNameRequest { ProjectName = "ProjetProgramme", ProgrammationName = "Nuit" });

        Assert.True(retour.IsOperationReussie, retour.MessageErreur);
        using var delai = new CancellationTokenSource(TimeSpan.FromSeconds(20));
        Assert.True(await abonnement.ResponseStream.MoveNext(delai.Token));
        Assert.Equal("Nuit", abonnement.ResponseStream.Current.CallBackLancerProgrammation.NomProgrammation);
        Assert.True(await abonnement.ResponseStream.MoveNext(delai.Token));
        Assert.Equal(programmation.Identifiant, abonnement.ResponseStream.Current.CallBackProgrammationTermined.IdProgrammation);
    }

    [Fact]
    public async Task Un_projet_inconnu_est_refuse()
    {
        using var factory = ServeurDeTest.Creer();
        var client = new ProgrammationService.ProgrammationServiceClient(ServeurDeTest.Canal(factory));

        var retour = await client.LaunchProgrammationByNameAsync(new LaunchProgrammationByNameRequest { ProjectName = "Inconnu", ProgrammationName = "Nuit" });

        Assert.False(retour.IsOperationReussie);
    }
    [Fact]
    public void La_ligne_de_commande_d_une_programmation_enregistree_se_relit_avec_elle()
    {
        var projet = new MyAdministrator.BI.Classe.ProjetAdministrator(EnumProduit.Administrator);
        var programmation = new Programmation("Nuit", projet);
        programmation.Programmes.Add(new LigneCommande { Commande = "sauvegarde.sh", Arguments = "--complet" });
        var groupe = new GroupePersistantDico(programmation.Cle);
        programmation.Enregistrer(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable);

        var relue = new Programmation("Nuit", projet);
        Assert.True(relue.Charger(groupe, MyPersistance.FW.Persistance.Interface.EnumEnregistrerArgs.Enregistrable, false).IsOperationReussie);

        var ligne = Assert.IsType<LigneCommande>(Assert.Single(relue.Programmes));
        Assert.Equal("sauvegarde.sh", ligne.Commande);
        Assert.Equal("--complet", ligne.Arguments);
    }
}
