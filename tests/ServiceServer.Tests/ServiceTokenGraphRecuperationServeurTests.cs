using Grpc.Net.Client;
using Microsoft.AspNetCore.Mvc.Testing;
using MyKernel.RPC.Client;
using Xunit;

namespace ServiceServer.Tests;

/// <summary>
/// 065's Graph-token client against ServiceServer's ServiceTokenGraphRecuperationServeur (082) over 057's TokenGraphRecuperation.
/// </summary>
public class ServiceTokenGraphRecuperationServeurTests
{
    [Fact]
    public void Un_jeton_illisible_revient_en_erreur_sans_echec_de_l_appel()
    {
        using var factory = new WebApplicationFactory<Program>();
        var client = new ServiceTokenGraphRecuperationGRPC(GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = factory.Server.CreateHandler() }));

        // Not base 64: the store's exception is caught by the service and answered as an error case.
        var retour = client.GetUnprotectedToken("pas du base 64 !");

        Assert.NotNull(retour);
        Assert.False(retour.IsOperationReussie);
        Assert.False(string.IsNullOrEmpty(retour.MessageErreur));
    }
}
