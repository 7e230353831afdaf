using IxbeRix.RUI.Service;

using Xunit;

public class ServiceETLClientTests
{
    [Fact]
    public void A_client_without_a_configuration_is_built_and_closed_twice_without_an_engine()
    {
        var client = new ServiceETLClient(null, null, null);

        Assert.True(client.Fermer().IsOperationReussie);
        client.Dispose();
    }
}
