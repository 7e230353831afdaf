using System.Net;
using Extension.BE.Grpc.Client;
using Extension.Domain.Abstraction;
using Extension.Domain.Commun;
using Grpc.Core;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Server.Kestrel.Core;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MyExtensionManagerAPI.RPC.Client.Helpers;
using TelbeZa.ExtensionManagerAPI.RPC;
using Xunit;

namespace Extension.BE.Grpc.Client.Tests;

public class TalneriaServiceTests
{
    /// <summary>Service en mémoire : une connexion par extension, l'URL du projet P1, une erreur ailleurs ; toute écriture d'URL refusée.</summary>
    private sealed class ServiceEnMemoire : ExtensionManagerAPIService.ExtensionManagerAPIServiceBase
    {
        public override Task<GetConnectionsByIdExtensionResponse> GetConnectionsByIdExtension(ExtensionProjetProto request, ServerCallContext context)
            => Task.FromResult(new GetConnectionsByIdExtensionResponse { ConnectionList = new ConnectionsProto { List = { new ConnectionProto { IdConnection = "cnx-" + request.IdExtension } } } });

        public override Task<GetConnectionUrlResponse> GetConnectionUrl(GetConnectionUrlRequest request, ServerCallContext context)
            => request.IdProjet == "P1" && request.IdConnection == "cnx-E1"
                ? RetourAvecErreurExtensionManagerAPI.UrlResponseCreateSuccess("https://talneria.example/api")
                : RetourAvecErreurExtensionManagerAPI.UrlResponseCreateError(RetourAvecErreurExtensionManagerAPI.CreateError("Connexion inconnue", request.IdConnection));

        public override Task<RetourAvecErreurProto> SetConnectionUrl(SetConnectionUrlRequest request, ServerCallContext context)
            => Task.FromResult(RetourAvecErreurExtensionManagerAPI.CreateError("Connexion inconnue", request.IdConnection));
    }

    private static async Task<(WebApplication app, T service)> Demarrer<T>() where T : notnull
    {
        var builder = WebApplication.CreateBuilder();
        builder.WebHost.ConfigureKestrel(o => o.Listen(IPAddress.Loopback, 0, l => l.Protocols = HttpProtocols.Http2));
        builder.Services.AddGrpc();
        var app = builder.Build();
        app.MapGrpcService<ServiceEnMemoire>();
        await app.StartAsync();
        var adresse = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();

        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["ChannelUrl"] = adresse }).Build();
        var services = new ServiceCollection().AddLogging().AddExtensionServerBeGrpc(configuration).BuildServiceProvider();
        return (app, services.GetRequiredService<T>());
    }

    [Fact]
    public async Task L_URL_Talneria_est_lue_par_la_connexion_de_l_extension()
    {
        var (app, talneria) = await Demarrer<IExtensionTalneria>();
        await using var _ = app;

        var retour = await talneria.GetTalneriaUrlAsync(new ExtensionFilter("P1", "E1"), CancellationToken.None);

        Assert.True(retour.IsOperationReussie);
        Assert.Equal("https://talneria.example/api", retour.Retour.Url);
    }

    [Fact]
    public async Task Une_erreur_du_service_revient_avec_son_message_et_son_detail()
    {
        var (app, talneria) = await Demarrer<IExtensionTalneria>();
        await using var _ = app;

        var retour = await talneria.GetTalneriaUrlAsync(new ExtensionFilter("P2", "E9"), CancellationToken.None);

        Assert.False(retour.IsOperationReussie);
        Assert.Equal("Connexion inconnue", retour.MessageErreur);
        Assert.Equal("cnx-E9", retour.DetailErreur);
    }

    [Fact]
    public async Task Une_adresse_XRPFlex_refusee_par_le_service_revient_en_erreur()
    {
        var (app, xrpFlex) = await Demarrer<IExtensionXRPFlex>();
        await using var _ = app;

        var retour = await xrpFlex.SetXRPFlexUrlAsync(new ExtensionFilter("P2", "E9"), "https://xrpflex.example/api", CancellationToken.None);

        Assert.False(retour.IsOperationReussie);
        Assert.Equal("Connexion inconnue", retour.MessageErreur);
    }
}
