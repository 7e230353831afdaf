using System.Reflection;
using Google.Protobuf.WellKnownTypes;
using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MyCore.FW.Classe;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using MyKernel.BI.Classe;
using MyKernel.BI.Service.Persistance.Interface;
using TelbeZa.RPC;
using Xunit;
using Empty = TelbeZa.RPC.Empty;

namespace MyKernel.RPC.Client.Tests;

/// <summary>
/// The PersistanceMySystem client (ServicePersistanceMySystemGRPC) against a PersistanceMySystemService hosted in process;
/// the channel comes from FabriqueGrpcChannel, as the client's constructor asks it.
/// </summary>
[Collection(nameof(FabriqueGrpcChannel))]
public sealed class ServicePersistanceMySystemGRPCTests : IAsyncLifetime
{
	private static readonly DateTime Date = new(2026, 3, 4, 5, 6, 7, DateTimeKind.Utc);

	private sealed class PersistanceDeTest : PersistanceMySystemService.PersistanceMySystemServiceBase
	{
		public override Task<RetourAvecErreurProto> InitialiserPersistanceMySystem(InitialiserPersistanceMySystemRequest request, ServerCallContext context)
			=> Task.FromResult(request.Jeton.NomProjet == "Ventes"
				? new RetourAvecErreurProto { IsOperationReussie = true }
				: new RetourAvecErreurProto { IsOperationReussie = false, MessageErreur = "Projet inconnu", DetailErreur = request.Jeton.NomProjet });

		public override Task Abonner(Empty request, IServerStreamWriter<CallBackResponsePersistanceMySystem> responseStream, ServerCallContext context)
			=> responseStream.WriteAsync(new CallBackResponsePersistanceMySystem { RenommerItem = new CallBack_RenommerItemProto { IdItem = "m1", Nom = "Marges" } });

		public override Task<GetVersionProjetResponse> GetVersionProjet(Empty request, ServerCallContext context)
			=> Task.FromResult(new GetVersionProjetResponse { Version = EnumVersionProjetProto.Kernel });

		public override Task<GetImpactEtDependanceDetailResponse> GetImpactEtDependanceDetail(GetImpactEtDependanceDetailRequest request, ServerCallContext context)
		{
			var champ = request.Parametres.IdChamps.Single();
			var utilisateur = new AuditUtilisateurProto { Login = "jdupont", Prenom = "Jean", Nom = "Dupont", Identifiant = "u1" };
			var detail = new ImpactEtDependanceAnalyseDetailProto();
			detail.DetailsTableauDeBord.Add(new ImpactEtDependanceDetailTableauDeBordProto
			{
				TableauDeBordNom = champ.IdentifiantChamp, IdTableauDeBord = "t1", IdentifiantModele = champ.IdentifiantModele,
				Utilisateur = utilisateur, Proprietaires = { utilisateur }, NombreDeRafraichissement = 3, DateDerniereUtilisation = Timestamp.FromDateTime(Date)
			});
			detail.DetailsDiffusion.Add(new ImpactEtDependanceDetailDiffusionProto
			{
				DiffusionNom = "Hebdo", IdDiffusion = "d1", UtilisateurDestinataire = utilisateur, NombreExpedition = 2, DateDerniereUtilisation = Timestamp.FromDateTime(Date)
			});
			return Task.FromResult(new GetImpactEtDependanceDetailResponse { Valeur = detail });
		}
	}

	/// <summary>Records the first CallBack_ call that the client makes on its handler.</summary>
	public class Enregistreur : DispatchProxy
	{
		public readonly TaskCompletionSource<(string Nom, object?[] Arguments)> Appel = new(TaskCreationOptions.RunContinuationsAsynchronously);

		protected override object? Invoke(MethodInfo? methode, object?[]? arguments)
		{
			if (methode!.Name.StartsWith("CallBack_"))
			{
				Appel.TrySetResult((methode.Name, arguments!));
			}

			return null;
		}
	}

	private WebApplication _app = null!;
	private ServicePersistanceMySystemGRPC _client = null!;
	private IServicePersistanceMySystemCallBack _callBack = null!;

	public async Task InitializeAsync()
	{
		var builder = WebApplication.CreateBuilder();
		builder.WebHost.UseTestServer();
		builder.Services.AddGrpc();
		_app = builder.Build();
		_app.MapGrpcService<PersistanceDeTest>();
		await _app.StartAsync();

		var server = _app.GetTestServer();
		FabriqueGrpcChannel.Initialiser(() => GrpcChannel.ForAddress(server.BaseAddress, new GrpcChannelOptions { HttpHandler = server.CreateHandler() }));
		_callBack = DispatchProxy.Create<IServicePersistanceMySystemCallBack, Enregistreur>();
		_client = new ServicePersistanceMySystemGRPC(null!, _callBack);
	}

	public async Task DisposeAsync()
	{
		_client.Deconnecter();
		FabriqueGrpcChannel.Initialiser(null!);
		await _app.DisposeAsync();
	}

	[Fact]
	public async Task LeClientInitialiseLaPersistancePuisRecoitLesRappelsDuServeur()
	{
		Assert.True(_client.Initialiser(new Jeton("Ventes", "jdupont", EnumProduit.Data)).IsOperationReussie);

		var appel = await ((Enregistreur)(object)_callBack).Appel.Task.WaitAsync(TimeSpan.FromSeconds(10));

		Assert.Equal("CallBack_RenommerItem", appel.Nom);
		Assert.Equal(new object?[] { "m1", "Marges" }, appel.Arguments);
	}

	[Fact]
	public void UneVersionDeProjetSansRegleDeConversionEstUneErreurInterne()
	{
		var exception = Assert.Throws<InterneException>(() => _client.GetVersionProjet());

		Assert.Contains("Règle de conversion manquante", exception.Message);
	}

	[Fact]
	public void LeDetailDesImpactsRevientAvecSesUtilisateursEtSesDates()
	{
		var parametres = new ImpactEtDependanceAnalyseDetailParametres([("Modele1", "Champ1")], Date, [], []);

		var retour = _client.GetImpactEtDependanceDetail(parametres);

		Assert.True(retour.IsOperationReussie);
		var tableau = Assert.Single(retour.Retour.DetailsTableauDeBord);
		Assert.Equal(("Champ1", "Modele1", 3, Date), (tableau.TableauDeBordNom, tableau.IdentifiantModele, tableau.NombreDeRafraichissement, tableau.DateDerniereUtilisation));
		Assert.Equal("jdupont", Assert.Single(tableau.Proprietaires).Login);
		var diffusion = Assert.Single(retour.Retour.DetailsDiffusion);
		Assert.Equal(("Hebdo", "Dupont", 2), (diffusion.DiffusionNom, diffusion.UtilisateurDestinataire.Nom, diffusion.NombreExpedition));
		Assert.Empty(retour.Retour.DetailsClasseur);
	}
}
