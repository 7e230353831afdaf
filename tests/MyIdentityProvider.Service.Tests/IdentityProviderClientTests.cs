using Grpc.Core;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using MyIdentity.BI.Interface;
using MyIdentity.Service.Helper;
using MyIdentityProvider.Abstraction.Classe;
using MyIdentityProvider.Service;
using MyIdentityProvider.Service.Classe;
using MyIdentityProvider.Service.Fabrique;
using TelbeZa.RPC;
using Xunit;

namespace MyIdentityProvider.Service.Tests;

public class IdentityProviderClientTests
{
    private sealed class Configuration : IReadOnlyConfigurationServeur
    {
        public string Serveur => "localhost";
        public int Port => 9089;
        public bool IsSSL => false;
    }

    /// <summary>Service en mémoire : refuse le domaine reçu et donne une version.</summary>
    private sealed class ServiceEnMemoire : IdentityProviderService.IdentityProviderServiceBase
    {
        public override Task<RetourAvecErreurProto> TesterConnexion(ConfigurationIdentityProviderProto request, ServerCallContext context)
            => Task.FromResult(new RetourAvecErreurProto { IsOperationReussie = false, MessageErreur = "Domaine injoignable : " + request.ActiveDirectory.Domaine, DetailErreur = "LDAP" });

        public override Task<GetVersionResponse> GetVersion(TelbeZa.RPC.Empty request, ServerCallContext context)
            => Task.FromResult(new GetVersionResponse { InfoVersion = "9.1.2" });
    }

    [Fact]
    public async Task Le_client_appelle_le_service_par_le_client_genere_et_lit_sa_reponse()
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.UseTestServer();
        builder.Services.AddGrpc();
        await using var app = builder.Build();
        app.MapGrpcService<ServiceEnMemoire>();
        await app.StartAsync();

        var handler = app.GetTestServer().CreateHandler();
        FabriqueGrpcChannel.Initialiser(() => GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = handler }));
        InjecteurDependanceMyIdentityProviderService.Initialiser();

        var client = FabriqueServiceIdentityProvider.Fabriquer(new Configuration(), new ServiceIdentityProviderCallBackBouchon());

        Assert.Equal("9.1.2", client.GetVersion());

        var retour = client.TesterConnexion(new ConfigurationIdPActiveDirectory("corp.local"));
        Assert.False(retour.IsOperationReussie);
        Assert.Equal("Domaine injoignable : corp.local", retour.MessageErreur);
        Assert.Equal("LDAP", retour.DetailErreur);
    }
}
