using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MyIdentity.Service.Helper;
using MyKernel.BI.BI.Classe;
using TelbeZa.RPC;
using VelmeRex.BI.Classe;
using VelmeRex.RPC.Client;
using VelmeRex.RPC.Client.Converters;
using Xunit;

namespace VelmeRex.RPC.Client.Tests;

/// <summary>FabriqueGrpcChannel is one for the process: the classes that set it run one after the other.</summary>
[Collection("FabriqueGrpcChannel")]
public class ServiceAutorisationProjetGrpcTests
{
    /// <summary>Service en mémoire : le projet "Ventes" autorise Page et refuse Messenger ; Paul possède le tableau de bord "T1".</summary>
    private sealed class ServiceEnMemoire : CenterAutorisationProjetService.CenterAutorisationProjetServiceBase
    {
        private static IEnumerable<AutorisationProduit> Autorisations(string projet) => projet == "Ventes"
            ? new[] { new AutorisationProduit { Produit = "Page", IsAutorise = true }, new AutorisationProduit { Produit = "Messenger", IsAutorise = false } }
            : Array.Empty<AutorisationProduit>();

        public override Task<GetAutorisationProduitResponse> GetAutorisationProduit(GetAutorisationProduitRequest request, ServerCallContext context)
            => Task.FromResult(new GetAutorisationProduitResponse { Autorisations = { Autorisations(request.ProjectID) } });

        public override Task<GetAutorisationModificationParDashboardIDResponse> GetAutorisationModificationParDashboardID(GetAutorisationModificationParDashboardIDRequest request, ServerCallContext context)
            => Task.FromResult(new GetAutorisationModificationParDashboardIDResponse
            {
                Autorisations = { Autorisations(request.ProjectID) },
                IsProprietaireDashboard = request.DashboardID == "T1" && request.Login == "paul"
            });
    }

    [Fact]
    public async Task Les_autorisations_du_projet_et_du_tableau_de_bord_passent_par_le_client()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddGrpc();
        await using var app = builder.Build();
        app.MapGrpcService<ServiceEnMemoire>();
        await app.StartAsync();
        FabriqueGrpcChannel.Initialiser(() => GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = app.GetTestServer().CreateHandler() }));

        var client = new ServiceAutorisationProjetGrpc(new ConfigurationServeur("127.0.0.1"));

        var projet = client.GetAutorisationProduitsParProjetID("Ventes", "paul");
        Assert.True(projet.IsOperationReussie);
        Assert.Equal(new[] { ("Page", true), ("Messenger", false) }, projet.Retour.Select(a => (a.Produit, a.IsAutorise)));

        var proprietaire = client.GetAutorisationModificationParDashboardID("Ventes", "T1", "paul");
        Assert.True(proprietaire.Retour.isAuthorisationModification);
        Assert.Equal(2, proprietaire.Retour.autorisations.Count);

        var autre = client.GetAutorisationModificationParDashboardID("Achats", "T1", "marie");
        Assert.False(autre.Retour.isAuthorisationModification);
        Assert.Empty(autre.Retour.autorisations);
    }

    [Fact]
    public void Une_erreur_avec_son_code_fait_l_aller_retour_par_son_message()
    {
        var erreur = new RetourAvecCodeErreur(false, "DASHBOARD_INCONNU", "Tableau de bord inconnu", "T9");

        RetourAvecCodeErreurProto proto = erreur.ToProto();
        RetourAvecCodeErreur relu = proto.ToRetour();

        Assert.False(relu.IsOperationReussie);
        Assert.Equal("DASHBOARD_INCONNU", relu.CodeErreur);
        Assert.Equal("Tableau de bord inconnu", relu.MessageErreur);
        Assert.Equal("T9", relu.DetailErreur);
    }
}
