using MyAdministrator.RPC.Client;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Maintenance;
using VelmeRex.BI.Classe;
using VelmeRex.BI.Classe.Theme;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The project maintenance service through the administrator's client (017, 063's ServiceMaintenanceProjetClient).
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public class ServiceMaintenanceTests
{
    [Fact]
    public async Task Les_tableaux_de_bord_du_projet_servi_prennent_un_nouvel_identifiant_enregistre_et_un_projet_inconnu_est_refuse()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetRegeneration", "alice");
        var palettes = new PalettesManager();
        var dashboard = new Dashboard("Synthèse", null, null, palettes, new ThemeProjet(palettes));
        string ancien = dashboard.Identifiant;
        ProjectServerCache.GetProjet("ProjetRegeneration").Retour.OnEnregistrerDashboard(dashboard);
        InjecteurDependanceServiceSerialisationGRPC.Initialiser();
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory, cle));
        try
        {
            var client = new ServiceMaintenanceProjetClient(new ConfigurationServeur("localhost"));

            var retour = await client.RegenerateIdsAsync(new Jeton("ProjetRegeneration", "alice", EnumProduit.Data));

            Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
            Assert.NotEqual(ancien, dashboard.Identifiant);
            Assert.Contains(Directory.EnumerateFiles(Path.Combine(ServeurDeTest.DossierDonnees, "ProjetRegeneration"), "*", SearchOption.AllDirectories),
                f => File.ReadAllText(f).Contains(dashboard.Identifiant));
            Assert.False(client.RegenerateIds(new Jeton("ProjetInconnu", "alice", EnumProduit.Data)).IsOperationReussie);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
