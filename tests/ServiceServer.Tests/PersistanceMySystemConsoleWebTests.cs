using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Persistance.Fabrique;
using MyKernel.BI.Persistance.MyEnum;
using MyPersistance.FW.Persistance.Classe;
using MyServer.Service;
using TelbeZa.RPC;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// A saved dashboard read back through the project persistence's client (065), and the Web console that mirrors a session's callbacks.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class PersistanceMySystemConsoleWebTests
{
    [Fact]
    public void Un_dashboard_enregistre_dans_le_projet_servi_se_charge_par_le_client()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetChargerDashboard", "alice");
        var groupe = new GroupePersistantDico("Dashboard");
        groupe.AjouterValeur("Bleu", "Couleur");
        var configuration = ServiceProjetsServeur.Singleton.Configurations.First(x => x.NomProjet == "ProjetChargerDashboard");
        Assert.True(FabriquePersistanceMySystem.Fabriquer(configuration).EnregistrerDashboardLocal(new ItemPersistantBinaire("D1", "Ventes", string.Empty, null, groupe.ToGroupePersistantBinaire())).IsOperationReussie);
        try
        {
            var charge = PersistanceMySystemDashboardsTests.Client(factory, cle).ChargerDashboard("Ventes", string.Empty, 0, "D1");

            Assert.True(charge.IsOperationReussie, charge.MessageErreur + charge.DetailErreur);
            Assert.Contains("Bleu", charge.Retour.ToGroupePersistantDico().ToStringXML());
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }

    [Fact]
    public async Task La_console_Web_connectee_a_une_session_recoit_ses_annonces()
    {
        using var factory = ServeurDeTest.Creer();
        string cleAlice = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetConsoleWeb", "alice");
        string cleBob = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetConsoleWeb", "bob");
        using var console = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, cleBob)).ConnecterConsolWeb(new ConnecterConsolWebRequest());
        await Task.Delay(300);
        try
        {
            var jeton = new Jeton("ProjetConsoleWeb", "alice", EnumProduit.Data);
            var groupe = new GroupePersistantDico("Programmation").ToGroupePersistantBinaire();
            Assert.True(PersistanceMySystemDashboardsTests.Client(factory, cleAlice).EnregistrerProgrammation("Nuit", "P1", groupe, EnumTypeStockageFichier.XML, true, jeton, 0).IsOperationReussie);

            using var delai = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            Assert.True(await console.ResponseStream.MoveNext(delai.Token));
            Assert.Equal("Nuit", console.ResponseStream.Current.AjouterProgrammation.Nom);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
