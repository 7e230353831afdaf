using MyIdentity.Service.Helper;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The served projects' cache emptied through the project persistence's client (065). It runs alone: every served
/// project is reloaded afterwards, which the tests that run in parallel must not see.
/// </summary>
[CollectionDefinition(nameof(ViderCacheProjetsTests), DisableParallelization = true)]
[Collection(nameof(ViderCacheProjetsTests))]
public class ViderCacheProjetsTests
{
    [Fact]
    public async Task Vider_le_cache_des_projets_fait_recharger_le_projet_servi_au_prochain_appel()
    {
        using var factory = ServeurDeTest.Creer();
        string cle = PersistanceMySystemDashboardsTests.Ouvrir(factory, "ProjetCache", "alice");
        var avant = ProjectServerCache.GetProjet("ProjetCache").Retour;
        try
        {
            var retour = await PersistanceMySystemDashboardsTests.Client(factory, cle).ViderCacheProjetAsync();

            Assert.True(retour.IsOperationReussie, retour.MessageErreur);
            var apres = ProjectServerCache.GetProjet("ProjetCache");
            Assert.True(apres.IsOperationReussie, apres.MessageErreur);
            Assert.NotSame(avant, apres.Retour);
        }
        finally
        {
            FabriqueGrpcChannel.Initialiser(null);
        }
    }
}
