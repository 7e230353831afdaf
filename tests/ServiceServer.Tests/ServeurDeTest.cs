using GalroVik.FW.Classe;
using Grpc.Net.Client;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;

namespace ServiceServer.Tests;

/// <summary>
/// ServiceServer's Program hosted in memory (TestServer) on one new data folder (DataFolder setting), where it opens its licence store and activity log.
/// </summary>
internal static class ServeurDeTest
{
    internal static readonly string DossierDonnees = Directory.CreateTempSubdirectory("serviceserver-").FullName;

    internal static WebApplicationFactory<Program> Creer() => new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("DataFolder", DossierDonnees));

    internal static GrpcChannel Canal(WebApplicationFactory<Program> factory) => GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = factory.Server.CreateHandler() });

    /// <summary>A channel whose calls carry one client session's key (a new one unless given).</summary>
    internal static GrpcChannel CanalDeSession(WebApplicationFactory<Program> factory, string? cle = null)
    {
        var http = new HttpClient(factory.Server.CreateHandler()) { BaseAddress = new Uri("http://localhost") };
        http.DefaultRequestHeaders.Add(CleSession.SESSION_KEY, cle ?? CleSession.Creer().Cle);
        return GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpClient = http });
    }
}
