using MyPersistance.FW.Persistance.Interface;
using Xunit;

namespace MyKernel.Server.Tests;

public class PreferenceServerTests
{
    [Fact]
    public void LesPreferencesDuServeurSEnregistrentEtSeRelisent()
    {
        var preferences = new PreferenceServer { Port = 9100, CheminJournalActivite = "/var/journal", IsJournalActiviteActif = true, AdresseServeurCenter = "center.local" };
        preferences.ConfigurationsSSL.IsSSL = true;
        preferences.ConfigurationsSSL.SujetCertificat = "CN=serveur";

        var relues = new PreferenceServer();
        var retour = relues.Charger(preferences.Enregistrer());

        Assert.True(retour.IsOperationReussie);
        Assert.Equal((9100, "/var/journal", true, "center.local"), (relues.Port, relues.CheminJournalActivite, relues.IsJournalActiviteActif, relues.AdresseServeurCenter));
        Assert.Equal((true, "CN=serveur"), (relues.ConfigurationsSSL.IsSSL, relues.ConfigurationsSSL.SujetCertificat));
    }
}
