using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using AutorisationLicence.RPC.Client;
using MyBuilder.Engine.Service;
using MyIdentity.Service.Helper;
using TelbeZa.RPC;
using Xunit;

namespace AutorisationLicence.RPC.Client.Tests;

/// <summary>
/// The engine's ServiceLicenceAutorisation, on the client that InjecteurServiceAutorisationLicence registers, against an
/// AutorisationLicenceService hosted in process that refuses more than one model for a starter project.
/// </summary>
public sealed class ServiceAutorisationLicenceGRPCTests : IAsyncLifetime
{
	private sealed class LicenceDeTest : AutorisationLicenceService.AutorisationLicenceServiceBase
	{
		public override Task<GetAutorisationCroisementModeleFromLicenceStarterResponse> GetAutorisationCroisementModeleFromLicenceStarter(ListeModeleAVerifierProto request, ServerCallContext context)
			=> Task.FromResult(request.NomProjet.Nom == "Starter" && request.ModelesId.Count > 1
				? new GetAutorisationCroisementModeleFromLicenceStarterResponse { RetourAvecErreur = new RetourAvecErreurProto { IsOperationReussie = false, MessageErreur = "Limite starter" } }
				: new GetAutorisationCroisementModeleFromLicenceStarterResponse { IsAutorise = true });
	}

	private WebApplication _app = null!;

	public async Task InitializeAsync()
	{
		var builder = WebApplication.CreateBuilder();
		builder.WebHost.UseTestServer();
		builder.Services.AddGrpc();
		_app = builder.Build();
		_app.MapGrpcService<LicenceDeTest>();
		await _app.StartAsync();

		var server = _app.GetTestServer();
		FabriqueGrpcChannel.Initialiser(() => GrpcChannel.ForAddress(server.BaseAddress, new GrpcChannelOptions { HttpHandler = server.CreateHandler() }));
		InjecteurServiceAutorisationLicence.Initialiser();
	}

	public async Task DisposeAsync()
	{
		FabriqueGrpcChannel.Initialiser(null!);
		await _app.DisposeAsync();
	}

	[Fact]
	public void LeServeurAutoriseOuRefuseLeCroisementDesModeles()
	{
		using var service = new ServiceLicenceAutorisation(null!);

		var autorise = service.GetAutorisationCroisementModeleFromLicenceStarter(new List<string> { "m1", "m2" }, "Complet");
		var refuse = service.GetAutorisationCroisementModeleFromLicenceStarter(new List<string> { "m1", "m2" }, "Starter");

		Assert.True(autorise.IsOperationReussie);
		Assert.True(autorise.Retour);
		Assert.False(refuse.IsOperationReussie);
		Assert.False(refuse.Retour);
		Assert.Equal("Limite starter", refuse.MessageErreur);
	}
}
