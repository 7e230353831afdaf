using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MyIdentity.RPC.Server;
using TelbeZa.RPC;
using Xunit;

namespace MyIdentity.RPC.Server.Tests;

public class ServicePersistanceLicenceGRPCTests
{
    /// <summary>Service en mémoire : un proxy configuré, et un compte 7 seul connu par son nom.</summary>
    private sealed class ServiceEnMemoire : PersistanceLicenceService.PersistanceLicenceServiceBase
    {
        public override Task<RetourConfigurationProxyProto> GetConfigurationProxy(Empty request, ServerCallContext context)
            => Task.FromResult(new RetourConfigurationProxyProto { ConfigurationProxy = new ConfigurationProxyProto { IsActif = true, Adresse = "proxy.local", Port = "3128", Username = "svc", PasswordCrypted = "xyz" } });

        public override Task<RetourStringProto> GetNomCompteById(CompteIdProto request, ServerCallContext context)
            => Task.FromResult(request.Id == 7
                ? new RetourStringProto { Valeur = "Ventes" }
                : new RetourStringProto { Erreur = new RetourAvecErreurProto { IsOperationReussie = false, MessageErreur = "Compte inconnu", DetailErreur = request.Id.ToString() } });

        public override Task<RetourAvecErreurProto> ModifierAffectationGroupeEmbedded(ModifierAffectationGroupeEmbeddedRequest request, ServerCallContext context)
            => Task.FromResult(new RetourAvecErreurProto { IsOperationReussie = request.IsAjouter && request.GroupeId.Id == 4 && request.IdsEmbeddeds.Liste.SequenceEqual([1, 2]) });
    }

    [Fact]
    public async Task Le_client_des_licences_lit_la_configuration_du_proxy_et_rend_l_erreur_d_un_compte_inconnu()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddGrpc();
        await using var app = builder.Build();
        app.MapGrpcService<ServiceEnMemoire>();
        await app.StartAsync();

        var canal = GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = app.GetTestServer().CreateHandler() });
        var client = new ServicePersistanceLicenceGRPC(canal);

        var proxy = client.GetConfigurationProxy();
        Assert.True(proxy.IsOperationReussie);
        Assert.Equal((true, "proxy.local", "3128", "svc", "xyz"), (proxy.Retour.IsActif, proxy.Retour.Adresse, proxy.Retour.Port, proxy.Retour.Username, proxy.Retour.PasswordCrypted));

        Assert.Equal("Ventes", client.GetNomCompteById(7).Retour);
        var erreur = client.GetNomCompteById(9);
        Assert.False(erreur.IsOperationReussie);
        Assert.Equal("Compte inconnu", erreur.MessageErreur);
        Assert.Equal("9", erreur.DetailErreur);
    }

    [Fact]
    public async Task Le_client_des_licences_envoie_les_embeddeds_a_affecter_au_groupe()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddGrpc();
        await using var app = builder.Build();
        app.MapGrpcService<ServiceEnMemoire>();
        await app.StartAsync();

        var canal = GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = app.GetTestServer().CreateHandler() });
        var client = new ServicePersistanceLicenceGRPC(canal);

        Assert.True(client.ModifierAffectationGroupeEmbedded([1, 2], 4, true).IsOperationReussie);
    }
}
