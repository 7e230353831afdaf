using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MyBuilder.Engine.Service;
using MyBuilder.RPC.Client.Client;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.Engine.Moteur.Classe;
using MyKernel.RPC.Client.Interface;
using MyPersistance.FW.Persistance.Classe;
using MyTableur.FW.FW.MyEnum;
using TelbeZa.RPC;
using Xunit;
using Empty = TelbeZa.RPC.Empty;

namespace MyBuilder.RPC.Client.Tests;

/// <summary>
/// The builder's clients (ServiceCreationTableauGRPC, ServiceCommentaireReportCacheGRPC), made by their factories as
/// InjecteurDependanceMyBuilderRpc registers them, against CreationTableau and CommentaireReportCache services hosted in process.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public sealed class ServiceCreationTableauGRPCTests : IAsyncLifetime
{
	private sealed class CreationTableauDeTest : CreationTableauService.CreationTableauServiceBase
	{
		public override Task Abonner(Empty request, IServerStreamWriter<ServiceCreationTableauCallBackProto> responseStream, ServerCallContext context)
			=> responseStream.WriteAsync(new ServiceCreationTableauCallBackProto
			{
				CreerTableau = new ProgressionExecutionProto
				{
					LibelleSousEtape = new MessageRessourceProto { EnumMessageRessourceProto = EnumMessageRessourceProto.Pivot, Parametres = new ListeStringProto { Liste = { "Ventes" } } },
					Progression = 40
				}
			});

		public override Task<CreerTableauResponse> CreerTableau(CreerTableauResquest request, ServerCallContext context)
		{
			if (request.Tableur != EnumTableurProto.Epplus || request.DateHorodate == null)
			{
				throw new RpcException(new Status(StatusCode.InvalidArgument, request.Tableur.ToString()));
			}

			var retour = new CreerTableauResponse
			{
				RetourTableauTableur = new RetourTableauTableurProto { Formats = { request.GReport } },
				RetourAvecListErreurEtWarnings = new RetourAvecListErreurEtWarningsProto()
			};
			retour.RetourAvecListErreurEtWarnings.Warnings.Add(new RetourAvecErreurProto { IsOperationReussie = false, MessageErreur = "Zone vide" });
			return Task.FromResult(retour);
		}
	}

	private sealed class CommentaireDeTest : CommentaireReportCacheService.CommentaireReportCacheServiceBase
	{
		public override Task<RetourStringProto> GetCommentaire(CommentaireRequest request, ServerCallContext context)
			=> Task.FromResult(request.IdCommentaire == "c1"
				? new RetourStringProto { Valeur = "Commentaire du report" }
				: new RetourStringProto { Erreur = new RetourAvecErreurProto { IsOperationReussie = false, MessageErreur = "Commentaire inconnu" } });
	}

	private sealed class Rappels : IServiceCreationTableauCallBack
	{
		public readonly TaskCompletionSource<ProgressionExecution> Progression = new(TaskCreationOptions.RunContinuationsAsynchronously);

		public void CallBack_CreerTableau(ProgressionExecution parametre) => Progression.TrySetResult(parametre);

		public void CallBack_AnnulationCreation(Jeton jetonAnnulation) { }
	}

	private WebApplication _app = null!;

	public async Task InitializeAsync()
	{
		var builder = WebApplication.CreateBuilder();
		builder.WebHost.UseTestServer();
		builder.Services.AddGrpc();
		_app = builder.Build();
		_app.MapGrpcService<CreationTableauDeTest>();
		_app.MapGrpcService<CommentaireDeTest>();
		await _app.StartAsync();

		var server = _app.GetTestServer();
		FabriqueGrpcChannel.Initialiser(() => GrpcChannel.ForAddress(server.BaseAddress, new GrpcChannelOptions { HttpHandler = server.CreateHandler() }));
		InjecteurDependanceMyBuilderRpc.Initialiser();
	}

	public async Task DisposeAsync()
	{
		FabriqueGrpcChannel.Initialiser(null!);
		await _app.DisposeAsync();
	}

	[Fact]
	public async Task LeTableauCreeSurLeServeurRevientAvecSesFormatsSesAvertissementsEtSaProgression()
	{
		var rappels = new Rappels();
		var service = FabriqueCreationTableauSimple.Fabriquer(null!, rappels);
		var report = new GroupePersistantBinaire(Convert.ToBase64String(new byte[] { 1, 2, 3 }));

		var retour = await service.CreerTableauAsync(EnumTableur.EPPlus, report, true, DateTime.Now, new RecuperateurValeurs(), null!);
		var progression = await rappels.Progression.Task.WaitAsync(TimeSpan.FromSeconds(10));
		service.Fermer();

		Assert.True(retour.IsOperationReussie, retour.MessageErreur + retour.DetailErreur);
		Assert.Empty(retour.Retour.SerialisationTableaux);
		Assert.Equal(report.GetMessage(), Assert.Single(retour.Retour.Formats).GetMessage());
		Assert.Equal("Zone vide", Assert.Single(retour.Warnings).MessageErreur);
		Assert.Equal(EnumMessageRessource.Pivot, progression.LibelleSousEtape.MessageRessourceType);
		Assert.Equal(new[] { "Ventes" }, progression.LibelleSousEtape.Parametres);
		Assert.Equal(40, progression.Progression);
	}

	[Fact]
	public async Task UnAppelRefuseOuAbsentDuServeurDevientUneErreurSansException()
	{
		var service = FabriqueCreationTableauSimple.Fabriquer(null!, new Rappels());
		var report = new GroupePersistantBinaire(Convert.ToBase64String(new byte[] { 1 }));

		var refuse = await service.CreerTableauAsync(EnumTableur.Spire, report, true, null, new RecuperateurValeurs(), null!);
		var absent = await service.CreerEnregistrementZoomAsync(EnumTableur.EPPlus, report, null, new RecuperateurValeurs(), new List<Tuple<int, int>> { new(1, 2) }, new List<string>(), null!);
		service.Fermer();

		Assert.False(refuse.IsOperationReussie);
		Assert.False(absent.IsOperationReussie);
	}

	[Fact]
	public async Task LeCommentaireEstLuOuSonErreurRendue()
	{
		await using ICommentaireReportCache cache = FabriqueCommentaireReportCacheSimple.Fabriquer(null!);

		var lu = await cache.GetCommentaireAsync("c1", CancellationToken.None);
		var inconnu = await cache.GetCommentaireAsync("c2", CancellationToken.None);

		Assert.True(lu.TryGetRetour(out string commentaire));
		Assert.Equal("Commentaire du report", commentaire);
		Assert.False(inconnu.IsOperationReussie);
		Assert.Equal("Commentaire inconnu", inconnu.MessageErreur);
	}
}
