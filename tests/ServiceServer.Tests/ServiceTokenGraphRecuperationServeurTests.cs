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
        using var factory = ServeurDeTest.Creer();
        var client = new ServiceTokenGraphRecuperationGRPC(ServeurDeTest.Canal(factory));

        // Not base 64: the store's exception is caught by the service, journaled and answered as an error case.
        var retour = client.GetUnprotectedToken("pas du base 64 !");

        Assert.NotNull(retour);
        Assert.False(retour.IsOperationReussie);
        Assert.False(string.IsNullOrEmpty(retour.MessageErreur));
        Assert.Contains(Directory.EnumerateFiles(ServeurDeTest.DossierDonnees), f => File.ReadAllText(f).Contains(nameof(FormatException)));
    }
}
