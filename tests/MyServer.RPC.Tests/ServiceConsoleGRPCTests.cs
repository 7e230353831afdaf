using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MyCore.FW.Classe;
using MyIdentity.Service.Helper;
using MyServer.RPC.ServiceConsole;
using TelbeZa.RPC;
using Xunit;

namespace MyServer.RPC.Tests;

/// <summary>
/// The console client (ServiceConsoleGRPC) against a ConsoleService hosted in process: the channel
/// comes from FabriqueGrpcChannel, as the client's constructor asks it.
/// </summary>
public sealed class ServiceConsoleGRPCTests : IAsyncLifetime
{
	private sealed class ConsoleServiceDeTest : ConsoleService.ConsoleServiceBase
	{
		public override Task<GetVersionResponse> GetVersion(TelbeZa.RPC.Empty request, ServerCallContext context)
			=> Task.FromResult(new GetVersionResponse { InfoVersion = "9.8.7" });

		public override Task<RetourAvecErreurProto> SetNbThreadsPourETL(SetValueEntierRequest request, ServerCallContext context)
			=> Task.FromResult(request.Value > 4
				? new RetourAvecErreurProto { IsOperationReussie = false, MessageErreur = $"{request.Value} threads", DetailErreur = "max 4" }
				: new RetourAvecErreurProto { IsOperationReussie = true });

		// Neither a list nor an error: the client reads it as an internal error.
		public override Task<IsOperationEnCoursConsoleResponse> IsOperationsEnCours(TelbeZa.RPC.Empty request, ServerCallContext context)
			=> Task.FromResult(new IsOperationEnCoursConsoleResponse());
	}

	private WebApplication _app = null!;
	private ServiceConsoleGRPC _client = null!;

	public async Task InitializeAsync()
	{
		var builder = WebApplication.CreateBuilder();
		builder.WebHost.UseTestServer();
		builder.Services.AddGrpc();
		_app = builder.Build();
		_app.MapGrpcService<ConsoleServiceDeTest>();
		await _app.StartAsync();

		var server = _app.GetTestServer();
		FabriqueGrpcChannel.Initialiser(() => GrpcChannel.ForAddress(server.BaseAddress, new GrpcChannelOptions { HttpHandler = server.CreateHandler() }));
		_client = new ServiceConsoleGRPC(null!, new ServiceConsoleCallbackBouchon());
	}

	public async Task DisposeAsync() => await _app.DisposeAsync();

	[Fact]
	public void LeClientLitLaVersionDuServeur()
	{
		Assert.Equal("9.8.7", _client.GetVersion());
	}

	[Fact]
	public void UneErreurDuServeurRevientCommeLaMemeErreur()
	{
		Assert.True(_client.SetNbThreadsPourETL(2).IsOperationReussie);

		var retour = _client.SetNbThreadsPourETL(8);

		Assert.False(retour.IsOperationReussie);
		Assert.Equal("8 threads", retour.MessageErreur);
		Assert.Equal("max 4", retour.DetailErreur);
	}

	[Fact]
	public void UneReponseSansValeurNiErreurEstUneErreurInterne()
	{
		var retour = _client.IsOperationsEnCours();

		Assert.False(retour.IsOperationReussie);
		Assert.Contains(InterneException.EXCEPTIONINTERNE, retour.MessageErreur);
	}

	[Fact]
	public void UnAppelEchoueDeLaListeDesLogsEstUneErreur()
	{
		// The test service doesn't implement the call, so it fails.
		Assert.False(_client.GetListeDeLogActivable().IsOperationReussie);
	}
}
