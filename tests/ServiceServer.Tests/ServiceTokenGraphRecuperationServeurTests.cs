using Grpc.Net.Client;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using MyKernel.RPC.Client;
using Xunit;

// ServiceServer keeps its data folder and journal in static state: one server at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ServiceServer.Tests;

/// <summary>
/// 065's Graph-token client against ServiceServer's ServiceTokenGraphRecuperationServeur (082) over 057's TokenGraphRecuperation,
/// the server started on a new data folder (DataFolder setting).
/// </summary>
public class ServiceTokenGraphRecuperationServeurTests
{
    [Fact]
    public void Un_jeton_illisible_revient_en_erreur_et_s_ecrit_au_journal_du_dossier_de_donnees()
    {
        var dossier = Path.Combine(Path.GetTempPath(), "ServiceServer.Tests", Guid.NewGuid().ToString("N"));
        try
        {
            using var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseSetting("DataFolder", dossier));
            var client = new ServiceTokenGraphRecuperationGRPC(GrpcChannel.ForAddress("http://localhost", new GrpcChannelOptions { HttpHandler = factory.Server.CreateHandler() }));

            // Not base 64: the store's exception is caught by the service, journaled and answered as an error case.
            var retour = client.GetUnprotectedToken("pas du base 64 !");

            Assert.NotNull(retour);
            Assert.False(retour.IsOperationReussie);
            Assert.False(string.IsNullOrEmpty(retour.MessageErreur));
            Assert.Contains(Directory.EnumerateFiles(dossier), f => File.ReadAllText(f).Contains(nameof(FormatException)));
        }
        finally
        {
            if (Directory.Exists(dossier))
                Directory.Delete(dossier, true);
        }
    }
}
