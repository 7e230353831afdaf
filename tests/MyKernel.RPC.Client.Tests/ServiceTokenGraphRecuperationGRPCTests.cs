using Grpc.Net.Client;
using Xunit;

namespace MyKernel.RPC.Client.Tests;

public class ServiceTokenGraphRecuperationGRPCTests
{
	[Fact]
	public void UnServiceInjoignableRendUneErreur()
	{
		using var canal = GrpcChannel.ForAddress("http://127.0.0.1:1");
		var client = new ServiceTokenGraphRecuperationGRPC(canal);

		var retour = client.GetUnprotectedToken("jeton");

		Assert.NotNull(retour);
		Assert.False(retour.IsOperationReussie);
	}
}
