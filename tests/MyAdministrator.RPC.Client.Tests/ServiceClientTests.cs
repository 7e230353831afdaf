using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MyIdentity.BI.MyEditeur.MyEnum;
using MyKernel.BI.Classe;
using TelbeZa.RPC;
using Xunit;

namespace MyAdministrator.RPC.Client.Tests;

public class ServiceClientTests
{
    /// <summary>Service en mémoire : refuse un projet inconnu, sinon dit que la régénération est en cours.</summary>
    private sealed class ServiceEnMemoire : MaintenanceProjetService.MaintenanceProjetServiceBase
    {
        public override Task<RegenerateIdsResponse> RegenerateIds(RegenerateIdsRequest request, ServerCallContext context)
            => Task.FromResult(request.Jeton.NomProjet == "Ventes"
                ? new RegenerateIdsResponse { IsEnCours = true }
                : new RegenerateIdsResponse { Erreur = new RetourAvecErreurProto { IsOperationReussie = false, MessageErreur = "Projet inconnu : " + request.Jeton.NomProjet, DetailErreur = "ids" } });
    }

    [Fact]
    public async Task La_regeneration_des_ids_passe_par_le_client_genere_et_rend_la_reponse_ou_l_erreur()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddGrpc();
        await using var app = builder.Build();
        app.MapGrpcService<ServiceEnMemoire>();
        await app.StartAsync();

        var canal = GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = app.GetTestServer().CreateHandler() });
        var client = new ServiceClient(canal);

        var retour = await client.RegenerateIdsAsync(new Jeton("Ventes", EnumProduit.Data));
        Assert.True(retour.IsOperationReussie);
        Assert.True(retour.Retour);

        var erreur = client.RegenerateIds(new Jeton("Achats", EnumProduit.Data));
        Assert.False(erreur.IsOperationReussie);
        Assert.Equal("Projet inconnu : Achats", erreur.MessageErreur);
        Assert.Equal("ids", erreur.DetailErreur);
    }
}
