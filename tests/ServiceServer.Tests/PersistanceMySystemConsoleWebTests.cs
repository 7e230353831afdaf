using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Converters;
using MyIdentity.Service.Helper;
using MyKernel.RPC.Client.Converters;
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
/// A saved dashboard and the whole served project read back through the project persistence's client (065), and the Web console that mirrors a session's callbacks.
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
    public void Le_projet_servi_se_relit_entier_et_son_cache_d_extensions_se_vide()
    {
        using var factory = ServeurDeTest.Creer();
        var client = new PersistanceMySystemService.PersistanceMySystemServiceClient(ServeurDeTest.CanalDeSession(factory, PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetRelu", "alice")));

        var projet = client.GetProjetMySystem(new Empty()).ToRetour();

        Assert.True(projet.IsOperationReussie, projet.MessageErreur + projet.DetailErreur);
        Assert.Contains("ProjetRelu", projet.Retour.ToGroupePersistantDico().ToStringXML());
        // The extensions' cache empties on the server; with no Center set, the Center's own cache answers its error.
        Assert.False(client.ViderCacheMyExtension(new Empty()).IsException);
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
