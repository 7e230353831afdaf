using System.Net;
using System.Net.Sockets;
using MyKernel.BI.BI.Classe;
using Xunit;

namespace MyKernel.RPC.Client.Tests;

[Collection(nameof(MyIdentity.Service.Helper.FabriqueGrpcChannel))]
public class ServiceAuthentificationGRPCTests
{
	[Fact]
	public void UnServeurInjoignableDonneUneErreurSansException()
	{
		// A loopback port that nothing listens on once the listener is stopped.
		var ecoute = new TcpListener(IPAddress.Loopback, 0);
		ecoute.Start();
		int port = ((IPEndPoint)ecoute.LocalEndpoint).Port;
		ecoute.Stop();

		var service = new ServiceAuthentificationGRPC(new ConfigurationServeur("localhost") { Port = port }, null);

		var retour = service.GetInfoCompte("compte", "login");

		Assert.False(retour.IsOperationReussie);
		Assert.False(service.Ping().IsOperationReussie);
	}
}
