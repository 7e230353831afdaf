using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using VelmeRex.RPC.Client;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// The Center's API (082's CenterAPI service) mapped by ServiceServer, through 038's client as the Center's web server
/// makes it: the server answers, and a value asked of a dashboard computation that its cache doesn't hold comes back
/// with the cache's error code.
/// </summary>
public class ServiceCenterAPITests
{
    [Fact]
    public void Le_Center_repond_et_un_KPI_d_un_calcul_inconnu_revient_avec_le_code_du_cache()
    {
        using var factory = ServeurDeTest.Creer();
        FabriqueGrpcChannel.Initialiser(() => ServeurDeTest.CanalDeSession(factory));
        var client = InjecteurDependanceCenterApiGrpc.CreerServiceCenterApiGrpc(new ConfigurationServeur("localhost"));

        Assert.True(client.TestConnexionServeurApi().IsOperationReussie);

        var kpi = client.GetValeurKPI(42, "kpi", false, "r1");
        Assert.False(kpi.IsOperationReussie);
        Assert.Equal("MoteurCenterHelper-20", kpi.CodeErreur);
    }
}
